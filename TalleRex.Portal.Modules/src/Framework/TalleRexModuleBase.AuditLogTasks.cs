namespace TalleRex.Portal
{
    public partial class TalleRexModuleBase
    {
        /// <summary>
        /// The shared "AuditLogTask.&lt;source&gt;_&lt;task&gt;" text of a task (as the tasks grid shows it); the raw task
        /// name when there is none.
        /// </summary>
        protected string GetAuditLogTaskName(string sourceName, string taskName)
        {
            return PortalUtils.GetSharedLocalizedString("TalleRex", "AuditLogTask." + sourceName + "_" + taskName) ?? taskName;
        }
    }
}
