// Stand-in for Microsoft.Azure.Devices.Shared (Twin, TwinCollection) of the Azure IoT SDK, not served here.
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Azure.Devices.Shared
{
    public class Twin
    {
        public string DeviceId { get; set; }
        public TwinProperties Properties { get; set; } = new TwinProperties();
    }

    public class TwinProperties
    {
        public TwinCollection Desired { get; set; } = new TwinCollection();
        public TwinCollection Reported { get; set; } = new TwinCollection();
    }

    /// <summary>
    /// A JSON object of twin properties; enumerates its top-level properties.
    /// </summary>
    public class TwinCollection : IEnumerable
    {
        private readonly JObject _json;

        public TwinCollection()
        {
            _json = new JObject();
        }

        public TwinCollection(string twinJson)
        {
            _json = string.IsNullOrEmpty(twinJson) ? new JObject() : JObject.Parse(twinJson);
        }

        public dynamic this[string propertyName]
        {
            get => _json[propertyName];
            set => _json[propertyName] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        public int Count => _json.Count;

        public bool Contains(string propertyName) => _json.ContainsKey(propertyName);

        public string ToJson(Formatting formatting = Formatting.None) => _json.ToString(formatting);

        public IEnumerator GetEnumerator()
        {
            foreach (var property in _json.Properties())
                yield return new KeyValuePair<string, object>(property.Name, property.Value);
        }

        public override string ToString() => ToJson();
    }
}
