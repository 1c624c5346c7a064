/*
 * Operating system facts, each stored as a string, including the install date and activation
 * status, so no parsing or date handling happens here. Log, timing and JSON output come from
 * DeviceInfo_Data.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_OS : DeviceInfo_Data
    {
        public string Caption { get; set; }

        public string MachineName { get; set; }

        public string BuildNumber { get; set; }

        public string Architecture { get; set; }

        public string WindowsDirectory { get; set; }

        public string Version { get; set; }

        public string DisplayVersion { get; set; }

        public string ServicePack { get; set; }

        public string SerialNumber { get; set; }

        public string InstallDate { get; set; }

        public string WindowsActivationStatus { get; set; }

    }
}
