namespace TalleRex.WebPortal.Models.Filters.ExchangeOnline
{
	/// <summary>
	/// EoJournalingRulesFilter
	/// </summary>
	public class EoJournalingRulesFilter: SortedPageDataTableFilter
	{

	}
}
