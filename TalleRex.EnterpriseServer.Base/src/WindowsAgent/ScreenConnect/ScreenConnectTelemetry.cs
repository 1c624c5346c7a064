using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect
{
    /// <summary>One event of a ScreenConnect session's connections on the time line: who, when and what.</summary>
    [Serializable]
    public class ScreenConnectTelemetry
    {
        /// <summary>The participant's name, or "Guest".</summary>
        public string Name { get; set; }
        public DateTime Time { get; set; }
        public string Type { get; set; }
    }
}
