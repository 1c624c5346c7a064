using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of WindowsAutopilotTemplate (the columns EsMapper copies to and from WindowsAutopilotTemplate).
    /// </summary>
    public partial class WindowsAutopilotTemplateEntity
    {
        [Key]
        public int Id { get; set; }
        public int? ItemId { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int DeploymentMode { get; set; }
        public int AzureAdJoinType { get; set; }
        public bool HybridAzureADJoinSkipConnectivityCheck { get; set; }
        public bool EulaHidden { get; set; }
        public bool PrivacySettingsHidden { get; set; }
        public bool EscapeLinkHidden { get; set; }
        public int UserAccountType { get; set; }
        public bool PreprovisioningAllowed { get; set; }
        public string Locale { get; set; }
        public string LocaleName { get; set; }
        public bool KeyboardSelectionPageSkipped { get; set; }
        public string DeviceNameTemplate { get; set; }
        public bool ConvertAllTargetedDevicesToAutopilot { get; set; }
        public bool IsDefaultForNewDeviceSettings { get; set; }
        public int ReferencedInSettingsProfilesCount { get; set; }
        // Columns the template's mapping leaves to the sync and export jobs.
        public string AzurePowerShellScript { get; set; }
        public string PowerShellExecutionException { get; set; }
        public DateTime? PsLastScriptExportTime { get; set; }
        public bool EnableWhiteGlove { get; set; }
        public string SyncJobId { get; set; }
        public bool NeedsRebootAfterWindowsAutoPilotConfigApply { get; set; }
        public int? PackageIdForCustomerGroup { get; set; }
        public Guid? PackageGuidForCustomerGroup { get; set; }
        /// <summary>The template's subscriptions and Intune settings profiles; no table of this layer holds them, so they stay unmapped.</summary>
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public ICollection<object> Subscriptions { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public ICollection<object> WindowsAutopilotIntuneSettingsProfiles { get; set; }
    }
}
