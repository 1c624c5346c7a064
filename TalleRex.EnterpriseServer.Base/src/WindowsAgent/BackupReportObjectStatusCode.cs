namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportObjectStatusCode
    {
        /// <summary>
        /// Optimal = 0, and Failed is 1.
        /// </summary>
        Optimal = 0,
        Failed,
        // The name WindowsAgentDataProvider gives the optimal status.
        Success = Optimal
    }
}
