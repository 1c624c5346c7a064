namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery
{
    /// <summary>
    /// Outcome of scanning one bounded slice of PST items. Deltas so the caller
    /// can accumulate incrementally.
    /// </summary>
    public class PstSearchChunkResult
    {
        /// <summary>
        /// Both counts cover only this slice; the caller adds them to its running totals rather
        /// than replacing them.
        /// </summary>
        public int ItemsScannedDelta { get; set; }
        public int ItemsMatchedDelta { get; set; }

        /// <summary>
        /// True when the whole PST is covered.
        /// </summary>
        public bool IsComplete { get; set; }
    }
}
