/*
 * Carries what a device sends with a heartbeat: name, user, GUID, API key, agent info, and flags
 * for remote AD, Azure IoT and first contact.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public class HeartbeatModel
    {
        public string DeviceName { get; set; }

        public string UserName { get; set; }

        public Guid Guid { get; set; }

        public string ApiKey { get; set; }

        public bool IsRemoteAd { get; set; }
        public AgentInfo Info { get; set; }
        public bool NeedAzureIoT { get; set; }

        public bool FirstHeartbeat { get; set; }
    }
}
