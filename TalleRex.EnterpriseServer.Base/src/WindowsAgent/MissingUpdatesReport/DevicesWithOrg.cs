/*
 * Pairs an array of devices with an array of organizations; both start null.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport
{
    public class DevicesWithOrg
    {
        public DeviceInfo[] Devices { get; set; }
        public TalleRex.Providers.Base.HostedSolution.Organization[] Organizations { get; set; }
    }
}
