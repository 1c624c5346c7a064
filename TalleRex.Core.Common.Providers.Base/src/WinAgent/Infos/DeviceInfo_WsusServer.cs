/*
 * A flag for WSUS server use, defaulting to false, and that server's URL string.
 */
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_WsusServer : DeviceInfo_Data
    {
        [DataMember]
        public bool IsWsusServerUsed { get; set; }

        [DataMember]
        public string WsusServerUrl { get; set; }
    }
}
