using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class DeviceEntity
    {
        // The applications found on the device (TalleRex.EnterpriseServer.DataBase's ApplicationsDevices join table; WindowsAgentController.ComplianceSettingEditsAndApplications/.ApplicationBlockListAndAutopilotTemplates/.SoftwareReportsAndWinAgentSettings).
        public ICollection<ApplicationsEntity> Application { get; set; } = new List<ApplicationsEntity>();
    }

    public partial class ApplicationsEntity
    {
        // The devices the application is found on (ApplicationsDevices).
        public ICollection<DeviceEntity> Device { get; set; } = new List<DeviceEntity>();
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class WindowsAutopilotTemplateEntity
    {
        // When the template was created and last changed (WindowsAgentController.ApplicationBlockListAndAutopilotTemplates/.AutopilotTemplateEditsAndConnectionAlerts set them; no TalleRex.EnterpriseServer.DataBase migration names the table).
        public global::System.DateTime CreatedDate { get; set; }
        public global::System.DateTime? UpdatedDate { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class DeviceEntity
    {
        // Device.ApiKey (encrypted with dbo.NewFieldEncrypt; WindowsAgentController.DeviceLite reads it through NewFieldDecrypt).
        public string ApiKey { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ServiceItemTypesEntity
    {
        // ServiceItemTypes.TypeName (the provider type; WindowsAgentController.DeviceLite names an item's type with it).
        public string TypeName { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class VeeamO365JobsEntity
    {
        // The job's device (VeeamO365Jobs.DeviceId; WindowsAgentController.BackupSync reaches the device's owner through it).
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(DeviceId))] public DeviceEntity Device { get; set; }
    }

    public partial class WinAgentSettingsEntity
    {
        // WinAgentSettings.ParentId (the profile this one inherits from; TalleRex.EnterpriseServer.DataBase Migration0006 fills it).
        public int? ParentId { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class VeeamO365ReportsEntity
    {
        // What WindowsAgentController.BackupReportObjects shows of a report row beside the TalleRex.EnterpriseServer.DataBase columns: no VeeamO365Reports column holds
        // them (TalleRex.EnterpriseServer.DataBase Migrations 3361/4742), so they are not mapped and stay empty.
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public string JobName { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public string Message { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public string Versions { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public string Repository { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class DeviceEntity
    {
        // The device's local users (DeviceLocalUser.DeviceId; WindowsAgentController.DevicesAndHeartbeat loads them with the device).
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(DeviceLocalUserEntity.DeviceId))]
        public global::System.Collections.Generic.ICollection<DeviceLocalUserEntity> DeviceLocalUser { get; set; } = new global::System.Collections.Generic.List<DeviceLocalUserEntity>();
    }
}
