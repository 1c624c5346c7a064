/*
 * Heartbeat payload from an agent: credentials, device and user names, identifying GUIDs, an API
 * key, agent info and flags; every member except DeviceTypeOrDefault is marked [DataMember].
 */
using System;
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    [AutoDataContract]
    public class HeartbeatCommand
    {
        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string DeviceName { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public Guid Guid { get; set; }

        [DataMember]
        public Guid DeviceGuid { get; set; }

        [DataMember]
        public string ApiKey { get; set; }

        [DataMember]
        public bool IsRemoteAd { get; set; }

        [DataMember]
        public AgentInfo Info { get; set; }

        [DataMember]
        public bool NeedAzureIoT { get; set; }

        /// <summary>
        /// Nullable, so a missing value stays distinct from the enum's zero value.
        /// </summary>
        [DataMember] 
        public DeviceType? DeviceType { get; set; }
        /// <summary>
        /// Reads DeviceType, returning the enum value whose underlying number is 0 when it is null.
        /// </summary>
        public DeviceType DeviceTypeOrDefault => this.DeviceType.GetValueOrDefault();

        [DataMember]
        public bool FirstHeartbeat { get; set; }
    }
}
