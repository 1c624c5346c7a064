/*
 * Describes one network adapter as a data contract of three strings and a Virtual flag; it does
 * not derive from DeviceInfo_Data, so it carries no TimeTaken_Seconds.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
    [DataContract]
    [AutoDataContract]
    public class DeviceInfo_NetworkAdapter
    {
        [DataMember]
        public string InterfaceDescription { get; set; }

        [DataMember]
        public string MediaConnectState { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool Virtual { get; set; }
    }
}
