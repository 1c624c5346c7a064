// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/Belnetia/SitePoliciesList.cs), the older copy of these contracts, under the namespace its callers here use.

namespace TalleRex.Providers.Belnetia
{
	/// <summary>
	/// Public fields, not properties. Policies stays null until assigned.
	/// </summary>
	public class SitePoliciesList
	{
		public int TotalCount;
		public bool Deleted;
		public SitePolicy[] Policies;
	}
}
