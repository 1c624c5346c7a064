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
    /// The health of a server as its own check found it (a server agent's ServerInfo/GetHealth); the
    /// enterprise server answers none.
    /// </summary>
    public class ServerHealth
    {
        public string Url { get; set; }

        /// <summary>The server's kind: the number of TalleRex.Core's ServerTypes.</summary>
        public short Type { get; set; }

        public bool IsResponding { get; set; }

        public System.Net.HttpStatusCode HttpErrorStatusCode { get; set; }

        public bool IsOnline { get; set; }

        public ServerConnectionInfoInstance Info { get; set; }

        /// <summary>The bindings whose echo failed: the number of the Bindings flags.</summary>
        public uint BindingsNotWorking { get; set; }

        public uint WebBindingsNotWorking { get; set; }

        public bool AspNet { get; set; }

        public bool WCF { get; set; }

        public bool WebApi { get; set; }

        public bool WSE3 { get; set; }

        public bool CustomEncryption { get; set; }

        public bool ClientApi { get; set; }

        public bool Swashbuckle { get; set; }

        public bool InfoPage { get; set; }

        public bool RootRedirection { get; set; }

        public bool SecureCertificates { get; set; }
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
