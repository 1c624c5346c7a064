using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Providers.WinAgent.Infos
{
    [AutoDataContract]
    [DataContract]
    public class DeviceInfo_Data
    {
        /// <summary>
        /// A public field without DataMember, so the data contract serializer does not carry it,
        /// while the JSON output of ToString does include it.
        /// </summary>
        public double TimeTaken_Seconds;

        // Public fields as well as properties, and no regard for [DataContract].
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

        public DeviceInfo_Data()
        {
            TimeTaken_Seconds = 0.0;
        }

        public override string ToString()
        {
            return JsonSerializer.Serialize(this, GetType(), JsonOptions);
        }

        /// <summary>
        /// Returns an empty string for a null list, so collection sections never serialize a
        /// literal null.
        /// </summary>
        public string ToString(List<object> list)
        {
            if (list == null)
                return string.Empty;
            else
                return JsonSerializer.Serialize(list, JsonOptions);
        }
    }
}
