namespace TalleRex.WebPortal.Models.Filters.ExchangeOnline
{
	/// <summary>
	/// EoDynamicDistributionGroupsFilter
	/// </summary>
	public class EoDynamicDistributionGroupsFilter: SortedPageDataTableFilter
	{
	}
}
