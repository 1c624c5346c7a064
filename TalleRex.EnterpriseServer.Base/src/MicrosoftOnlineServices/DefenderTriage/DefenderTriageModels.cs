/*
 * Plain data shapes for incidents, alerts, evidence, hunting schema, investigations, remediation
 * activities, indicators, file and IP statistics and machines, with no behaviour of their own.
 * Each page type pairs an item list with a NextCursor string. The detailed incident and alert
 * types inherit their summary types and add comments and nested alerts or evidence, so a detailed
 * object can be passed wherever its summary is expected. Every list property starts as an empty
 * list, so readers can enumerate it without a null check unless something assigns null.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage
{
	/// <summary>
	/// One page of incident summaries; NextCursor is a separate string carried alongside the list
	/// and nothing here ties it to the list contents.
	/// </summary>
	public class DefenderIncidentPage
	{
		public List<DefenderIncidentSummary> Incidents { get; set; } = new List<DefenderIncidentSummary>();

		public string NextCursor { get; set; }
	}

	public class DefenderIncidentSummary
	{
	    public string Id { get; set; }
	    public string DisplayName { get; set; }
	    public string Status { get; set; }
	    public string Severity { get; set; }
	    /// <summary>
	    /// Nullable so that a missing score stays null instead of reading as zero.
	    /// </summary>
	    public int? PriorityScore { get; set; }
	    public string Classification { get; set; }
	    public string Determination { get; set; }
		public string AssignedTo { get; set; }
		/// <summary>
		/// Nullable timestamps keep an absent time as null rather than DateTime.MinValue; the type
		/// itself does not fix the DateTimeKind.
		/// </summary>
		public DateTime? CreatedUtc { get; set; }
		public DateTime? LastUpdateUtc { get; set; }
		/// <summary>
		/// Custom and system tags are kept in two separate lists; nothing here merges or
		/// deduplicates them.
		/// </summary>
		public List<string> CustomTags { get; set; } = new List<string>();
		public List<string> SystemTags { get; set; } = new List<string>();
		public string RedirectIncidentId { get; set; }
		public string IncidentWebUrl { get; set; }
	}

	/// <summary>
	/// Adds the free-text fields, comments and full alerts to the summary; Alerts holds
	/// DefenderAlert objects, so each nested alert can carry its own evidence.
	/// </summary>
	public class DefenderIncident : DefenderIncidentSummary
	{
	    public string Description { get; set; }
	    public string Summary { get; set; }
	    public string ResolvingComment { get; set; }
	    public string LastModifiedBy { get; set; }
	    public List<DefenderComment> Comments { get; set; } = new List<DefenderComment>();
	    public List<DefenderAlert> Alerts { get; set; } = new List<DefenderAlert>();
	}

	/// <summary>
	/// A single comment entry, shared by incidents and alerts.
	/// </summary>
	public class DefenderComment
	{
		public string CreatedBy { get; set; }
		public DateTime? CreatedUtc { get; set; }
		public string Comment { get; set; }
	}

	public class DefenderAlertPage
	{
		public List<DefenderAlertSummary> Alerts { get; set; } = new List<DefenderAlertSummary>();

		public string NextCursor { get; set; }
	}

	/// <summary>
	/// The summary already carries EvidenceCount and EvidenceSummaries. Neither is computed from a
	/// full Evidence list, so the two can disagree if they are filled separately.
	/// </summary>
	public class DefenderAlertSummary
	{
		public string Id { get; set; }
		public string IncidentId { get; set; }
		public string Title { get; set; }
		public string Severity { get; set; }
		public string Status { get; set; }
		public string Classification { get; set; }
		public string Determination { get; set; }
		public string ServiceSource { get; set; }
		public string DetectionSource { get; set; }
		public string ProductName { get; set; }
		public string AssignedTo { get; set; }
		public string InvestigationState { get; set; }
		public string ThreatDisplayName { get; set; }
		public string ThreatFamilyName { get; set; }
		public DateTime? CreatedUtc { get; set; }
		public DateTime? LastUpdateUtc { get; set; }
		public DateTime? FirstActivityUtc { get; set; }
		public DateTime? LastActivityUtc { get; set; }
		public DateTime? ResolvedUtc { get; set; }
		public string AlertWebUrl { get; set; }
		public List<string> Categories { get; set; } = new List<string>();
		public List<string> MitreTechniques { get; set; } = new List<string>();
		/// <summary>
		/// Plain int, so an unset count reads as 0 and cannot be told apart from a real zero.
		/// </summary>
		public int EvidenceCount { get; set; }
		public List<string> EvidenceSummaries { get; set; } = new List<string>();
	}

	/// <summary>
	/// Full alert: adds description, actions, provider identifiers, comments and full evidence
	/// records. It also has IncidentWebUrl alongside the inherited AlertWebUrl.
	/// </summary>
	public class DefenderAlert : DefenderAlertSummary
	{
		public string Description { get; set; }
		public string RecommendedActions { get; set; }
		public string ActorDisplayName { get; set; }
		public string ProviderAlertId { get; set; }
		public string DetectorId { get; set; }
		public string IncidentWebUrl { get; set; }
		public List<DefenderComment> Comments { get; set; } = new List<DefenderComment>();
		public List<DefenderEvidence> Evidence { get; set; } = new List<DefenderEvidence>();
	}

	/// <summary>
	/// One evidence item. It is a flat union of device, user, file, process, network and mail
	/// fields, so most fields stay null for any one evidence type, and extra name/value pairs go
	/// into Properties.
	/// </summary>
	public class DefenderEvidence
	{
		public string Type { get; set; }
		public string Summary { get; set; }
		public string Verdict { get; set; }
		public string RemediationStatus { get; set; }
		public string RemediationStatusDetails { get; set; }
		public DateTime? CreatedUtc { get; set; }
		public string MdeDeviceId { get; set; }
		public string AzureAdDeviceId { get; set; }
		public string DeviceName { get; set; }
		public string UserPrincipalName { get; set; }
		public string AccountName { get; set; }
		public string AzureAdUserId { get; set; }
		public string UserSid { get; set; }
		public string FileName { get; set; }
		public string FilePath { get; set; }
		public string Sha1 { get; set; }
		public string Sha256 { get; set; }
		/// <summary>
		/// Nullable long so that evidence without a process leaves it null rather than 0.
		/// </summary>
		public long? ProcessId { get; set; }
		public string ProcessCommandLine { get; set; }
		public string IpAddress { get; set; }
		public string Url { get; set; }
		public string MailboxAddress { get; set; }
		public string NetworkMessageId { get; set; }
		public List<string> Roles { get; set; } = new List<string>();
		public List<string> DetailedRoles { get; set; } = new List<string>();
		public List<string> Tags { get; set; } = new List<string>();
		public List<DefenderEvidenceProperty> Properties { get; set; } = new List<DefenderEvidenceProperty>();
	}

	public class DefenderEvidenceProperty
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}

	/// <summary>
	/// Holds the table list, the column list for one table named by Table, and the free-text notes
	/// that go with each.
	/// </summary>
	public class DefenderHuntingSchema
	{
		public List<DefenderHuntingTable> Tables { get; set; } = new List<DefenderHuntingTable>();
		public List<DefenderHuntingColumn> Columns { get; set; } = new List<DefenderHuntingColumn>();
		/// <summary>
		/// Set apart from the per-table Available values, so readers can tell whether availability
		/// was looked at at all.
		/// </summary>
		public bool AvailabilityChecked { get; set; }
		public string AvailabilityNote { get; set; }
		public string Table { get; set; }
		public string ColumnsNote { get; set; }
	}

	public class DefenderHuntingTable
	{
		public string Name { get; set; }
		public string Category { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Three-state: null means unset, separately from true or false; RowsLast30Days is likewise
		/// null when no count was stored.
		/// </summary>
		public bool? Available { get; set; }
		public long? RowsLast30Days { get; set; }
	}

	public class DefenderHuntingColumn
	{
		public string Name { get; set; }
		public string Type { get; set; }
	}

	public class DefenderInvestigationPage
	{
		public List<DefenderInvestigation> Investigations { get; set; } = new List<DefenderInvestigation>();

		public string NextCursor { get; set; }
	}

	/// <summary>
	/// One investigation record; StartUtc and EndUtc are nullable, so a record without an end time
	/// keeps EndUtc null.
	/// </summary>
	public class DefenderInvestigation
	{
		public string Id { get; set; }
		public string State { get; set; }
		public DateTime? StartUtc { get; set; }
		public DateTime? EndUtc { get; set; }
		public string CancelledBy { get; set; }
		public string StatusDetails { get; set; }
		public string MachineId { get; set; }
		public string ComputerDnsName { get; set; }
		public string TriggeringAlertId { get; set; }
	}

	public class DefenderRemediationActivityPage
	{
		public List<DefenderRemediationActivity> Activities { get; set; } = new List<DefenderRemediationActivity>();

		public string NextCursor { get; set; }
	}

	/// <summary>
	/// One remediation activity; TargetDevices and FixedDevices are nullable counts, so an unset
	/// count stays null instead of 0.
	/// </summary>
	public class DefenderRemediationActivity
	{
		public string Id { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string Category { get; set; }
		public string Type { get; set; }
		public string Status { get; set; }
		public string Priority { get; set; }
		public DateTime? CreatedUtc { get; set; }
		public DateTime? DueUtc { get; set; }
		public DateTime? StatusLastModifiedUtc { get; set; }
		public string CompletionMethod { get; set; }
		public string CompleterEmail { get; set; }
		public string RequesterEmail { get; set; }
		public string RequesterNotes { get; set; }
		public string RelatedComponent { get; set; }
		public string ProductId { get; set; }
		public string VendorId { get; set; }
		public string RecommendedVersion { get; set; }
		public string RecommendedVendor { get; set; }
		public string RecommendedProgram { get; set; }
		public string Scid { get; set; }
		public long? TargetDevices { get; set; }
		public long? FixedDevices { get; set; }
		public List<string> RbacGroupNames { get; set; } = new List<string>();
	}

	public class DefenderIndicatorPage
	{
		public List<DefenderIndicator> Indicators { get; set; } = new List<DefenderIndicator>();

		public string NextCursor { get; set; }
	}

	/// <summary>
	/// One indicator; GenerateAlert is a nullable bool, so an unset flag stays distinct from false.
	/// </summary>
	public class DefenderIndicator
	{
		public string Id { get; set; }
		public string IndicatorValue { get; set; }
		public string IndicatorType { get; set; }
		public string Action { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string Severity { get; set; }
		public string RecommendedActions { get; set; }
		public string Application { get; set; }
		public string Source { get; set; }
		public string SourceType { get; set; }
		public string CreatedBy { get; set; }
		public string CreatedByDisplayName { get; set; }
		public DateTime? CreatedUtc { get; set; }
		public DateTime? ExpirationUtc { get; set; }
		public DateTime? LastUpdateUtc { get; set; }
		public string LastUpdatedBy { get; set; }
		public bool? GenerateAlert { get; set; }
		public List<string> RbacGroupNames { get; set; } = new List<string>();
	}

	/// <summary>
	/// Hashes, global and organisation prevalence, signer details and top names for one file.
	/// LookBackHours is a plain int that defaults to 0, and StatisticsNote holds free text that
	/// goes with the organisation statistics.
	/// </summary>
	public class DefenderFileInfo
	{
		public string Sha1 { get; set; }
		public string Sha256 { get; set; }
		public string Md5 { get; set; }
		public long? GlobalPrevalence { get; set; }
		public DateTime? GlobalFirstObservedUtc { get; set; }
		public DateTime? GlobalLastObservedUtc { get; set; }
		public long? Size { get; set; }
		public string FileType { get; set; }
		public bool? IsPeFile { get; set; }
		public string FilePublisher { get; set; }
		public string FileProductName { get; set; }
		public string Signer { get; set; }
		public string Issuer { get; set; }
		public string SignerHash { get; set; }
		public bool? IsValidCertificate { get; set; }
		public string DeterminationType { get; set; }
		public string DeterminationValue { get; set; }
		public List<string> TopFileNames { get; set; } = new List<string>();
		public long? OrgPrevalence { get; set; }
		public DateTime? OrgFirstSeenUtc { get; set; }
		public DateTime? OrgLastSeenUtc { get; set; }
		public int LookBackHours { get; set; }
		public string StatisticsNote { get; set; }
	}

	/// <summary>
	/// Organisation-level sightings for one IP address over LookBackHours; the counts and times are
	/// null when unset.
	/// </summary>
	public class DefenderIpStatistics
	{
		public string IpAddress { get; set; }
		public long? OrgPrevalence { get; set; }
		public DateTime? OrgFirstSeenUtc { get; set; }
		public DateTime? OrgLastSeenUtc { get; set; }
		public int LookBackHours { get; set; }
	}

	/// <summary>
	/// A device record. TalleRexDeviceId links it to the local device and is null when there is no
	/// match.
	/// </summary>
	public class DefenderMachine
	{
	    public string Id { get; set; }
	    public string ComputerDnsName { get; set; }
	    public DateTime? FirstSeenUtc { get; set; }
	    public DateTime? LastSeenUtc { get; set; }
	    public string OsPlatform { get; set; }
	    public string Version { get; set; }
	    public long? OsBuild { get; set; }
	    public string HealthStatus { get; set; }
	    public string OnboardingStatus { get; set; }
	    public string RiskScore { get; set; }
	    public string ExposureLevel { get; set; }
		public string LastIpAddress { get; set; }
		public string LastExternalIpAddress { get; set; }
		public bool? IsAadJoined { get; set; }
		public string AadDeviceId { get; set; }
		public string RbacGroupName { get; set; }
		/// <summary>
		/// Nullable int because a device may have no local counterpart.
		/// </summary>
		public int? TalleRexDeviceId { get; set; }
		public List<string> MachineTags { get; set; } = new List<string>();
	}

	/// <summary>
	/// Machines found for one IP address at one point in time. TimestampUtc is a non-nullable
	/// DateTime, so it defaults to DateTime.MinValue if never set.
	/// </summary>
	public class DefenderMachinesByIp
	{
	    public string IpAddress { get; set; }
	    public DateTime TimestampUtc { get; set; }
	    public List<DefenderMachine> Machines { get; set; } = new List<DefenderMachine>();
	}
}
