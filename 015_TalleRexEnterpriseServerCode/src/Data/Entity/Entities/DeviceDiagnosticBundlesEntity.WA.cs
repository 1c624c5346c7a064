namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // Columns of DeviceDiagnosticBundles that Migrations 4914 and 4985 add.
    public partial class DeviceDiagnosticBundlesEntity
    {
        public bool GenerateDiagnosis { get; set; }
        public int DispatchCount { get; set; }
    }
}
