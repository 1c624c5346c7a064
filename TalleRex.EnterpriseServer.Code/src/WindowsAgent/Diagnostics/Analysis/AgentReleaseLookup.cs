namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>
    /// The result of asking the release feed for the newest agent version.
    /// </summary>
    public sealed class AgentReleaseLookup
    {
        /// <summary>
        /// Private so the only ways to build one are Found and Unavailable, which keep exactly one
        /// of Version and Failure non-null.
        /// </summary>
        private AgentReleaseLookup(string version, string failure)
        {
            // Callers tell the outcomes apart by which property is null, so Found must never be
            // given a null version.
            this.Version = version;
            this.Failure = failure;
        }

        /// <summary>
        /// The newest released agent version, or <c>null</c>.
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// Why the feed could not be read, or <c>null</c>.
        /// </summary>
        public string Failure { get; }

        /// <summary>
        /// The feed returned a version.
        /// </summary>
        public static AgentReleaseLookup Found(string version) => new AgentReleaseLookup(version, null);

        /// <summary>
        /// The feed could not be read.
        /// </summary>
        public static AgentReleaseLookup Unavailable(string failure) => new AgentReleaseLookup(null, failure);
    }
}
