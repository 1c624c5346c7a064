// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/Belnetia/GsmSitesPaged.cs), the older copy of these contracts, under the namespace its callers here use.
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
