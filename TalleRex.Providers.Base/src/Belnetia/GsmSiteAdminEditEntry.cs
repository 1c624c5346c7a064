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
