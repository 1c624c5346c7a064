using System;

// The DNS records under the TalleRex.Providers.DNS names that the server-side providers use.
namespace TalleRex.Providers.DNS
{
    [Serializable]
    public class DnsRecord : TalleRex.Providers.Base.DNS.DnsRecord
    {
    }

    /// <summary>The start-of-authority record as the server-side providers fill it (TimeToLive).</summary>
    [Serializable]
    public class DnsSOARecord : DnsRecord
    {
        public string PrimaryNsServer { get; set; }

        public string PrimaryPerson { get; set; }

        public string SerialNumber { get; set; }

        public string RefreshInterval { get; set; }

        public string RetryInterval { get; set; }

        public string ExpireLimit { get; set; }

        public string MinimumTimeToLive { get; set; }

        public string TimeToLive { get; set; }
    }
}
