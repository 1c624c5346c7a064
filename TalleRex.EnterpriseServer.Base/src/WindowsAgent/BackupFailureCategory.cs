namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum BackupFailureCategory
    {
        /// <summary>
        /// AzureBackup is 0 implicitly, and Veeam is 1.
        /// </summary>
        AzureBackup,
        Veeam,
        // The name BackupReportAiSummaryService gives Azure Backup.
        Azure = AzureBackup
    }
}
