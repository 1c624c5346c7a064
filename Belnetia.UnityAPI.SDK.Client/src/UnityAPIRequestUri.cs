/*
 * Builds a request URI string from a base URI and a dictionary of query parameters. Parameters are
 * kept in the dictionary and appended by ToString, with null values left out.
 */
using System.Collections.Generic;
using System.Text;

namespace Belnetia.UnityAPI.SDK.Client
{
    internal class UnityAPIRequestUri
    {
        public UnityAPIRequestUri()
        {
            Parameters = new Dictionary<string, string>();
        }

        public string BaseUri { get; set; }

        public IDictionary<string, string> Parameters { get; private set; }

        public void AddParameter(string key, string value)
        {
            // Uses the dictionary's collection Add, so adding a key that is already present throws
            // ArgumentException.
            Parameters.Add(new KeyValuePair<string, string>(key, value));
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(BaseUri);
            if (Parameters.Count > 0)
            {
                var firstParameter = true;

                foreach (var parameter in Parameters)
                {
                    // The first non-null parameter gets the question mark, even when earlier ones
                    // are skipped. For example, base x with a=null and b=2 gives x?b=2.
                    if (parameter.Value != null)
                    {
                        stringBuilder.Append(firstParameter ? "?" : "&");
                        stringBuilder.Append(parameter.Key);
                        stringBuilder.Append("=");
                        stringBuilder.Append(parameter.Value);
                        firstParameter = false;
                    }
                }
            }

            return stringBuilder.ToString();
        }
    }
}
