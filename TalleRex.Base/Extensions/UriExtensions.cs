using System;

namespace TalleRex.Base.Extensions
{
    public static class UriExtensions
    {
        /// <summary>
        /// The address with name=value (both escaped) appended to its query.
        /// </summary>
        public static Uri AddQueryParam(this Uri uri, string name, string value)
        {
            var builder = new UriBuilder(uri);
            string parameter = Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? string.Empty);
            string query = builder.Query.TrimStart('?');
            builder.Query = string.IsNullOrEmpty(query) ? parameter : query + "&" + parameter;
            return builder.Uri;
        }
    }
}
