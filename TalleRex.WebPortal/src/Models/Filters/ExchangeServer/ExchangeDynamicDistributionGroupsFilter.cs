namespace TalleRex.WebPortal.Models.Filters.ExchangeServer
{
	/// <summary>
	/// ExchangeDynamicDistributionGroupsFilter
	/// </summary>
	public class ExchangeDynamicDistributionGroupsFilter: SortedPageDataTableFilter
	{
	}
}
