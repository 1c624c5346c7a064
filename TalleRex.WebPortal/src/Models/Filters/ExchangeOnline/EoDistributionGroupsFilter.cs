namespace TalleRex.WebPortal.Models.Filters.ExchangeOnline
{
	/// <summary>
	/// EoDistributionGroupsFilter
	/// </summary>
	public class EoDistributionGroupsFilter: SortedPageDataTableFilter
	{
        /// <summary>
        /// Edit URL
        /// </summary>
        public string EditUrlValue { get; set; }
    }
}
