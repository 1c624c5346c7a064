/*
 * Defines the data shapes for three areas: device inventory, diagnostic bundles with their
 * analyses, and device report rows. SystemInfo gathers one object per inventory area, such as OS,
 * disks, updates and antivirus, plus a few loose fields. The diagnostics types follow a bundle's
 * life: an upload begin request gets back a ticket carrying the bundle's Guid and an upload URI.
 * Progress, complete and abandon requests then name that Guid, and the stored bundle and analysis
 * records keep the result. The report types carry mostly preformatted strings with display names
 * for their columns. Constructors fill list and nested members, so a newly built object never
 * starts with those set to null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public partial class SystemInfo
    {
        public DeviceInfo_OS OS { get; set; }
        public DeviceInfo_Network Network { get; set; }
        public DeviceInfo_Software Software { get; set; }
        public DeviceInfo_Bios Bios { get; set; }
        public DeviceInfo_CPU CPU { get; set; }
        public DeviceInfo_DisksPhysical DisksPhysical { get; set; }
        public DeviceInfo_DisksLogical DisksLogical { get; set; }
        public DeviceInfo_Monitor Monitor { get; set; }
        public DeviceInfo_Motherboard Motherboard { get; set; }
        public DeviceInfo_System System { get; set; }
        public DeviceInfo_Firewall Firewall { get; set; }
        public DeviceInfo_Updates Updates { get; set; }
        public DeviceInfo_Ip Ip { get; set; }
        public DeviceInfo_WsusServer WsusServer { get; set; }
        public DeviceInfo_AntivirusInfo Antivirus { get; set; }

        /// <summary>
        /// Legacy property kept for older payloads; reads and writes Antivirus.Status,
        /// preserving the current Antivirus.Manufacturer.
        /// </summary>
        [Obsolete]
        public string AntiVirusStatus
        {
            get { return Antivirus?.Status; }
            // Each set builds a new DeviceInfo_AntivirusInfo instead of changing the current one.
            // Code still holding the previous instance keeps its old Status. Only Status and
            // Manufacturer are given values on the new object. When Antivirus is null,
            // Manufacturer becomes null; for example, setting "On" on a null Antivirus gives
            // {Status = "On", Manufacturer = null}.
            set { Antivirus = new DeviceInfo_AntivirusInfo { Status = value, Manufacturer = Antivirus?.Manufacturer }; }
        }
        public string ScreenConnectID { get; set; }
        public DeviceInfo_Warranty Warranty { get; set; }
        public DeviceInfo_Drivers Drivers { get; set; }
        public DeviceInfo_Tpm Tpm { get; set; }
        public DeviceInfo_WindowsUpdateSettings WindowsUpdateSettings { get; set; }

        public DeviceInfo_WindowsUpdateHealth WindowsUpdateHealth { get; set; }

        /// <summary>
        /// Text describing failed or inaccessible WMI collectors (null when every collector succeeded).
        /// </summary>
        public string WmiErrorMessage { get; set; }
    }

    /// <summary>
    /// Snapshot of how well Windows Update can work on the device. It holds the running state of
    /// the related services, API responsiveness, free disk space in megabytes, pending reboot, last
    /// error and whether remediation was tried. The two dates are nullable, so a snapshot can exist
    /// without a check time or a known last successful search.
    /// </summary>
    public class DeviceInfo_WindowsUpdateHealth
    {
        public string Status { get; set; }
        public bool WuServiceRunning { get; set; }
        public bool BitsServiceHealthy { get; set; }
        public bool CryptSvcRunning { get; set; }
        public bool WuApiResponsive { get; set; }
        public long FreeDiskSpaceMB { get; set; }
        public bool RebootPendingForUpdates { get; set; }
        public string LastError { get; set; }
        public bool RemediationAttempted { get; set; }
        public DateTime? CheckTimeUtc { get; set; }
        public DateTime? LastSearchSuccessDate { get; set; }
    }
}
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics
{
    /// <summary>
    /// One ranked candidate explanation inside an analysis result, with steps to confirm it, steps
    /// to fix it, a point at which to escalate, and the evidence behind it. Rank and Confidence are
    /// plain ints, and this type enforces no range or uniqueness on them.
    /// </summary>
    public class DiagnosisCause
    {
        public int Rank { get; set; }
        public int Confidence { get; set; }
        /// <summary>What it is — short noun phrase.</summary>
        public string Title { get; set; }
        /// <summary>One sentence: why you think THIS.</summary>
        public string Explanation { get; set; }
        public string Component { get; set; }
        public DiagnosisComponentKind ComponentKind { get; set; }
        public string Remediation { get; set; }
        public DiagnosisImpact Impact { get; set; }
        public DiagnosisUrgency Urgency { get; set; }
        public List<string> ConfirmSteps { get; set; }
        public List<string> FixSteps { get; set; }
        public string EscalateWhen { get; set; }
        public string RankNote { get; set; }
        public List<DiagnosisEvidence> Evidence { get; set; }

        public string ActionId { get; set; }

        public List<string> FleetReferences { get; set; }

        /// <summary>
        /// The four lists start empty, so a cause built in code can be appended to at once. A
        /// serializer also emits [] rather than null for these lists. A payload that explicitly
        /// carries null still replaces them through the setters.
        /// </summary>
        public DiagnosisCause()
        {
            Evidence = new List<DiagnosisEvidence>();
            ConfirmSteps = new List<string>();
            FixSteps = new List<string>();
            FleetReferences = new List<string>();
        }
    }

    /// <summary>
    /// Non-causal upkeep note attached to an analysis, grouped by a free-text Category and backed
    /// by its own evidence list.
    /// </summary>
    public class DiagnosisHousekeepingItem
    {
        public string Category { get; set; }
        public string Text { get; set; }
        public List<DiagnosisEvidence> Evidence { get; set; }

        public DiagnosisHousekeepingItem()
        {
            Evidence = new List<DiagnosisEvidence>();
        }
    }

    /// <summary>
    /// Status of a cause named by an earlier analysis, re-checked in the current one. Reference
    /// identifies the earlier cause and Status holds its outcome as an enum value.
    /// </summary>
    public class DiagnosisPriorCauseStatus
    {
        public string Reference { get; set; }

        public string Title { get; set; }

        public DiagnosisPriorCauseState Status { get; set; }

        public string Note { get; set; }

        public List<DiagnosisEvidence> Evidence { get; set; }

        public DiagnosisPriorCauseStatus()
        {
            Evidence = new List<DiagnosisEvidence>();
        }
    }

    /// <summary>
    /// Count of how many devices and organizations share a Signature. FirstSeenUtc is nullable for
    /// when no first sighting is recorded.
    /// </summary>
    public class DiagnosisFleetMatch
    {
        public string Reference { get; set; }
        public string Signature { get; set; }
        public int DeviceCount { get; set; }
        public int OrgCount { get; set; }
        public DateTime? FirstSeenUtc { get; set; }
    }

    /// <summary>
    /// Pointer to one piece of supporting data. Collector and Artifact name where it came from,
    /// Reference and Label let other items cite it, and Note holds free text.
    /// </summary>
    public class DiagnosisEvidence
    {
        public string Kind { get; set; }
        public string Reference { get; set; }
        public string Label { get; set; }
        public string Collector { get; set; }
        public string Artifact { get; set; }
        public string Note { get; set; }
    }

    public class DiagnosticAnalysisResult
    {
        /// <summary>
        /// Written into SchemaVersion by the constructor. Because const values are compiled into
        /// the code that uses them, changing this number needs every dependent assembly to be
        /// rebuilt.
        /// </summary>
        public const int CurrentSchemaVersion = 4;

        /// <summary>
        /// Starts at CurrentSchemaVersion (4). A deserializer that runs the constructor and then
        /// finds SchemaVersion in the payload overwrites it; if the payload omits it, the value
        /// stays 4, even for data written under an older schema.
        /// </summary>
        public int SchemaVersion { get; set; }

        public List<DiagnosisCause> Causes { get; set; }

        public string Summary { get; set; }

        public List<string> Gaps { get; set; }
        public List<string> Omissions { get; set; }
        public List<string> NotApplicable { get; set; }

        /// <summary>
        /// InsufficientEvidence, Healthy and the Causes list are independent fields. Nothing in
        /// this type stops, for example, Healthy being true while Causes is non-empty.
        /// </summary>
        public bool InsufficientEvidence { get; set; }
        public string InsufficientEvidenceReason { get; set; }

        public bool Healthy { get; set; }

        public List<DiagnosisEvidence> HealthEvidence { get; set; }

        public List<string> QuestionsForUser { get; set; }

        public List<string> ChangesSincePrevious { get; set; }
        public DateTime? PreviousCollectedAtUtc { get; set; }

        public string Explanation { get; set; }

        public List<DiagnosisHousekeepingItem> Housekeeping { get; set; }

        public List<DiagnosisPriorCauseStatus> PriorCauses { get; set; }

        public List<DiagnosisFleetMatch> FleetMatches { get; set; }

        /// <summary>
        /// Every list starts empty, so readers can enumerate Causes, Gaps, PriorCauses and the rest
        /// without null checks on a new instance.
        /// </summary>
        public DiagnosticAnalysisResult()
        {
            SchemaVersion = CurrentSchemaVersion;
            Causes = new List<DiagnosisCause>();
            Gaps = new List<string>();
            Omissions = new List<string>();
            NotApplicable = new List<string>();
            HealthEvidence = new List<DiagnosisEvidence>();
            QuestionsForUser = new List<string>();
            ChangesSincePrevious = new List<string>();
            Housekeeping = new List<DiagnosisHousekeepingItem>();
            PriorCauses = new List<DiagnosisPriorCauseStatus>();
            FleetMatches = new List<DiagnosisFleetMatch>();
        }
    }

    /// <summary>
    /// Stored record of one analysis run. BundleId points at the bundle that was analysed, and
    /// ModelName and PromptVersion record what produced Result. CompletedAtUtc, the token counts
    /// and DurationMs are nullable, so a record can exist before or without these values;
    /// FailureReason holds text when the run did not succeed.
    /// </summary>
    public class DeviceDiagnosticAnalysisInfo
    {
        public int Id { get; set; }
        public int BundleId { get; set; }
        public int DeviceId { get; set; }
        public int? OrgItemId { get; set; }
        public DiagnosticAnalysisStatus Status { get; set; }
        public DiagnosticAnalysisTrigger TriggerSource { get; set; }
        public int? RequestedByUserId { get; set; }
        public DateTime RequestedAtUtc { get; set; }
        public DateTime? CompletedAtUtc { get; set; }
        public string ModelName { get; set; }
        public string PromptVersion { get; set; }
        public DiagnosticAnalysisResult Result { get; set; }
        public string FailureReason { get; set; }
        public int? InputTokens { get; set; }
        public int? OutputTokens { get; set; }
        public int? DurationMs { get; set; }
    }

    /// <summary>
    /// Stored state of one diagnostic bundle. It has two identifiers: the int Id that analyses and
    /// feedback refer to, and BundleGuid, which the upload, progress, complete and abandon requests
    /// carry.
    /// </summary>
    public class DeviceDiagnosticBundleInfo
    {
        public int Id { get; set; }
        public Guid BundleGuid { get; set; }
        public int DeviceId { get; set; }
        public int? OrgItemId { get; set; }
        public DiagnosticCollectionProfile Profile { get; set; }
        public DiagnosticBundleStatus Status { get; set; }
        public DiagnosticBundleTriggerSource TriggerSource { get; set; }
        public string TriggerReason { get; set; }
        public int? TicketId { get; set; }
        public int? RequestedByUserId { get; set; }
        public DateTime RequestedAtUtc { get; set; }
        public DateTime? CollectedAtUtc { get; set; }
        public DateTime? CompletedAtUtc { get; set; }
        public long? SizeBytes { get; set; }
        /// <summary>
        /// ContentHash is stored as a string next to HashAlgorithm, which names the algorithm used.
        /// Both are needed to recompute and compare the hash.
        /// </summary>
        public string ContentHash { get; set; }
        public string HashAlgorithm { get; set; }
        public bool IsPartial { get; set; }
        /// <summary>
        /// Set together with IsPartial from the complete request's fields of the same names.
        /// FailedCollectors is a single string, not a list.
        /// </summary>
        public string FailedCollectors { get; set; }
        public int? DigestSchemaVersion { get; set; }
        /// <summary>
        /// ProgressPercent, ProgressStage and ProgressAtUtc mirror DiagnosticBundleProgressRequest.
        /// Like that request, these fields do not limit the percent to 0-100.
        /// </summary>
        public int? ProgressPercent { get; set; }
        public string ProgressStage { get; set; }
        public DateTime? ProgressAtUtc { get; set; }
        public DateTime? DeliverUntilUtc { get; set; }
        public DateTime? ExpiresAtUtc { get; set; }
        public DateTime? DownloadTokenExpiresAtUtc { get; set; }
        public string DownloadSentTo { get; set; }
        /// <summary>
        /// A non-nullable int, so a bundle never downloaded reads 0. LastDownloadedAtUtc is the
        /// field that stays null in that case.
        /// </summary>
        public int DownloadCount { get; set; }
        public DateTime? LastDownloadedAtUtc { get; set; }
    }

    /// <summary>
    /// First message of an upload. BundleGuid is nullable, so a sender may leave it out, while the
    /// ticket returned always carries a non-null Guid. DeclaredSizeBytes and HashAlgorithm state in
    /// advance what the complete request will report.
    /// </summary>
    public class DiagnosticBundleUploadBeginRequest
    {
        public Guid? BundleGuid { get; set; }
        public DiagnosticCollectionProfile Profile { get; set; }
        public long DeclaredSizeBytes { get; set; }
        public string HashAlgorithm { get; set; }
        public DateTime? CollectedAtUtc { get; set; }
    }

    /// <summary>
    /// Reply to a begin request. When Accepted is false, RejectionReason holds the text and
    /// UploadUri is not meant for use. SasExpiresAtUtc bounds how long the UploadUri may be used.
    /// </summary>
    public class DiagnosticBundleUploadTicket
    {
        public Guid BundleGuid { get; set; }
        public string UploadUri { get; set; }
        public DateTime SasExpiresAtUtc { get; set; }
        public bool Accepted { get; set; }
        public string RejectionReason { get; set; }
    }

    /// <summary>
    /// Periodic status for a bundle identified by BundleGuid. Percent is an int with no range
    /// enforced here.
    /// </summary>
    public class DiagnosticBundleProgressRequest
    {
        public Guid BundleGuid { get; set; }
        public int Percent { get; set; }
        public string Stage { get; set; }
    }

    /// <summary>
    /// Ends an upload without completion. Reason is free text.
    /// </summary>
    public class DiagnosticBundleUploadAbandonRequest
    {
        public Guid BundleGuid { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// Closing message of an upload, matched to its bundle by BundleGuid. DigestJson travels as raw
    /// JSON text, and DigestSchemaVersion is nullable so a digest can be sent without a version.
    /// The other fields carry the same names as DeviceDiagnosticBundleInfo's.
    /// </summary>
    public class DiagnosticBundleUploadCompleteRequest
    {
        public Guid BundleGuid { get; set; }
        public string ContentHash { get; set; }
        public long SizeBytes { get; set; }
        public bool IsPartial { get; set; }
        public string FailedCollectors { get; set; }
        public string DigestJson { get; set; }
        public int? DigestSchemaVersion { get; set; }
    }

    /// <summary>
    /// One dated entry on a diagnosis timeline. Id, Kind and Severity are strings, and
    /// OccurredAtUtc is nullable for entries with no known time.
    /// </summary>
    public class DiagnosisTimelineItemInfo
    {
        public string Id { get; set; }
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
        public string Collector { get; set; }
        public string Artifact { get; set; }
        public string Severity { get; set; }
        public DateTime? OccurredAtUtc { get; set; }
    }

    /// <summary>
    /// Timeline for one analysis, chosen by AnalysisId. Items and Findings use the same item type
    /// and both start empty, so either can be read without a null check.
    /// </summary>
    public class DeviceDiagnosticTimelineInfo
    {
        public int AnalysisId { get; set; }
        public List<DiagnosisTimelineItemInfo> Items { get; set; }
        public List<DiagnosisTimelineItemInfo> Findings { get; set; }

        public DeviceDiagnosticTimelineInfo()
        {
            Items = new List<DiagnosisTimelineItemInfo>();
            Findings = new List<DiagnosisTimelineItemInfo>();
        }
    }

    public class DeviceProblemReport
    {
        public string Description { get; set; }
    }

    /// <summary>
    /// Outcome of a user's problem report. TicketId is nullable and pairs with TicketCreated;
    /// DiagnosticsRequested is reported separately from ticket creation.
    /// </summary>
    public class DeviceProblemReportResult
    {
        public bool TicketCreated { get; set; }
        public int? TicketId { get; set; }
        public bool DiagnosticsRequested { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Verdict on an analysis. AnalysisId and BundleId are both nullable, so feedback can point at
    /// an analysis, a bundle, both or neither. ModelName and PromptVersion repeat the analysis
    /// fields of those names, so feedback can be grouped by what produced the result.
    /// </summary>
    public class DiagnosticAnalysisFeedback
    {
        public int Id { get; set; }
        public int? AnalysisId { get; set; }
        public int? BundleId { get; set; }
        public int DeviceId { get; set; }
        public int? OrgItemId { get; set; }
        public DiagnosisFeedbackVerdict Verdict { get; set; }
        public string ActualCause { get; set; }
        public string JudgedCause { get; set; }
        public string ModelName { get; set; }
        public string PromptVersion { get; set; }
        public int? UserId { get; set; }
        public DateTime CreatedAtUtc { get; set; }
    }

    /// <summary>
    /// Result of fetching one artifact by path. When Found is false or RejectionReason is set, Text
    /// carries no content to rely on. Truncated marks Text as shortened while SizeBytes gives the
    /// full size.
    /// </summary>
    public class DiagnosticBundleArtifact
    {
        public bool Found { get; set; }
        public string Path { get; set; }
        public long SizeBytes { get; set; }
        public string Text { get; set; }
        public bool Truncated { get; set; }
        public string Kind { get; set; }
        public string RejectionReason { get; set; }
    }

    /// <summary>One artifact's read outcome: the text plus whether it was truncated.</summary>
    public class RawArtifactRead
    {
        public string Text { get; set; }
        public bool Truncated { get; set; }
    }

    /// <summary>
    /// Texts read from a bundle: the findings JSON through its own three fields, and any other
    /// artifacts through the RawArtifacts map.
    /// </summary>
    public class DiagnosticBundleRawArtifacts
    {
        public bool FindingsJsonFound { get; set; }
        public string FindingsJsonText { get; set; }
        public bool FindingsJsonTruncated { get; set; }
        /// <summary>
        /// Artifact texts keyed by path, matched case-insensitively.
        /// </summary>
        public Dictionary<string, RawArtifactRead> RawArtifacts { get; set; }
        /// <summary>
        /// Json.NET skips this property when serializing and deserializing, so an exception stays
        /// with the in-process object and is absent after a JSON round trip.
        /// </summary>
        [JsonIgnore]
        public Exception ReadError { get; set; }

        public DiagnosticBundleRawArtifacts()
        {
            // The ordinal comparer ignores case without culture rules, so paths differing only in
            // case name the same key. Adding a second such path with Add throws, while the indexer
            // overwrites. Assigning a different dictionary through the setter drops this comparer.
            RawArtifacts = new Dictionary<string, RawArtifactRead>(StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// One-off download link. When Created is false, RejectionReason explains why. Pincode
    /// accompanies Url, and ExpiresAtUtc bounds when they work.
    /// </summary>
    public class DiagnosticBundleDownloadLink
    {
        public string Url { get; set; }
        public string Pincode { get; set; }
        public DateTime ExpiresAtUtc { get; set; }
        public bool Created { get; set; }
        public string RejectionReason { get; set; }
    }

    /// <summary>
    /// Link handed to an assistant. LinkCode is redeemed at RedeemEndpoint before ExpiresAtUtc, and
    /// HowToDownload holds readable instructions. On refusal, Created is false and RejectionReason
    /// is set.
    /// </summary>
    public class DiagnosticBundleAssistantLink
    {
        public bool Created { get; set; }
        public string LinkCode { get; set; }
        public string RedeemEndpoint { get; set; }
        public DateTime ExpiresAtUtc { get; set; }
        public long? SizeBytes { get; set; }
        public string HowToDownload { get; set; }
        public string RejectionReason { get; set; }
    }

    /// <summary>
    /// Counters from one purge pass: bundles deleted, abandoned uploads removed, bundles never
    /// delivered, and failures.
    /// </summary>
    public class DiagnosticBundlePurgeResult
    {
        public int Deleted { get; set; }
        public int AbandonedRemoved { get; set; }
        public int Undelivered { get; set; }
        public int Failed { get; set; }
    }

    /// <summary>
    /// Result of redeeming a code. Status says whether it worked; DownloadUri, FileName and
    /// SizeBytes describe the file to fetch.
    /// </summary>
    public class DiagnosticBundleRedemption
    {
        public DiagnosticBundleRedemptionStatus Status { get; set; }
        public string DownloadUri { get; set; }
        public string FileName { get; set; }
        public long? SizeBytes { get; set; }
    }

    /// <summary>
    /// Suggested collection profile with its Reason. FullWithheld marks that the full profile was
    /// not suggested, and LastBugcheckUtc is nullable for devices with no recorded bugcheck.
    /// </summary>
    public class DiagnosticProfileRecommendation
    {
        public DiagnosticCollectionProfile Profile { get; set; }

        public string Reason { get; set; }

        public bool FullWithheld { get; set; }

        public DateTime? LastBugcheckUtc { get; set; }
    }

    /// <summary>
    /// Devices sharing one Signature over a window of Days. FleetDeviceCount and VisibleDeviceCount
    /// are separate numbers, and Devices starts empty; this type does not tie either count to the
    /// length of Devices.
    /// </summary>
    public class DiagnosticSignatureFleet
    {
        public DiagnosticSignatureFleet()
        {
            Devices = new List<DiagnosticSignatureFleetDevice>();
        }

        public string Signature { get; set; }
        public int Days { get; set; }
        public int FleetDeviceCount { get; set; }
        public int VisibleDeviceCount { get; set; }
        public List<DiagnosticSignatureFleetDevice> Devices { get; set; }
    }

    /// <summary>
    /// One device in a signature fleet. Count is how often the signature was seen on it, and
    /// LastSeenUtc is the latest sighting.
    /// </summary>
    public class DiagnosticSignatureFleetDevice
    {
        public int DeviceId { get; set; }
        public Guid DeviceGuid { get; set; }
        public string DeviceName { get; set; }
        public int? OrgItemId { get; set; }
        public int? PackageId { get; set; }
        public string OrganizationName { get; set; }
        public DateTime LastSeenUtc { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// Result of requesting diagnostics from a ticket. Profile is a string here, unlike the enum
    /// used by the bundle types.
    /// </summary>
    public class TicketDeviceDiagnosticsResult
    {
        public TicketDeviceDiagnosticsOutcome Outcome { get; set; }
        public int? DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string Profile { get; set; }
        public string Message { get; set; }
    }
}
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    /// <summary>
    /// Top-level report wrapper. The constructor creates an empty DeviceReportSystemInfo, so
    /// SystemInfo is never null on a new instance.
    /// </summary>
    public class DeviceReportInfo
    {
        public DeviceReportInfo()
        {
            SystemInfo = new DeviceReportSystemInfo();
        }

        /// <summary>
        /// Fixes the JSON name as "SystemInfo", so renaming the C# property does not change the
        /// serialized key.
        /// </summary>
        [JsonProperty("SystemInfo")]
        public DeviceReportSystemInfo SystemInfo { get; set; }
    }
    /// <summary>
    /// Antivirus columns for the report. The DisplayName values are the headers shown for each
    /// property.
    /// </summary>
    public class DeviceReportAntivirus
    {
        [DisplayName("AV status")]
        public string Status { get; set; }
        [DisplayName("AV manufacturer")]
        public string Manufacturer { get; set; }
        [DisplayName("Defender Id")]
        public string MsDefenderId { get; set; }
    }
    /// <summary>
    /// One device row of the report. Nearly every value is a preformatted string, so dates, flags
    /// and statuses arrive as display text rather than typed values.
    /// </summary>
    public class DeviceReportBase
    {
        public int Id { get; set; }

        [DisplayName("Organization")]
        public string OrganizationName { get; set; }
        [DisplayName("Customer name")]
        public string CustomerName { get; set; }
        [DisplayName("Device name")]
        public string DeviceName { get; set; }
        [DisplayName("Friendly Name")]
        public string FriendlyName { get; set; }
        [DisplayName("UpTime")]
        public string UpTime { get; set; }
        [DisplayName("Device Last Contact")]
        public string DeviceLastContact { get; set; }
        [DisplayName("Agent Version")]
        public string AgentVersion { get; set; }
        [DisplayName("Tss Installed")]
        public string TssInstalled { get; set; }
        [DisplayName("Tsp Installed")]
        public string TspInstalled { get; set; }
        [DisplayName("Log Analitics Installed")]
        public string LogAnaliticsInstalled { get; set; }
        [DisplayName("O365 Installed")]
        public string O365Installed { get; set; }
        [DisplayName("OldOffice Installed")]
        public string OldOfficeInstalled { get; set; }
        [DisplayName("Purview Information Protection")]
        public string PurviewInformationProtectionInstalled { get; set; }
        [DisplayName("Adobe Acrobat")]
        public string AdobeAcrobatInstalled { get; set; }
        [DisplayName("Teams Installed")]
        public string TeamsInstalled { get; set; }
        [DisplayName("Chrome Installed")]
        public string ChromeInstalled { get; set; }
        [DisplayName("Setting")]
        public string SettingName { get; set; }
        [DisplayName("Unsigned Drivers")]
        public string UnsignedDrivers { get; set; }
        [DisplayName("Intune Memberships")]
        public string IntuneMembership { get; set; }
        [DisplayName("Intune Complaince Status")]
        public string IntuneComplainceStatus { get; set; }
        [DisplayName("Exclude from Intune Compliance")]
        public string ExcludeFromIntuneCompliance { get; set; }
        [DisplayName("Exclusion Reason")]
        public string ExclusionReason { get; set; }
        [DisplayName("Azure IoT Name")]
        public string IoTName { get; set; }
        [DisplayName("BitLocker Enabled")]
        public string BitLockerEnabled { get; set; }
        [DisplayName("BitLocker Key Saved")]
        public string BitLockerKeySaved { get; set; }
        [DisplayName("Firewall Status")]
        public string FirewallStatus { get; set; }
        [DisplayName("Updates Status")]
        public string UpdatesStatus { get; set; }
        [DisplayName("Last Windows Update Date")]
        public string LastWindowsUpdateDate { get; set; }
        /// <summary>
        /// WindowsUpdateSettings, GeolocationData, Users and DeviceReportInfo carry no DisplayName,
        /// unlike the columns around them, and the first two are nested objects rather than single
        /// values.
        /// </summary>
        public DeviceReportWindowsUpdateSettingsFormatted WindowsUpdateSettings { get; set; }
        [DisplayName("WSUS Server")]
        public string WsusServerInfo { get; set; }
        [DisplayName("Update Management Source")]
        public string CloudUpdateMode { get; set; }
        [DisplayName("Update Ring Assigned")]
        public string UpdateRingAssigned { get; set; }
        [DisplayName("Intune Last Check-In")]
        public string IntuneLastCheckIn { get; set; }
        [DisplayName("Update Management Drift")]
        public string UpdateManagementDrift { get; set; }
        [DisplayName("Location")]
        public string LocationName { get; set; }
        /// <summary>
        /// The two Defender counts are ints, so a device with no data reads 0, the same as a real
        /// zero.
        /// </summary>
        [DisplayName("Defender Recommendations")]
        public int DefenderRecommendationsCount { get; set; }
        [DisplayName("Defender Weaknesses")]
        public int DefenderWeaknessesCount { get; set; }
        [DisplayName("Defender Exposure Level")]
        public string DefenderExposureLevel { get; set; }
        [DisplayName("Defender Criticality Level")]
        public string DefenderCriticalityLevel { get; set; }
        [DisplayName("Migration Status")]
        public string MigrationStatus { get; set; }
        [DisplayName("Migration Status Message")]
        public string MigrationStatusMessage { get; set; }
        public DeviceReportBaseGeolocationData GeolocationData { get; set; }
        public string Users { get; set; }
        public DeviceReportInfo DeviceReportInfo { get; set; }
    }

    /// <summary>
    /// Location details for a device's IP as display strings, latitude and longitude included.
    /// LocationFullText shares the "Location" header with DeviceReportBase.LocationName and also
    /// carries ReportIgnore.
    /// </summary>
    public class DeviceReportBaseGeolocationData
    {
        [DisplayName("Location")]
        [ReportIgnore]
        public string LocationFullText { get; set; }
        [DisplayName("Location - Country")]
        public string LocationCountry { get; set; }
        [DisplayName("Location - Region")]
        public string LocationRegion { get; set; }
        [DisplayName("Location - City")]
        public string LocationCity { get; set; }
        [DisplayName("Location - Latitude")]
        public string LocationLatitude { get; set; }
        [DisplayName("Location - Longitude")]
        public string LocationLongitude { get; set; }
        [DisplayName("Location - Postal Code")]
        public string LocationPostalCode { get; set; }
        [DisplayName("Time Zone Offset by UTC")]
        public string LocationTimezone { get; set; }
        [DisplayName("Domains Associated with the IP")]
        public string Domains { get; set; }
        [DisplayName("Autonomous System - ASN")]
        public string AsAsn { get; set; }
        [DisplayName("Autonomous System - Name")]
        public string AsName { get; set; }
        [DisplayName("Autonomous System - Route")]
        public string AsRoute { get; set; }
        [DisplayName("Autonomous System - Domain")]
        public string AsDomain { get; set; }
        [DisplayName("Autonomous System - Type")]
        public string AsType { get; set; }
        [DisplayName("Internet Service Provider")]
        public string Isp { get; set; }
        [DisplayName("Connection Type")]
        public string ConnectionType { get; set; }
    }
    /// <summary>
    /// BIOS columns for the report, all strings. Name, Caption, Version, BuildNumber and
    /// BiosVersion are kept separate because each holds its own value.
    /// </summary>
    public class DeviceReportBios
    {

        [DisplayName("BIOS name")]
        public string Name { get; set; }
        [DisplayName("BIOS caption")]
        public string Caption { get; set; }
        [DisplayName("BIOS description")]
        public string Description { get; set; }
        [DisplayName("BIOS install date")]
        public string InstallDate { get; set; }
        [DisplayName("BIOS release date")]
        public string ReleaseDate { get; set; }
        [DisplayName("BIOS manufacturer")]
        public string Manufacturer { get; set; }
        /// <summary>
        /// The column type comes from CellValuesConstants.String rather than a literal, so the
        /// "str" code is defined in one place.
        /// </summary>
        [DisplayName("BIOS serial number")]
        [ExcelColumnDataType(CellValuesConstants.String)]
        public string SerialNumber { get; set; }
        [DisplayName("BIOS version")]
        public string Version { get; set; }
        [DisplayName("BIOS build number")]
        public string BuildNumber { get; set; }
        [DisplayName("BIOS BIOS Version")]
        public string BiosVersion { get; set; }
    }
    /// <summary>
    /// Holds the cell type codes used with ExcelColumnDataType. Because String is a const, its
    /// value is copied into every assembly that uses it at compile time.
    /// </summary>
    public class CellValuesConstants
    {
        public const string String = "str";
    }
}
