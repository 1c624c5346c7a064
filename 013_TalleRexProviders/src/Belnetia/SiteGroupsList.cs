// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/Belnetia/SiteGroupsList.cs), the older copy of these contracts, under the namespace its callers here use.

namespace TalleRex.Providers.Belnetia
{
	/// <summary>
	/// TotalCount is set independently of Groups, so the two may differ.
	/// </summary>
	public class SiteGroupsList
	{
		public int TotalCount { get; set; }
		public SiteGroup[] Groups { get; set; }
	}
}
