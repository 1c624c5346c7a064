/*
 * Device kind: Workstation 0 (the default), Server 1.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public enum DeviceType
    {
        Workstation,
        Server
    }
}
