using System;
using System.Reflection;

namespace TalleRex.Base.OS
{
    /// <summary>
    /// The version of the running server, as the upgrade pages show it.
    /// </summary>
    public static class Server
    {
        /// <summary>The running program's version as major.minor.build.</summary>
        public static string ShortVersion
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly() ?? typeof(Server).Assembly;
                return ToShortVersion(assembly.GetName().Version?.ToString());
            }
        }

        /// <summary>
        /// "1.2.3.4" as "1.2.3"; text that is no version comes back as it is.
        /// </summary>
        public static string ToShortVersion(string version)
        {
            return Version.TryParse(version, out var parsed)
                ? parsed.ToString(parsed.Build < 0 ? 2 : 3)
                : version;
        }
    }
}
