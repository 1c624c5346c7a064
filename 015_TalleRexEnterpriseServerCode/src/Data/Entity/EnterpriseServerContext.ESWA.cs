using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // The Windows agent's and device diagnosis' tables.
    public partial class EnterpriseServerContext
    {
        public DbSet<DeviceDiagnosticBundlesEntity> DeviceDiagnosticBundles { get; set; }
        public DbSet<DeviceDiagnosticAnalysesEntity> DeviceDiagnosticAnalyses { get; set; }
        public DbSet<DeviceDiagnosticFindingSignaturesEntity> DeviceDiagnosticFindingSignatures { get; set; }
        public DbSet<DeviceDiagnosticAnalysisFeedbackEntity> DeviceDiagnosticAnalysisFeedback { get; set; }
        public DbSet<DeviceAutoDeepDiveStateEntity> DeviceAutoDeepDiveState { get; set; }
        public DbSet<DeviceLocalUserMemberOfEntity> DeviceLocalUserMemberOf { get; set; }
        public DbSet<AgentModelsEntity> AgentModels { get; set; }
        public DbSet<IntuneDeviceTemplateEntity> IntuneDeviceTemplate { get; set; }
        public DbSet<IntuneDeviceTemplateSettingEntity> IntuneDeviceTemplateSetting { get; set; }
        public DbSet<IntuneSettingsCatalogEntity> IntuneSettingsCatalog { get; set; }
    }
}
