/*
 * Backup report views, numbered VM 0, Category 1 and Job 2.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportViewType
    {
        VM,
        Category,
        Job
    }
}
