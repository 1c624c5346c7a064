namespace TalleRex.WebPortal.Models.Filters.ExchangeServer
{
	/// <summary>
	/// ExchangeRetentionPolicyTagFilter
	/// </summary>
	public class ExchangeRetentionPolicyTagFilter: SortedPageDataTableFilter
	{
	}
}
