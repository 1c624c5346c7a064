/*
 * Device property filters, with All at 0 and the rest numbered implicitly.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum DevicePropertyFilter
    {
        All = 0,
        ExternalIPv4,
        AgentVersion,
        OperatingSystem,
        ExternalIPv6
    }
}
