// Result of a connector Sync Now.

using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    /// <summary>
    /// The outcome of a manual sync, with the log lines as an empty list when nothing was logged.
    /// </summary>
    public class ConnectorSyncResultInfo
    {
        public bool Success { get; set; }
        public IReadOnlyList<string> Lines { get; set; } = new List<string>();
    }
}
