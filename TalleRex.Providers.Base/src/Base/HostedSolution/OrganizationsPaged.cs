namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// Used in methods which return a paginated set of Organizations
    /// </summary>
    public class OrganizationsPaged
    {
        /// <summary>
        /// Set separately from PageItems, so it need not equal PageItems.Length.
        /// </summary>
        public int RecordsCount { get; set; }
        public Organization[] PageItems { get; set; }
    }
}
