namespace TalleRex.EnterpriseServer.Base.Reports
{
    /// <summary>
    /// Disk space and bandwidth overusage of a space (IPackageController.GetOverusageSummaryReport and the
    /// details reports); no line of the tree reads a member of it.
    /// </summary>
    public class OverusageReport
    {
    }
}
