/*
 * Plain data types for an Azure Security Center security policy. A policy with id and name holds
 * properties that pair per-area recommendation settings, each kept as a string, with a security
 * contact configuration. That configuration has an e-mail list and two notification flags. No
 * constructor initializes anything, so nested objects and the list are null until assigned.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter
{
	using System.Collections.Generic;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	using TalleRex.Providers.Common;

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
		/// Null on a new instance, so callers must create the list before adding addresses.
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
