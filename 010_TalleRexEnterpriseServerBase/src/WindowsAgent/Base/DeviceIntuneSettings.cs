using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// Intune flags plus setting values keyed by setting name, split by value type.
    /// </summary>
    public class DeviceIntuneSettings
    {
        public bool IntuneAssignmentEnabled { get; set; }

        public bool IntuneProfileEnabled { get; set; }

        /// <summary>
        /// Free-text setting values. Any of these dictionaries may be null when nothing is
        /// configured.
        /// </summary>
        public Dictionary<string, string> TextSettings { get; set; }

        public Dictionary<string, bool> ToggleSettings { get; set; }

        public Dictionary<string, int> SelectSettings { get; set; }
    }
}
