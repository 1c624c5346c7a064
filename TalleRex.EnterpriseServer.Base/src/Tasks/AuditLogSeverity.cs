namespace TalleRex.EnterpriseServer.Base.Tasks
{
    /// <summary>
    /// A higher number means more severe, from Info = 0 to Error = 2.
    /// </summary>
    public enum AuditLogSeverity
    {
        Info = 0,
        Warning = 1,
        Error = 2,
        /// <summary>The name the audit-log screens and reports give Info.</summary>
        Information = Info
    }
}
