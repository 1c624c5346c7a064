/*
 * Read-only Newtonsoft.Json converter that turns a referenceId token of any JSON shape into a
 * string. ReadJson loads the token, returns null for null-like tokens, takes osId or id from an
 * object, and otherwise falls back to the token's text; writing throws NotSupportedException.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StringComparison = System.StringComparison;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter {

    /// <summary>
    /// Partner Center returns referenceId as number (1234) or JSON object ({'osId': '...'}).
    /// </summary>
    public class ReferenceIdJsonConverter : JsonConverter {

        /// <summary>
        /// Applies only to string-typed targets.
        /// </summary>
        public override bool CanConvert(Type objectType) {
            return objectType == typeof(string);
        }

        /// <summary>
        /// Returning false makes the serializer write values itself, so WriteJson is not used
        /// during serialization.
        /// </summary>
        public override bool CanWrite {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            JToken token = JToken.ReadFrom(reader);

            switch (token.Type) {
                case JTokenType.None:
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;

                case JTokenType.Object:
                    JObject obj = (JObject)token;
                    // osId takes precedence over id, and both names match case-insensitively; for
                    // example {"id":"7"} yields "7".
                    string fromObject = GetStringValue(obj, "osId") ?? GetStringValue(obj, "id");
                    if (fromObject != null) {
                        return fromObject;
                    }
                    // An object with neither key becomes its compact JSON text, for example
                    // {"x":1}, while an empty object yields null.
                    return obj.HasValues ? obj.ToString(Formatting.None) : null;

                case JTokenType.String:
                case JTokenType.Integer:
                case JTokenType.Float:
                case JTokenType.Boolean:
                    // A number such as 1234 comes back as the string "1234".
                    return token.ToString();

                default:
                    return token.ToString();
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }

        private static string GetStringValue(JObject obj, string propertyName) {
            JToken token = obj.GetValue(propertyName, StringComparison.OrdinalIgnoreCase);
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined) {
                return null;
            }

            // An empty string counts as absent, so the caller moves on to the next key or to the
            // fallback.
            string value = token.ToString();
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
