/*
 * Gives PageItemsResult<GsmSite> its own type name without adding members.
 */
namespace TalleRex.Core.Common.Providers.Base.Belnetia
{
	public class GsmSitesPaged : PageItemsResult<GsmSite>
	{
	}
}
