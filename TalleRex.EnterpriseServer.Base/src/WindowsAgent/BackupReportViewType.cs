namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportViewType
    {
        /// <summary>
        /// VM = 0 is the default view.
        /// </summary>
        VM = 0,
        Category = 1,
        Job = 2,
        // TalleRex.EnterpriseServer.Code's WindowsAgentController.BackupSync: the Veeam for Microsoft 365 views (by category, or by result of the latest
        // reports); numbered apart from the values added at the end.
        O365 = 4,
        Latest = 5,
        // The name WindowsAgentDataProvider gives the per-VM view.
        Vm = VM,
        // A name that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController.DefenderMachinesAndBackupReports uses: one organization's items.
        Organization = 3,
        // The names TalleRex.Portal.Modules's backup report screens give the views: Overview is the page's default view (VM, "the default
        // view"), Backup the per-VM results, ReplicaJob the per-category view (its filter lists the object categories),
        // BackupJob the job view.
        Overview = VM,
        Backup = VM,
        ReplicaJob = Category,
        BackupJob = Job
    }
}
