using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class DeviceEntity
    {
        // The applications found on the device (018's ApplicationsDevices join table; WindowsAgentController .3/.4/.21).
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
        // When the template was created and last changed (WindowsAgentController .4/.5 set them; no 018 migration names the table).
        public global::System.DateTime CreatedDate { get; set; }
        public global::System.DateTime? UpdatedDate { get; set; }
    }
}
