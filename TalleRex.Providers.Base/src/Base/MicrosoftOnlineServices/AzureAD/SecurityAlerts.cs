namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// An alert is an event that may require further investigation or may indicate potential security threats.
    /// </summary>
    public class SecurityAlert : GeneralApiErrorModel
    {
        /// <summary>
        /// The array properties start empty, so enumeration is safe until a caller assigns null.
        /// </summary>
        public SecurityAlert()
        {
            this.Tags = Array.Empty<string>();
            this.Comments = Array.Empty<string>();
            this.SourceMaterials = Array.Empty<string>();
            this.UserStates = Array.Empty<SecurityAlertUserState>();
        }

        /// <summary>
        /// Alert ID.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Azure tenant ID.
        /// </summary>
        public string AzureTenantId { get; set; }
        /// <summary>
        /// Azure subscription ID.
        /// </summary>
        public string AzureSubscriptionId { get; set; }
        /// <summary>
        /// Tags are labels attached to evidence to categorize evidence using a system that's relevant to your organization.
        /// </summary>
        public string[] Tags { get; set; }
        /// <summary>
        /// Activity group (attacker) name.
        /// </summary>
        public string ActivityGroupName { get; set; }
        /// <summary>
        /// Person the alert is assigned to.
        /// </summary>
        public string AssignedTo { get; set; }
        /// <summary>
        /// Alert category.
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// Customer provided comments on alert.
        /// </summary>
        public string[] Comments { get; set; }
        /// <summary>
        /// Creation time of the alert.
        /// </summary>
        public DateTime CreatedDateTime { get; set; }
        /// <summary>
        /// Alert description.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Time when the alert was last updated at the vendor for Microsoft Security APIs.
        /// </summary>
        public DateTime? LastModifiedDateTime { get; set; }
        /// <summary>
        /// The sensitivity of the resource or content that triggered the alert. Possible values are: hidden, unknown, informational, low, medium, high, unknownFutureValue.
        /// </summary>
        public EnumParsedValueModel<SecurityAlertSeverity> Severity { get; set; }
        /// <summary>
        /// Vendor provided reference links.
        /// </summary>
        public string[] SourceMaterials { get; set; }
        /// <summary>
        /// The status of the alert. Possible values are: unknown, newAlert, inProgress, resolved, dismissed, unknownFutureValue.
        /// </summary>
        public EnumParsedValueModel<SecurityAlertStatus> Status { get; set; }
        /// <summary>
        /// Alert title.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Additional information about the vendor/provider.
        /// </summary>
        public SecurityAlertVendorInformation VendorInformation { get; set; }
        /// <summary>
        /// List of user states related to alert.
        /// </summary>
        public SecurityAlertUserState[] UserStates { get; set; }

        /// <summary>
        /// These fields carry no documentation and are strings with no default, so they stay null
        /// unless set.
        /// </summary>
        public string IncidentId { get; set; }
        public string AlertWebUrl { get; set; }
        public string IncidentWebUrl { get; set; }
        public string ServiceSource { get; set; }
        public string Classification { get; set; }
        public string Determination { get; set; }
    }

    public class SecurityAlertUserState
    {
        public string AadUserId { get; set; }
        public string AccountName { get; set; }
        public string DomainName { get; set; }
        /// <summary>
        /// LogonDateTime and RiskScore stay as strings, so no parsing happens here.
        /// </summary>
        public string LogonDateTime { get; set; }
        public string LogonId { get; set; }
        public string LogonIp { get; set; }
        public string LogonLocation { get; set; }
        public string LogonType { get; set; }
        public string OnPremisesSecurityIdentifier { get; set; }
        public string RiskScore { get; set; }
        public string UserAccountType { get; set; }
        public string UserPrincipalName { get; set; }
    }

    /// <summary>
    /// Status here is the plain enum rather than EnumParsedValueModel, which is the shape used when
    /// sending a status change.
    /// </summary>
    public class SecurityAlertUpdateStatusModel
    {
        public string Id { get; set; }
        public SecurityAlertStatus Status { get; set; }
        public string[] Comments { get; set; }
        public SecurityAlertVendorInformation VendorInformation { get; set; }
    }
}
