/*
 * One installed driver: device name, INF name, signature flag and manufacturer.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_DriverInfo
    {
        public string DeviceName { get; set; }
        public string InfName { get; set; }
        public bool IsSigned { get; set; }
        public string Manufacturer { get; set; }
    }
}
