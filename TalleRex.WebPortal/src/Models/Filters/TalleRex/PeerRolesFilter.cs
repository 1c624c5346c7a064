namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
	/// PeerRolesFilter
	/// </summary>
	public class PeerRolesFilter: SortedPageDataTableFilter
	{

	}
}
