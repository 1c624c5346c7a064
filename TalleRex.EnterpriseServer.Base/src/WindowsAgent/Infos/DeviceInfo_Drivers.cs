/*
 * Driver array, null until assigned, serialized whole by the inherited ToString.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_Drivers : DeviceInfo_Data
    {
        public DeviceInfo_DriverInfo[] Drivers { get; set; }
    }
}
