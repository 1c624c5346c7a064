namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers
{
    /// <summary>
    /// Describes the action that was taken (or would be taken) for one organization's auto-managed compliance report schedule.
    /// </summary>
    public enum ActiveUserRolesComplianceScheduleAction
    {
        /// <summary>No action required.</summary>
        None = 0,

        /// <summary>A new managed schedule was created.</summary>
        Create,

        /// <summary>The managed schedule was removed.</summary>
        Delete,

        /// <summary>A managed schedule that was manually edited was kept.</summary>
        KeepEdited,

        /// <summary>The organization is already covered and no new schedule is needed.</summary>
        SkipCovered
    }
}
