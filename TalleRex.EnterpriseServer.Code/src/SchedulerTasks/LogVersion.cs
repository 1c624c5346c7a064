using System;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Version of log file format to use for tracking task execution history.
    /// </summary>
    public enum LogVersion
    {
        /// <summary>
        /// PowerShell log format.
        /// </summary>
        PowerShell = 1,

        /// <summary>
        /// MS Graph API log format.
        /// </summary>
        GraphApi = 2
    }
}
