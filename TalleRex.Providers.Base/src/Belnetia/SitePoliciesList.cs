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
