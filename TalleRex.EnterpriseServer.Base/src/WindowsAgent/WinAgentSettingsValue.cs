using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    [Serializable]
    public class WinAgentSettingsValue
    {

        public string Key { get; set; }

        public string Value { get; set; }

        public bool? AllowUserControl { get; set; }


        /// <summary>
        /// Null or empty text yields default(T), so an unset bool reads as false and an int as 0.
        /// </summary>
        private T Get<T>(string val)
        {
            if (string.IsNullOrEmpty(val))
                return default(T);

            if(typeof(T) == typeof(string))
                return (T)(object)val;

            var t = typeof(T);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                Type nt = t.GetGenericArguments()[0];
                // Enums, nullable or not, are stored as their integer value, e.g. "2" becomes the
                // member with value 2.
                return (T)Activator.CreateInstance(typeof(Nullable<>).MakeGenericType(nt), (nt.IsEnum ? Enum.ToObject(nt, int.Parse(val)):Convert.ChangeType(val, nt)));
            }
            else if (t.IsEnum)
                return (T)Enum.ToObject(t, int.Parse(val));



            try
            {
                return (T)Convert.ChangeType(val, typeof(T));
            }
            catch
            {
                // Types Convert cannot handle are read as JSON, matching what Set writes for them.
                return JsonConvert.DeserializeObject<T>(val);
            }
        }

        /// <summary>
        /// Unparsable text falls back to the default for Key, then to default(T) if that also
        /// fails.
        /// </summary>
        public T Get<T>()
        {
            try
            {
                return Get<T>(Value);
            }
            catch
            {
                try
                {
                    return Get<T>(WinAgentSettingsKey.KeysDic[Key].DefaultValue);
                }
                catch { };

                return default(T);
            }
        }

        public void Set(object val)
        {
            // Null or empty input clears Value, so reads then give default(T).
            if (string.IsNullOrEmpty(val?.ToString()))
            {
                Value = null;
                return;
            }
            try
            {
                // Unwraps a nullable so the inner value is converted, not the wrapper.
                if (val.GetType().IsGenericType && val.GetType().GetGenericTypeDefinition() == typeof(Nullable<>))
                    val = val.GetType().GetProperty("Value").GetValue(val);

                Value = (string)Convert.ChangeType(val, typeof(string));
            }
            catch
            {
                // Objects without a string conversion are stored as JSON.
                Value = JsonConvert.SerializeObject(val);
            }

        }

        [JsonIgnore]
        [XmlIgnore]
        public bool? BoolValue
        {
            get
            {
                // Reads as bool, so an unset value gives false rather than null.
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public int? IntValue
        {
            get
            {
                return Get<int>();
            }
            set
            {
                Set(value);
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public string StringValue
        {
            get
            {
                return Get<string>();
            }
            set
            {
                Set(value);
            }
        }

        public override string ToString()
        {
            return Key + ": " + Value;
        }

        /// <summary>Set with an empty secret Value: keep the stored secret (see WinAgentSettings.KeepExistingSecrets).</summary>
        public bool UseExisting { get; set; }
    }
}
