// The enterprise server's copy of the agent inventory class of the same name in TalleRex.Providers.Base
// (TalleRex.Providers.WinAgent.Infos), as the other DeviceInfo_* classes of this folder are.
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    [AutoDataContract]
    [DataContract]
    public class DeviceInfo_Monitor : DeviceInfo_Data
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string DeviceID { get; set; }

        [DataMember]
        public string MonitorManufacturer { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int ScreenHeight { get; set; }

        [DataMember]
        public int ScreenWidth { get; set; }

        [DataMember]
        public string VideoAdapterName { get; set; }
    }
}
