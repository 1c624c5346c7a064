/*
 * Wraps an OrganizationDeviceSettings, the same payload shape the settings-changed command uses.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class RepairSettingsCommand
    {
        public OrganizationDeviceSettings Settings { get; set; }
    }
}
