using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneEspProfile (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class IntuneEspProfileEntity
    {
        [Key]
        public int Id { get; set; }
        public int? OrgItemId { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool ShowInstallationProgress { get; set; }
        public bool BlockDeviceSetupRetryByUser { get; set; }
        public bool AllowDeviceResetOnInstallFailure { get; set; }
        public bool AllowLogCollectionOnInstallFailure { get; set; }
        public string CustomErrorMessage { get; set; }
        public int InstallProgressTimeoutInMinutes { get; set; }
        public bool AllowDeviceUseOnInstallFailure { get; set; }
        public string SelectedMobileAppIds { get; set; }
        public bool AllowNonBlockingAppInstallation { get; set; }
        public bool InstallQualityUpdates { get; set; }
        public bool TrackInstallProgressForAutopilotOnly { get; set; }
        public bool DisableUserStatusTrackingAfterFirstUser { get; set; }
        public bool IsDefault { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(IntuneEspOrganizationProfileEntity.EspProfileId))] public List<IntuneEspOrganizationProfileEntity> IntuneEspOrganizationProfile { get; set; }
    }
}
