using System;

namespace TalleRex.EnterpriseServer.Code.Scheduling
{
    /// <summary>
    /// The names (schedule names, which the scheduler's RUN_SCHEDULE tasks carry as their item name)
    /// of the tasks that upgrade the servers: SystemController's "Update servers" schedule and the
    /// UpgradeServerByScheduledTimeTask schedules.
    /// </summary>
    public static class UpgradeTaskNames
    {
        public const string UpdateServers = "Update servers";

        public const string UpgradeServerByScheduledTime = "UpgradeServerByScheduledTimeTask";

        /// <summary>
        /// The scheduled-time upgrade counts whatever the schedule name adds to its name, as
        /// UpgradeServerByScheduledTimeTask matches its own tasks.
        /// </summary>
        public static bool IsUpgradeTask(string itemName)
        {
            if (string.IsNullOrEmpty(itemName)) return false;
            return itemName == UpdateServers || itemName.Contains(UpgradeServerByScheduledTime, StringComparison.Ordinal);
        }
    }
}
