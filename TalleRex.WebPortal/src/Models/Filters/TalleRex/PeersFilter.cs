namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
	/// PeersFilter
	/// </summary>
	public class PeersFilter: SortedPageDataTableFilter
	{

	}
}
