/*
 * Operating system details, each held as a string, install date and build number included, so no
 * parsing or validation happens here; ToString falls back to the base JSON of the whole object.
 */
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Helpers;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_OS : DeviceInfo_Data
    {
        public string Caption { get; set; }

        public string MachineName { get; set; }

        public string BuildNumber { get; set; }

        public string Architecture { get; set; }

        public string WindowsDirectory { get; set; }

        public string Version { get; set; }

        public string ServicePack { get; set; }

        public string SerialNumber { get; set; }

        public string InstallDate { get; set; }

        public string WindowsActivationStatus { get; set; }
    }
}
