namespace TalleRex.EnterpriseServer.Base.Reports
{
    /// <summary>
    /// Disk space and bandwidth overusage of a space (IPackageController.GetOverusageSummaryReport and the
    /// details reports); esPackagesController hands it on as the DataSet its report actions return.
    /// </summary>
    public class OverusageReport : global::System.Data.DataSet
    {
    }
}
