namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// Values 0 to 3 match BackupReportObjectResult, so a cast between the two holds only while
    /// both stay aligned.
    /// </summary>
    public enum BackupReportEventResultType
    {
        Success = 0,
        Warning = 1,
        Error = 2,
        NotSeen = 3,
        // TalleRex.Portal.Modules BackupReport's name for an event whose backup was not seen.
        Missed = NotSeen
    }
}
