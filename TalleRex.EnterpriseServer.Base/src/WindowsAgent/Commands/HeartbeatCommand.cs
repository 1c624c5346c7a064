/*
 * Heartbeat payload made of login credentials, device and user names, two guids, an API key, agent
 * info, two flags and an optional device type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class HeartbeatCommand
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string DeviceName { get; set; }
        public string UserName { get; set; }
        public Guid Guid { get; set; }
        public Guid DeviceGuid { get; set; }
        public string ApiKey { get; set; }
        public bool IsRemoteAd { get; set; }
        public AgentInfo Info { get; set; }
        public bool NeedAzureIoT { get; set; }
        /// <summary>
        /// Nullable so payloads without this field still bind; DeviceTypeOrDefault then yields
        /// default(DeviceType), the enum's zero value.
        /// </summary>
        public DeviceType? DeviceType { get; set; }

        /// <summary>
        /// Use this getter to fill legacy agents's heartbeats calls which do not contain the new DeviceType field.
        /// </summary>
        public DeviceType DeviceTypeOrDefault { get { return this.DeviceType.GetValueOrDefault(); } }

        public bool FirstHeartbeat { get; set; }
    }
}
