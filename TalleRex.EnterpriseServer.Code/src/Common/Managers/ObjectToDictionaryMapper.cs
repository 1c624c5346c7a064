using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Common.Managers;

/// <summary>
/// Flattens a report row object into the key/value dictionary the Excel report managers build
/// their columns and rows from. Keys are property paths under the root name, e.g.
/// "DeviceReport.DeviceReportInfo.SystemInfo.OsName"; list items get an index,
/// "Root.Items[0].Name", which ReportManager.ModifyIfArrayItem drops to find the column.
/// </summary>
public static class ObjectToDictionaryMapper
{
    public static Dictionary<string, PropertyValue> MapToDictionary(this object source, string rootName)
    {
        var result = new Dictionary<string, PropertyValue>();
        if (source != null)
            MapObject(source, rootName, result);
        return result;
    }

    private static void MapObject(object source, string path, Dictionary<string, PropertyValue> result)
    {
        foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!property.CanRead || property.GetIndexParameters().Length > 0)
                continue;

            MapValue(property.GetValue(source), property.PropertyType, path + "." + property.Name, DisplayNameOf(property), result);
        }
    }

    private static void MapValue(object value, Type type, string key, string displayName, Dictionary<string, PropertyValue> result)
    {
        Type valueType = Nullable.GetUnderlyingType(type) ?? type;
        if (IsSimple(valueType))
        {
            result[key] = new PropertyValue
            {
                CurrentValue = Format(value),
                DisplayAttributeValue = displayName,
                // Text stays text, so a value such as "0012" is not read back as a number.
                CellType = valueType == typeof(string) ? CellValues.String : null
            };
            return;
        }

        // A null list or object adds no columns; report templates set the parts they show.
        if (value == null)
            return;

        if (value is IEnumerable items)
        {
            int index = 0;
            foreach (object item in items)
            {
                if (item != null)
                    MapValue(item, item.GetType(), key + "[" + index + "]", displayName, result);
                index++;
            }
            return;
        }

        MapObject(value, key, result);
    }

    private static bool IsSimple(Type type) =>
        type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
        || type == typeof(DateTimeOffset) || type == typeof(Guid) || type == typeof(TimeSpan);

    private static string Format(object value) => value switch
    {
        null => null,
        IFormattable formattable => formattable.ToString(null, CultureInfo.CurrentCulture),
        _ => value.ToString()
    };

    private static string DisplayNameOf(PropertyInfo property) =>
        property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? property.Name;
}
