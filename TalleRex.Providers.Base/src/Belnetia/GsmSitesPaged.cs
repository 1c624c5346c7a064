using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Belnetia
{
	/// <summary>
	/// Adds no members; all paging data comes from PageItemsResult.
	/// </summary>
	public class GsmSitesPaged : PageItemsResult<GsmSite>
	{
	}
}
