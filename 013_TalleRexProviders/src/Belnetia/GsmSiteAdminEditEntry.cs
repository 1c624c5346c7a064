// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/Belnetia/GsmSiteAdminEditEntry.cs), the older copy of these contracts, under the namespace its callers here use.

namespace TalleRex.Providers.Belnetia
{
	/// <summary>
	/// Pairs a user ID with the access level to apply on a site.
	/// </summary>
	public class GsmSiteAdminEditEntry
	{
		public string UserId { get; set; }
		public int AccessLevel { get; set; }
	}
}
