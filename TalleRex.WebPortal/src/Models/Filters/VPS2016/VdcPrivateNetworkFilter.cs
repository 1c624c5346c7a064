using System.Web;

namespace TalleRex.WebPortal.Models.Filters.VPS2016
{
	/// <summary>
	/// VdcPrivateNetworkFilter
	/// </summary>
	public class VdcPrivateNetworkFilter: SortedPageDataTableFilter
	{
	}
}
