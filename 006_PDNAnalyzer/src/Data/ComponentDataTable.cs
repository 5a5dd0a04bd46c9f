using static CSharpPlugin.PDNAnalyzerServerModule;
using PDNAnalyzer.Source_Code;
using System.Collections.Generic;
using System.Data;

namespace PDNAnalyzer.Data
{
    /// <summary>
    /// One row per component. Only Resistance is editable, and each row keeps its ComponentObject
    /// in a hidden column.
    /// </summary>
    class ComponentDataTable : DataTable
    {
        DataColumn designatorColumn = new DataColumn("Designator", typeof(string));
        DataColumn descriptionColumn = new DataColumn("Description", typeof(string));
        DataColumn resistanceColumn = new DataColumn("Resistance", typeof(double));
        DataColumn objectRefColumn = new DataColumn("Component", typeof(ComponentObject));

        public ComponentDataTable() : base()
        {
            this.Columns.Add(designatorColumn);
            this.Columns.Add(descriptionColumn);
            this.Columns.Add(resistanceColumn);
            this.Columns.Add(objectRefColumn);

            designatorColumn.ReadOnly = true;
            descriptionColumn.ReadOnly = true;
            resistanceColumn.ReadOnly = false;
            // Hidden mapping keeps the column out of bound views and XML output while rows still
            // carry the object.
            objectRefColumn.ColumnMapping = MappingType.Hidden;
            objectRefColumn.ReadOnly = true;
        }

        public ComponentDataTable(List<ComponentObject> components) : this()
        {
            SetData(components);
        }

        private void SetData(List<ComponentObject> components)
        {
            // Replaces all rows. A null list throws.
            this.Rows.Clear();
            foreach (var item in components)
            {

                // Values are set while the row is detached, which read-only columns allow.
                var newRow = this.NewRow();
                newRow[designatorColumn] = item.Designator;
                newRow[descriptionColumn] = item.Description;
                newRow[resistanceColumn] = item.Resistance;
                newRow[objectRefColumn] = item;

                this.Rows.Add(newRow);
            }

        }

        public ComponentObject GetComponentFromRow(DataRow row)
        {
            if(row != null)
            {
                // Returns null when the cell holds no ComponentObject.
                return row[objectRefColumn] as ComponentObject;
            }
          
            return null;
        }
    }
}
