namespace TalleRex.WebPortal.Models.Filters.ExchangeOnline
{
	/// <summary>
	/// EoRetentionPoliciesFilter
	/// </summary>
	public class EoRetentionPoliciesFilter: SortedPageDataTableFilter
	{
        /// <summary>
        /// Edit Url
        /// </summary>
        public string EditUrlValue { get; set; }
    }
}
