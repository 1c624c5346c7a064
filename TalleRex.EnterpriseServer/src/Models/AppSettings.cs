namespace TalleRex.EnterpriseServer.Models
{
    /// <summary>
    /// Application settings bound from configuration.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Base URL at which customers reach the web UI.
        /// </summary>
        public string TalleRexServerUrl { get; set; }

        public string ConnectionString { get; set; }

        public string HttpUrl { get; set; }
        public string HttpsUrl { get; set; }
        public string NetTcpUrl { get; set; }
        public string NetPipeUrl { get; set; }
    }
}
