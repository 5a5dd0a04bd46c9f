/*
 * Builds a map from display name to value over an object's public properties, using reflection.
 * Only properties that carry a DisplayNameAttribute appear. When a property also has a
 * ParameterTypeAttribute, its value becomes an engineering voltage, resistance, current, power or
 * percent string, passing 4 to the formatter; otherwise the raw value is kept.
 */
using PDNA.DataModel;
using System;

namespace PDNAnalyzer.Common
{
    public static class ObjectPropertiesUtils
    {
        public static System.Collections.Generic.Dictionary<string, object> GetDisplayableProperties(object obj)
        {
            System.Collections.Generic.Dictionary<string, object> dict =
                new System.Collections.Generic.Dictionary<string, object>();
            System.Type t = obj.GetType(); // Reflection.
            System.Reflection.PropertyInfo[] Properties = t.GetProperties();
            foreach (System.Reflection.PropertyInfo prop in Properties)
            {
                // The getter runs for every public property, including properties that never
                // appear in the map.
                var propVal = prop.GetValue(obj, null);
                var attrList = prop.GetCustomAttributes(true);

                foreach (var attr in attrList)
                {
                    var displayNameAttr = attr as System.ComponentModel.DisplayNameAttribute;
                    if (displayNameAttr ==null)
                    {
                        continue;
                    }
                    // Formatting casts the value to double, so a property tagged with one of the
                    // five listed types must hold a double or the cast throws. Any other
                    // ParameterType value leaves the value unchanged.
                    var paraTypeAttr = System.Linq.Enumerable.FirstOrDefault(attrList, (x)
                        => x is PDNA.DataModel.ParameterTypeAttribute) as PDNA.DataModel.ParameterTypeAttribute;
                    if (paraTypeAttr != null)
                    {
                        switch (paraTypeAttr.ParameterType)
                        {
                            case PDNA.DataModel.ParameterType.Voltage:
                                propVal = PDNA.Common.StringUtils.ToEngineerVoltageString((double)propVal, 4);
                                break;
                            case PDNA.DataModel.ParameterType.Resistance:
                                propVal = PDNA.Common.StringUtils.ToEngineerResistanceString((double)propVal, 4);
                                break;
                            case PDNA.DataModel.ParameterType.Current:
                                propVal = PDNA.Common.StringUtils.ToEngineerCurrentString((double)propVal, 4);
                                break;
                            case PDNA.DataModel.ParameterType.Power:
                                propVal = PDNA.Common.StringUtils.ToEngineerPowerString((double)propVal, 4);
                                break;
                            case PDNA.DataModel.ParameterType.Percent:
                                propVal = PDNA.Common.StringUtils.ToPercentString((double)propVal, 4);
                                break;
                        }
                    }
                    // Dictionary.Add throws if two properties share a display name.
                    dict.Add(displayNameAttr.DisplayName, propVal);
                }

            }
            return dict;
        }
    }
}
