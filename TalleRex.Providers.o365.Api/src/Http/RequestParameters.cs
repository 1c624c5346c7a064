/*
 * A string-to-string dictionary that can print itself as query-style text.
 */
using System.Collections.Generic;
using System.Text;

namespace TalleRex.Providers.o365.Api.Http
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

            foreach (var param in this)
            {
                AddKeyValueString(builder, param.Key, param.Value);
            }

            return builder;
        }

        /// <summary>
        /// Puts "&amp;" before every pair except the first, so {a:"1", b:"2"} gives "a=1&amp;b=2".
        /// Neither keys nor values are escaped.
        /// </summary>
        protected void AddKeyValueString(StringBuilder builder, string key, string value)
        {
            var append = builder.Length == 0 ? string.Empty : "&";
            builder.AppendFormat("{0}{1}=", append, key);
            builder.Append(value);
        }
    }
}
