using System;
using System.IO;

namespace TalleRex.Core
{
    /// <summary>
    /// Path and url helpers of the runtime.
    /// </summary>
    public static class Paths
    {
        /// <summary>Joins path parts with the system's separator, as Path.Combine does.</summary>
        public static string Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        /// <summary>The path without its trailing slashes; "/" and "/app/" give "" and "/app".</summary>
        public static string RemoveSlash(string path)
        {
            return path?.TrimEnd('/');
        }

        /// <summary>The extension without its dot, for / and \ paths alike: "a\b.SVGZ" gives "SVGZ".</summary>
        public static string Extension(string path)
        {
            var name = path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            var dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(dot + 1);
        }

        /// <summary>
        /// The physical path of an application path: "~" is the application's folder (the
        /// AppDomain's base folder, which is the site's folder under ASP.NET).
        /// </summary>
        public static string Map(string path)
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            var relative = path.StartsWith("~") ? path.Substring(1) : path;
            relative = relative.TrimStart('/', '\\').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(root, relative);
        }

        /// <summary>The folder part of a virtual or physical path: "/app/x/a.asmx" gives "/app/x".</summary>
        public static string Directory(string path)
        {
            var slash = path.LastIndexOfAny(new[] { '/', '\\' });
            return slash <= 0 ? (slash == 0 ? "/" : "") : path.Substring(0, slash);
        }

#if NETFRAMEWORK
        /// <summary>The application-relative form ("~/a/b") of an absolute virtual path ("/app/a/b").</summary>
        public static string AppRelative(string path)
        {
            return System.Web.VirtualPathUtility.ToAppRelative(path);
        }

        /// <summary>The absolute virtual path ("/app/a/b") of an application-relative or absolute one.</summary>
        public static string Absolute(string path)
        {
            return System.Web.VirtualPathUtility.ToAbsolute(path);
        }
#endif

        /// <summary>
        /// The scheme and authority of a url, without a trailing slash: "https://srv:9003/x/y"
        /// gives "https://srv:9003". Text that is no absolute url comes back as it is.
        /// </summary>
        public static string BaseUrl(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                ? uri.Scheme + "://" + uri.Authority
                : url;
        }
    }
}
