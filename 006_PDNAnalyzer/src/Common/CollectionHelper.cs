using System;
using System.Data;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;

namespace PDNAnalyzer.Common
{
    /// <summary>
    /// Static helpers only; the private constructor blocks instances.
    /// </summary>
    class CollectionHelper
    {
        private CollectionHelper() { }
        /// <summary>
        /// IList => DataTable
        /// </summary>
        public static DataTable ConvertTo<T>(IList<T> list)
        {
            DataTable table = CreateTable<T>();
            Type entityType = typeof(T);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(entityType);
            DataRow row;
            foreach (T item in list)
            {
                row = table.NewRow();
                foreach (PropertyDescriptor prop in properties)
                {
                    // Columns come from the same descriptors as the row values, so every property
                    // name has a column.
                    row[prop.Name] = prop.GetValue(item);
                }
                table.Rows.Add(row);
            }
            return table;
        }
        /// <summary>
        /// DataTable rows => IList
        /// </summary>
        public static IList<T> ConvertTo<T>(IList<DataRow> rows)
        {
            // A null input gives null, not an empty list. An empty input gives an empty list.
            IList<T> list = null;
            if (rows != null)
            {
                list = new List<T>();
                T item;
                foreach (DataRow row in rows)
                {
                    item = CreateItem<T>(row);
                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// DataTable => IList
        /// </summary>
        public static IList<T> ConvertTo<T>(DataTable table)
        {
            if (table == null)
            {
                return null;
            }

            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in table.Rows)
            {
                rows.Add(row);
            }
            return ConvertTo<T>(rows);
        }
        /// <summary>
        /// return specific row
        /// </summary>
        public static T CreateItem<T>(DataRow row)
        {
            T obj = default(T);
            if (row != null)
            {
                // T needs a public parameterless constructor.
                obj = Activator.CreateInstance<T>();

                foreach (DataColumn column in row.Table.Columns)
                {
                    // Every column needs a writable property of the same name and a compatible
                    // type, or the call throws. A DBNull cell cannot be set into a typed property.
                    PropertyInfo prop = obj.GetType().GetProperty(column.ColumnName);
                    try
                    {
                        object value = row[column.ColumnName];
                        prop.SetValue(obj, value, null);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            return obj;

        }
        /// <summary>
        /// create dataTable
        /// </summary>
        public static DataTable CreateTable<T>()
        {
            Type entityType = typeof(T);
            DataTable table = new DataTable(entityType.Name);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(entityType);

            foreach (PropertyDescriptor prop in properties)
            {
                // One column per public property of T, typed as the property. A Nullable property
                // type throws here, because DataTable columns reject Nullable types.
                table.Columns.Add(prop.Name, prop.PropertyType);
            }
            return table;
        }

    }
}
