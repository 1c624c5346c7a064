using System.Data;
using System.Reflection;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// Turns the rows the data providers return (IDataReader, DataSet, DataView) into objects: each
/// column fills the writable property of the same name (case ignored where no name matches exactly); NULL and unmatched columns
/// leave the property as it is. The readers handed in are read to the end and closed. Serialize,
/// Deserialize and Clone go through XML (XmlHelper), the form the settings store keeps.
/// </summary>
public static class ObjectUtils
{
    public static T FillObjectFromDataReader<T>(this IDataReader reader) where T : new()
    {
        try
        {
            return reader.Read() ? CreateObject<T>(reader) : default;
        }
        finally
        {
            reader.Close();
        }
    }

    public static List<T> CreateListFromDataReader<T>(this IDataReader reader) where T : new()
    {
        var list = new List<T>();
        FillCollectionFromDataReader(list, reader);
        return list;
    }

    public static void FillCollectionFromDataReader<T>(ICollection<T> collection, IDataReader reader) where T : new()
    {
        try
        {
            while (reader.Read())
                collection.Add(CreateObject<T>(reader));
        }
        finally
        {
            reader.Close();
        }
    }

    /// <summary>Rows of the DataSet's first table; an empty DataSet adds nothing.</summary>
    public static List<T> CreateListFromDataSet<T>(DataSet dataSet) where T : new()
    {
        var list = new List<T>();
        FillCollectionFromDataSet(list, dataSet);
        return list;
    }

    public static void FillCollectionFromDataSet<T>(ICollection<T> collection, DataSet dataSet) where T : new()
    {
        if (dataSet != null && dataSet.Tables.Count > 0)
            FillCollectionFromDataView(collection, dataSet.Tables[0].DefaultView);
    }

    public static void FillCollectionFromDataView<T>(ICollection<T> collection, DataView view) where T : new()
    {
        foreach (DataRowView row in view)
        {
            var item = new T();
            foreach (DataColumn column in view.Table.Columns)
                SetProperty(item, column.ColumnName, row[column.ColumnName]);
            collection.Add(item);
        }
    }

    public static string Serialize<T>(T value) => XmlHelper.Serialize(value);

    public static T Deserialize<T>(string xml) => XmlHelper.Deserialize<T>(xml);

    public static T Clone<T>(T value) => value == null ? value : Deserialize<T>(Serialize(value));

    private static T CreateObject<T>(IDataRecord record) where T : new()
    {
        object item = new T();
        for (int i = 0; i < record.FieldCount; i++)
            SetProperty(item, record.GetName(i), record.GetValue(i));
        return (T)item;
    }

    private static void SetProperty(object item, string name, object value)
    {
        if (value == null || value is DBNull)
            return;
        // A type may hold two names that differ in case only (UserInfo's Username and UserName): the exact name wins.
        var properties = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)).ToList();
        var property = properties.Find(p => p.Name == name) ?? properties.FirstOrDefault();
        if (property == null)
            return;
        property.SetValue(item, ChangeType(value, property.PropertyType));
    }

    internal static object ChangeType(object value, Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type.IsInstanceOfType(value))
            return value;
        if (type.IsEnum)
            return value is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, value);
        if (type == typeof(Guid))
            return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
        if (type == typeof(string))
            return value.ToString();
        return Convert.ChangeType(value, type, global::System.Globalization.CultureInfo.InvariantCulture);
    }
}
