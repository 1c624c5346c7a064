/*
 * Carries one target device guid, held as a string rather than a Guid.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class DeleteDeviceCommand
    {
        public string TargetDeviceGuid { get; set; }
    }
}
