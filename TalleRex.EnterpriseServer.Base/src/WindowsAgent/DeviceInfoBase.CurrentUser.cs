namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public partial class DeviceInfoBase
    {
        // DeviceFull's current-user account (WindowsAgentController.DeviceSettings/.DeviceFacetsAndMaintenanceCommands look the organization account up by it).
        public int CurrentUserId { get; set; }
    }
}
