using System.Linq;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// Reads the device inventory JSON the agents report. The device
    /// status helpers and pages index the result by key ("SystemInfo", "Firewall" ...) and test
    /// keys for presence, so properties whose value is null are dropped, at every depth, and read
    /// as missing.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Text that is not JSON makes this throw; a null or empty text gives null.
        /// </summary>
        public static JToken DeserializeExcludingNulls(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;

            var token = JToken.Parse(json);
            RemoveNulls(token);
            return token;
        }

        private static void RemoveNulls(JToken token)
        {
            if (token is JObject obj)
            {
                foreach (var property in obj.Properties().ToList())
                {
                    if (property.Value.Type == JTokenType.Null)
                        property.Remove();
                    else
                        RemoveNulls(property.Value);
                }
            }
            else if (token is JArray array)
            {
                foreach (var item in array)
                    RemoveNulls(item);
            }
        }
    }
}
