/*
 * Wraps one OrganizationDeviceSettings object and adds no data of its own.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class OrganizationDeviceSettingsChangedCommand
    {
        public OrganizationDeviceSettings Settings { get; set; }
    }
}
