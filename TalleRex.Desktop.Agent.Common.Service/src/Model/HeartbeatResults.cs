using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.Desktop.Agent.Common.Service.Model
{
    /// <summary>
    /// A heartbeat's outcome together with the server's answer (its commands), when there is one.
    /// </summary>
    public class HeartbeatPayloadResult
    {
        public HeartbeatResult Result { get; set; }
        public AgentResult Payload { get; set; }
    }

    /// <summary>
    /// The server's answer to a light heartbeat: whether commands wait for this device.
    /// </summary>
    public class LightHeartbeatResult
    {
        public bool HasCommands { get; set; }
    }
}
