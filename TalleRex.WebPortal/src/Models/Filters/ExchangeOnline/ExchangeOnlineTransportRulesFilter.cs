namespace TalleRex.WebPortal.Models.Filters.ExchangeOnline
{
	/// <summary>
	/// ExchangeOnlineTransportRulesFilter
	/// </summary>
	public class ExchangeOnlineTransportRulesFilter: SortedPageDataTableFilter
	{

	}
}
