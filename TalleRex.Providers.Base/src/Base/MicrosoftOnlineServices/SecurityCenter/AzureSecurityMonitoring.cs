/*
 * Models a security policy: its id, name, per-area recommendation settings and security contact
 * settings.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SecurityCenter
{
	/// <summary>
	/// Each recommendation area is stored as an untyped string, one per area. No attributes rename
	/// them, so their JSON names come from the serializer's defaults.
	/// </summary>
	public class Recommendations
	{
		public string Patch { get; set; }
		public string Baseline { get; set; }
		public string Antimalware { get; set; }
		public string DiskEncryption { get; set; }
		public string Acls { get; set; }
		public string Nsgs { get; set; }
		public string Waf { get; set; }
		public string SqlAuditing { get; set; }
		public string SqlTde { get; set; }
		public string Ngfw { get; set; }
		public string VulnerabilityAssessment { get; set; }
		public string StorageEncryption { get; set; }
		public string JitNetworkAccess { get; set; }
		public string AppWhitelisting { get; set; }
	}

	public class SecurityContactConfiguration
	{
		/// <summary>
		/// Can be null when no contacts were set. Treat that the same as an empty list.
		/// </summary>
		public List<string> SecurityContactEmails { get; set; }
		public bool AreNotificationsOn { get; set; }
		public bool SendToAdminOn { get; set; }
	}

	public class SecurityPolicy
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public SecurityPolicyProperties Properties { get; set; }
	}

	public class SecurityPolicyProperties
	{
		public Recommendations Recommendations { get; set; }
		public SecurityContactConfiguration SecurityContactConfiguration { get; set; }
	}
}
