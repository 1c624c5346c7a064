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
