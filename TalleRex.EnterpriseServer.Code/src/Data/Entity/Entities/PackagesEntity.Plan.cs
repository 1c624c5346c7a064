namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The plan a space was created from and its name (dbo.Packages columns; PackageController.GetPlanQuotaUsage).
    public partial class PackagesEntity
    {
        public int? PlanID { get; set; }
        public string PackageName { get; set; }
    }
}
