/*
 * Carries a device's periodic report as a data contract: credentials, device and user names, two
 * GUIDs, an API key, agent info and several flags, with a nullable device type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Commands
{
    [DataContract]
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
        /// Nullable, so a message may leave the device type out.
        /// </summary>
        [DataMember]
        public DeviceType? DeviceType { get; set; }

        /// <summary>
        /// Computed on each read and not a DataMember, so the data contract serializer skips it; a
        /// null DeviceType yields default(DeviceType).
        /// </summary>
        public DeviceType DeviceTypeOrDefault => DeviceType.GetValueOrDefault();

        [DataMember]
        public bool FirstHeartbeat { get; set; }
    }
}
