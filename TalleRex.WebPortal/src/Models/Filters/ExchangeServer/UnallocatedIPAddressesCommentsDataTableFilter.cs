namespace TalleRex.WebPortal.Models.Filters.ExchangeServer
{
	/// <summary>
	/// UnallocatedIPAddressesCommentsDataTableFilter
	/// </summary>
	public class UnallocatedIPAddressesCommentsDataTableFilter: SortedPageDataTableFilter
	{
	}
}
