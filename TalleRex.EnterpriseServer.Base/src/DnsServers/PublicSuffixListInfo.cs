using System;

namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// The public suffix list in use: its version, where it came from and how many rules it holds.
    /// </summary>
    public class PublicSuffixListInfo
    {
        public string Version { get; set; }

        public string Commit { get; set; }

        public string SourceUrl { get; set; }

        public int IcannRuleCount { get; set; }

        public int PrivateRuleCount { get; set; }

        /// <summary>
        /// The local additions in force.
        /// </summary>
        public int LocalRuleCount { get; set; }

        /// <summary>
        /// Null while the list is the embedded seed that was never synced.
        /// </summary>
        public DateTime? SyncedUtc { get; set; }

        public string SyncedBy { get; set; }

        public bool IsEmbeddedSeed { get; set; }
    }
}
