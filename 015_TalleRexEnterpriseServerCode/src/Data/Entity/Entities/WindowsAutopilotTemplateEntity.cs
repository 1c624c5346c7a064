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
    }
}
