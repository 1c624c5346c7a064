namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// The outcome of a download of the public suffix list; on failure the stored list stays.
    /// </summary>
    public class PublicSuffixSyncResult
    {
        public bool Success { get; set; }

        public bool Changed { get; set; }

        public string VersionBefore { get; set; }

        public string VersionAfter { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The list in use after the call.
        /// </summary>
        public PublicSuffixListInfo Info { get; set; }
    }
}
