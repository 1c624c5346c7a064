using System;
using System.Data;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TalleRex.Base.Serialization
{
    /// <summary>
    /// Writes a DataTable or DataSet as one JSON string holding its XML with the schema, so column
    /// types, table names and relations survive the trip. Reads that form, and also the row arrays
    /// (tables) and table objects (sets) that Json.NET writes by default.
    /// </summary>
    public class DataTableJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(DataTable).IsAssignableFrom(objectType) || typeof(DataSet).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            using (var xml = new StringWriter())
            {
                if (value is DataSet set)
                {
                    set.WriteXml(xml, XmlWriteMode.WriteSchema);
                }
                else
                {
                    var table = (DataTable)value;
                    // A table without a name cannot be written as XML.
                    if (string.IsNullOrEmpty(table.TableName))
                        table = table.Copy();
                    if (string.IsNullOrEmpty(table.TableName))
                        table.TableName = "Table";
                    table.WriteXml(xml, XmlWriteMode.WriteSchema);
                }
                writer.WriteValue(xml.ToString());
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            if (reader.TokenType != JsonToken.String)
            {
                JsonConverter fallback = typeof(DataSet).IsAssignableFrom(objectType) ? new DataSetConverter() : new DataTableConverter();
                return fallback.ReadJson(reader, objectType, existingValue, serializer);
            }

            using (var xml = new StringReader((string)reader.Value))
            {
                if (typeof(DataSet).IsAssignableFrom(objectType))
                {
                    var set = (DataSet)Activator.CreateInstance(objectType);
                    set.ReadXml(xml, XmlReadMode.ReadSchema);
                    return set;
                }

                var table = (DataTable)Activator.CreateInstance(objectType);
                table.ReadXml(xml);
                return table;
            }
        }
    }
}
