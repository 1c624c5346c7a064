/*
 * Holds one endpoint record as settable properties with no logic. Nullable int and DateTime
 * members can be absent, while bool members read false when unset, so a missing flag can't be told
 * apart from a false one.
 */
using System;

namespace TalleRex.Core.Common.Providers.Base.Belnetia
{
	public class Agent
	{
		public bool Deactivated { get; set; }
		public string LastPublicIP { get; set; }
		public string WindowsFullOS { get; set; }
		public bool Mac { get; set; }
		public string CurrentUser { get; set; }
		public string Workgroup { get; set; }
		public string ADOU { get; set; }
		public string ADDomain { get; set; }
		public string MACAddress { get; set; }
		public string InternalIP { get; set; }
		/// <summary>
		/// Arithmetic on MaxUsers or NumUsers yields null whenever either value is absent.
		/// </summary>
		public int? MaxUsers { get; set; }
		public int? NumUsers { get; set; }
		public bool InfectedNow { get; set; }
		public DateTime? LastInfected { get; set; }
		public string PolicyName { get; set; }
		public string GroupId { get; set; }
		public string FriendlyPCName { get; set; }
		public int? Seq { get; set; }
		public string EndpointId { get; set; }
		public string HostName { get; set; }
		public string GroupName { get; set; }
		/// <summary>
		/// FirstSeen is a string while LastSeen is a DateTime?, so comparing the two needs parsing
		/// first.
		/// </summary>
		public string FirstSeen { get; set; }
		public DateTime? LastSeen { get; set; }
		public string LastScanSeq { get; set; }
		public string AgentVersion { get; set; }
		public bool Expired { get; set; }
		public string LastChangesUserId { get; set; }
		public string MachineId { get; set; }
		public string PolicyId { get; set; }
		public bool VM { get; set; }
		public string AgentLanguage { get; set; }
		public string LicenseKey { get; set; }
		public DateTime? ModifiedDate { get; set; }
	}
}
