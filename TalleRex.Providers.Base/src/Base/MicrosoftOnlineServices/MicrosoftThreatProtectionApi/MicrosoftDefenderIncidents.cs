/*
 * Holds Defender incidents as a tree: a list wrapper, incidents, their alerts, and each alert's
 * devices and evidence entities. The list wrapper, each incident and the count-only model derive
 * from GeneralApiErrorModel, while alerts, devices and entities do not, so error flags exist only
 * on the outer levels. Constructors fill each List-typed collection with an empty list, so a new
 * object can be walked without null checks until a setter replaces a list. Array fields such as
 * Tags have no default and stay null until set.
 */
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi
{
    public class MicrosoftDefenderIncidents : GeneralApiErrorModel
    {
        /// <summary>
        /// HasErrors is set to false explicitly, so a fresh result reads as success until the
        /// caller marks an error. Count starts at 0 and Incidents starts empty.
        /// </summary>
        public MicrosoftDefenderIncidents()
        {
            HasErrors = false;
            Count = 0;
            Incidents = new List<MicrosoftDefenderIncident>();
        }

        /// <summary>
        /// Count is kept separately from Incidents.Count and nothing here synchronizes them, so a
        /// total of 120 can sit beside a list that holds only 50 incidents.
        /// </summary>
        public long Count { get; set; }

        public List<MicrosoftDefenderIncident> Incidents { get; set; }
    }

    public class MicrosoftDefenderIncident : GeneralApiErrorModel
    {
        /// <summary>
        /// Unlike the list wrapper, this constructor sets only Alerts and does not touch HasErrors.
        /// </summary>
        public MicrosoftDefenderIncident()
        {
            Alerts = new List<MicrosoftDefenderIncidentAlert>();
        }

        public string IncidentName { get; set; }

        public string IncidentUri { get; set; }

        public long IncidentId { get; set; }

        /// <summary>
        /// An array with no default, so it is null until set, unlike the Alerts list.
        /// </summary>
        public string[] Tags { get; set; }

        public EnumParsedValueModel<MicrosoftDefenderIncidentSeverityEnum> Severity { get; set; }

        public EnumParsedValueModel<MicrosoftDefenderIncidentStatusEnum> Status { get; set; }

        public string AssignedTo { get; set; }

        public string Classification { get; set; }

        public string Determination { get; set; }

        public DateTime? CreatedTime { get; set; }

        public List<MicrosoftDefenderIncidentAlert> Alerts { get; set; }

        /// <summary>
        /// Stored as text beside the parsed fields. Setting one does not update the other, so the
        /// two can diverge if only one is changed.
        /// </summary>
        public string FullJson { get; set; }
    }

    public class MicrosoftDefenderIncidentAlert
    {
        public MicrosoftDefenderIncidentAlert()
        {
            Devices = new List<MicrosoftDefenderIncidentAlertDevice>();
            Entities = new List<MicrosoftDefenderIncidentAlertEntity>();
        }

        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Nullable so an alert without an investigation id stays null. InvestigationState is a
        /// separate property and is not derived from this id.
        /// </summary>
        public long? InvestigationId { get; set; }

        public EnumParsedValueModel<MicrosoftDefenderIncidentAlertInvestigationStateEnum> InvestigationState { get; set; }

        public string Category { get; set; }

        public EnumParsedValueModel<MicrosoftDefenderIncidentAlertStatusEnum> Status { get; set; }

        public string ServiceSource { get; set; }

        public string DetectionSource { get; set; }

        public DateTime? FirstActivity { get; set; }

        public DateTime? LastActivity { get; set; }

        public List<MicrosoftDefenderIncidentAlertDevice> Devices { get; set; }

        public List<MicrosoftDefenderIncidentAlertEntity> Entities { get; set; }
    }

    public class MicrosoftDefenderIncidentAlertDevice
    {
        public string MdatpDeviceId { get; set; }

        public string AadDeviceId { get; set; }

        public string DeviceDnsName { get; set; }

        public string OsPlatform { get; set; }

        public string Version { get; set; }

        public string OsProcessor { get; set; }

        public string OsBuild { get; set; }

        public string HealthStatus { get; set; }

        public string RiskScore { get; set; }

        public string RbacGroupName { get; set; }

        /// <summary>
        /// Device first-seen time and risk score stay strings here, unlike the DateTime? fields on
        /// alerts and entities, so no parsing happens on read.
        /// </summary>
        public string FirstSeen { get; set; }

        public string[] Tags { get; set; }

        public string DefenderAvStatus { get; set; }

        public string OnboardingStatus { get; set; }

        /// <summary>
        /// An array with no default, so it is null until set.
        /// </summary>
        public MicrosoftDefenderIncidentAlertDeviceUser[] LoggedOnUsers { get; set; }
    }

    public class MicrosoftDefenderIncidentAlertDeviceUser
    {
        public string AccountName { get; set; }

        public string DomainName { get; set; }
    }

    /// <summary>
    /// One flat shape for every kind of evidence, so which fields carry data depends on the entity.
    /// The value-typed fields are nullable, so absent ids, counts and times stay null rather than 0
    /// or DateTime.MinValue.
    /// </summary>
    public class MicrosoftDefenderIncidentAlertEntity
    {
        public string EntityType { get; set; }

        public DateTime? EvidenceCreationTime { get; set; }

        public string Verdict { get; set; }

        public string RemediationStatus { get; set; }

        public string RemediationStatusDetails { get; set; }

        public string Sha1 { get; set; }

        public string Sha256 { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public long? ProcessId { get; set; }

        public string ProcessCommandLine { get; set; }

        public DateTime? ProcessCreationTime { get; set; }

        public long? ParentProcessId { get; set; }

        public DateTime? ParentProcessCreationTime { get; set; }

        public string ParentProcessFileName { get; set; }

        public string ParentProcessFilePath { get; set; }

        public string IpAddress { get; set; }

        public string Url { get; set; }

        public string AccountName { get; set; }

        public string DomainName { get; set; }

        public string UserSid { get; set; }

        public string AadUserId { get; set; }

        public string UserPrincipalName { get; set; }

        public string MailboxDisplayName { get; set; }

        public string MailboxAddress { get; set; }

        public string ClusterBy { get; set; }

        public string ClusterByValue { get; set; }

        public long? EmailCount { get; set; }

        public string Sender { get; set; }

        public string Recipient { get; set; }

        public string Subject { get; set; }

        public string InternetMessageId { get; set; }

        public string DeliveryAction { get; set; }

        public string SecurityGroupId { get; set; }

        public string SecurityGroupName { get; set; }

        public string RegistryHive { get; set; }

        public string RegistryKey { get; set; }

        public string RegistryValueType { get; set; }

        public string RegistryValue { get; set; }

        public string DetectionStatus { get; set; }

        public string DeviceId { get; set; }

        public string ApplicationId { get; set; }

        public string ApplicationObjectId { get; set; }

        public string ApplicationName { get; set; }

        public string Risk { get; set; }

        public string Publisher { get; set; }
    }

    /// <summary>
    /// Count-only variant of the list wrapper, with the same starting state (HasErrors false, Count
    /// 0) and no incident list.
    /// </summary>
    public class MicrosoftDefenderIncidentsCountModel : GeneralApiErrorModel
    {
        public MicrosoftDefenderIncidentsCountModel()
        {
            HasErrors = false;
            Count = 0;
        }

        public long Count { get; set; }
    }
}
