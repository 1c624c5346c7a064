using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace TalleRex.Core
{
    /// <summary>
    /// File helpers of the runtime.
    /// </summary>
    public static class Files
    {
        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public static string LoadText(string path)
        {
            return File.ReadAllText(path);
        }

        /// <summary>
        /// The files that a path with a wildcard in its last part names, e.g. "/etc/pdns/*.conf";
        /// none when the folder does not exist.
        /// </summary>
        public static IEnumerable<string> All(string pattern)
        {
            var dir = Path.GetDirectoryName(pattern);
            if (string.IsNullOrEmpty(dir)) dir = ".";
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir, Path.GetFileName(pattern));
        }

        /// <summary>
        /// The application paths ("~/a.svc") of the application's files that an application path
        /// with a wildcard names, e.g. "~/*.svc".
        /// </summary>
        public static IEnumerable<string> AllVirtual(string pattern)
        {
            var root = Paths.Map("~");
            return All(Paths.Map(pattern))
                .Select(file => "~/" + file.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/'))
                .ToArray();
        }

        /// <summary>Writes a stream to a file of the application (an application path), making its folder.</summary>
        public static void SaveWithPath(string path, Stream content)
        {
            var file = Paths.Map(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var output = File.Create(file))
                content.CopyTo(output);
        }

#if NETFRAMEWORK
        /// <summary>Answers the current request with the application's file at an application-relative path.</summary>
        public static void Serve(string path)
        {
            var context = System.Web.HttpContext.Current;
            var file = Paths.Map(path.StartsWith("~") ? path : "~/" + path);
            if (!File.Exists(file))
                throw new System.Web.HttpException(404, "Not found");
            context.Response.ContentType = System.Web.MimeMapping.GetMimeMapping(file);
            context.Response.TransmitFile(file);
        }
#endif

        /// <summary>
        /// Requests a url and drops the answer, so that the site or service behind it starts (or
        /// stays) running.
        /// </summary>
        public static void Touch(string url)
        {
            var request = WebRequest.Create(url);
            using (request.GetResponse())
            {
            }
        }
    }
}
