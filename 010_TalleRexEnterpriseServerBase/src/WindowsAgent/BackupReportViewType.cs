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
        // The name WindowsAgentDataProvider gives the per-VM view.
        Vm = VM,
        // Name of another generation that 015's MicrosoftOnlineServicesController .14 uses (s16mosa): one organization's items (next free number).
        Organization = 3
    }
}
