/*
 * Plain holder for a port, a retry count and two millisecond timeouts; any value left unset stays
 * 0.
 */
namespace TalleRex.EnterpriseServer.Code.Servers
{
    public class WhoisTimeoutSettings
    {
        public int Port { get; set; }
        public int TimeoutMs { get; set; }
        public int Retries { get; set; }
        public int DirectTcpTimeoutMs { get; set; }
    }
}
