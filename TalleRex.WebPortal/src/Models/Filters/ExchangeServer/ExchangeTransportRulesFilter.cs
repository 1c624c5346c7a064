namespace TalleRex.WebPortal.Models.Filters.ExchangeServer
{
	/// <summary>
	/// ExchangeTransportRulesFilter
	/// </summary>
	public class ExchangeTransportRulesFilter: SortedPageDataTableFilter
	{
	}
}
