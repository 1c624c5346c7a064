using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // The Azure / Microsoft 365 backup items and their per-item settings (MicrosoftOnlineServicesController.Backups).
        public DbSet<AzureBackupsProtectedItemsEntity> AzureBackupsProtectedItems { get; set; }
        public DbSet<AzureBackupsProtectedItemsSettingsEntity> AzureBackupsProtectedItemsSettings { get; set; }
        // The ESP profiles deployed to organizations (MicrosoftOnlineServicesController.Intune, .55).
        public DbSet<IntuneEspOrganizationProfileEntity> IntuneEspOrganizationProfile { get; set; }
        // The Defender for Endpoint machines of the organizations (MicrosoftOnlineServicesController.DefenderMachinesAndBackupReports).
        public DbSet<AzureDefenderMachineEntity> AzureDefenderMachine { get; set; }
        // The data collection rule stored per organization workspace (MicrosoftOnlineServicesController.DataCollectionRules).
        public DbSet<DataCollectionRulesEntity> DataCollectionRules { get; set; }
        // The settings-catalog templates (MicrosoftOnlineServicesController.IntuneDevicesProfiles).
        public DbSet<IntuneSettingsCatalogTemplatesEntity> IntuneSettingsCatalogTemplates { get; set; }
    }
}
