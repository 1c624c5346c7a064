/*
 * A data contract with a flag for whether a WSUS server is used and its URL as a string.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Providers.WinAgent.Infos
{
    [AutoDataContract]
    [DataContract]
    public class DeviceInfo_WsusServer : DeviceInfo_Data
    {
        [DataMember]
        public bool IsWsusServerUsed { get; set; }

        [DataMember]
        public string WsusServerUrl { get; set; }
    }
}
