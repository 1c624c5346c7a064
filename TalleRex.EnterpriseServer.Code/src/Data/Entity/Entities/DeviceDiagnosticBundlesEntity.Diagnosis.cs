namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // Columns of DeviceDiagnosticBundles that Migrations 4914 and 4985 add.
    public partial class DeviceDiagnosticBundlesEntity
    {
        public bool GenerateDiagnosis { get; set; }
        public int DispatchCount { get; set; }
    }

    // Migration 4975's column: the band a held (hysteresis) episode started from.
    public partial class DeviceAutoDeepDiveStateEntity
    {
        public byte? PendingFromBand { get; set; }
    }
}
