/*
 * Dictionary of string pairs that OAuth2RequestManager sends as extra HTTP headers. Its ToString
 * writes the entries as key=value pairs joined by "&", in enumeration order.
 */
using System.Collections.Generic;
using System.Text;

namespace TalleRex.Portal.Code.OAuth2
{
    public class RequestParameters : Dictionary<string, string>
    {
        public override string ToString()
        {
            return ToStringBuilder().ToString();
        }

        private StringBuilder ToStringBuilder()
        {
            var builder = new StringBuilder();
            foreach (var entry in this)
            {
                AddKeyValueString(builder, entry.Key, entry.Value);
            }
            return builder;
        }

        protected void AddKeyValueString(StringBuilder builder, string key, string value)
        {            
            // The first pair gets no delimiter, so {a:1, b:2} gives "a=1&b=2" and an empty
            // dictionary gives an empty string. Keys and values are written as they are, without
            // URL encoding.
            var delimiter = builder.Length == 0 ? string.Empty : "&";
            builder.AppendFormat("{0}{1}=", delimiter, key);
            builder.Append(value);
        }
    }
}
