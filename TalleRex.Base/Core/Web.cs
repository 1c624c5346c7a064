using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TalleRex.Base.Core.Web
{
    /// <summary>
    /// How a server is reached and what it runs, as a server tells it about itself.
    /// </summary>
    public class ServerConnectionInfoInstance
    {
        public string Url { get; set; }

        public string ServerName { get; set; }

        public string OSName { get; set; }

        public string CLRName { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// The health answer of a server. The enterprise server only answers that it answers.
    /// </summary>
    public class ServerHealth
    {
    }

    public static class ServerConnectionInfos
    {
        /// <summary>
        /// The running server, reached at <paramref name="baseUrl"/> (the scheme and host the caller
        /// used).
        /// </summary>
        public static ServerConnectionInfoInstance LocalServerCore(string baseUrl)
        {
            return new ServerConnectionInfoInstance
            {
                Url = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/",
                ServerName = Environment.MachineName,
                OSName = RuntimeInformation.OSDescription,
                CLRName = RuntimeInformation.FrameworkDescription,
                Version = (Assembly.GetEntryAssembly() ?? typeof(ServerConnectionInfos).Assembly).GetName().Version?.ToString()
            };
        }
    }
}
