namespace TalleRex.WebPortal.Models.Filters.ExchangeOnline
{
	/// <summary>
	/// EoRetentionPolicyTagsFilter
	/// </summary>
	public class EoRetentionPolicyTagsFilter: SortedPageDataTableFilter
	{
        /// <summary>
        /// Edit URL
        /// </summary>
        public string EditUrlValue { get; set; }
    }
}
