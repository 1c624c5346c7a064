using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Belnetia
{
	/// <summary>
	/// One site with its endpoint counts, policy and modules. The int counters read 0 when unset.
	/// </summary>
	public class GsmSite
	{
		public string PolicyDescription { get; set; }
		public string PolicyName { get; set; }
		public string PolicyId { get; set; }
		public string Description { get; set; }
		public bool AllKeysExpired { get; set; }
		public bool GlobalAlerts { get; set; }
		public bool GlobalOverrides { get; set; }
		public bool GlobalPolicies { get; set; }
		public string CreatedBy { get; set; }
		public string SuspendedBy { get; set; }
		public string DeactivatedBy { get; set; }
		public string CompanyComments { get; set; }
		public string BillingDate { get; set; }
		public string Emails { get; set; }
		public string BillingCycle { get; set; }
		public bool Device { get; set; }
		public DateTime? EndDate { get; set; }
		public bool Suspended { get; set; }
		public bool Deactivated { get; set; }
		public int MobileSeats { get; set; }
		public int DevicesAllowed { get; set; }
		public string AccountKeyCode { get; set; }
		public int PCsInfected24 { get; set; }
		public int TotalEndpoints { get; set; }
		public int TotalActiveEndpoints { get; set; }
		public int TotalDeactivatedEndpoints { get; set; }
		public int TotalActiveInfected { get; set; }
		public string SiteType { get; set; }
		public string SiteName { get; set; }
		public string SiteId { get; set; }
		public int AccessLevel { get; set; }
		public bool Infect { get; set; }
		/// <summary>
		/// Modules stays null until assigned. Each entry carries its own EndDate, separate from the
		/// site's EndDate.
		/// </summary>
		public List<GsmSitesModule> Modules { get; set; }
		public int NoContact { get; set; }
		
		// My helpers
		public string UserName { get; set; }
		/// <summary>
		/// These three arrays stay null until assigned, so callers must check them before
		/// iterating.
		/// </summary>
		public Agent[] ActiveEndpoints { get; set; }
		public Agent[] NoContactEndpoints { get; set; }
		public Agent[] InfectedEndpoints { get; set; }
	}
}
