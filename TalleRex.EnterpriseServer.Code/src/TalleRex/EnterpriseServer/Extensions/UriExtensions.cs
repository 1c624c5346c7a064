using System;

namespace TalleRex.EnterpriseServer.Extensions
{
    public static class UriExtensions
    {
        /// <summary>
        /// Append specified relative path(s) to the provided URI.
        /// </summary>
        public static Uri Append(this Uri uri, params string[] paths)
        {
            return new Uri(global::System.Linq.Enumerable.Aggregate(paths, uri.AbsoluteUri,
                (current, path) => $"{current.TrimEnd('/')}/{path.TrimStart('/')}"));
        }
    }
}
