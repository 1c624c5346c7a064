using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // Tables WindowsAgentController's parts read and write (columns from TalleRex.EnterpriseServer.DataBase's migrations).
    public partial class EnterpriseServerContext
    {
        public DbSet<ApplicationsWithBlockedUpdatesEntity> ApplicationsWithBlockedUpdates { get; set; }
        public DbSet<ConnectWiseIntuneSettingEntity> ConnectWiseIntuneSetting { get; set; }
        public DbSet<DeviceFullEntity> DeviceFull { get; set; }
        public DbSet<WinAgentSettingsValuesExpandedDecryptedEntity> WinAgentSettingsValuesExpandedDecrypted { get; set; }
        public DbSet<DeviceSettingsMappingEntity> DeviceSettingsMapping { get; set; }
        public DbSet<WindowsAutopilotTemplateEntity> WindowsAutopilotTemplate { get; set; }
        public DbSet<WindowsAutopilotTemplateLocaleListEntity> WindowsAutopilotTemplateLocaleList { get; set; }
        public DbSet<AzureDefenderMachineDeviceLastSeenEntity> AzureDefenderMachineDeviceLastSeen { get; set; }
        public DbSet<NotificationGroupsEntity> NotificationGroups { get; set; }
        public DbSet<DeviceActiveUsersHistoryEntity> DeviceActiveUsersHistory { get; set; }
        public DbSet<DeviceAppGroupEntity> DeviceAppGroups { get; set; }
        public DbSet<DeviceAppGroupMemberEntity> DeviceAppGroupMembers { get; set; }
        public DbSet<DeviceAzureAdMigrationLogEntity> DeviceAzureAdMigrationLog { get; set; }
        public DbSet<DeviceConnectionAlertStateEntity> DeviceConnectionAlertState { get; set; }
        public DbSet<DeviceRemoteAccessUsersEntity> DeviceRemoteAccessUsers { get; set; }
        public DbSet<IntuneAgentlessDeviceProfileEntity> IntuneAgentlessDeviceProfile { get; set; }
        public DbSet<IntuneAgentlessDeviceProfileSettingEntity> IntuneAgentlessDeviceProfileSetting { get; set; }
        public DbSet<IntuneComplianceAgentlessProfileEntity> IntuneComplianceAgentlessProfile { get; set; }
        public DbSet<IntuneComplianceAgentlessProfileSettingsEntity> IntuneComplianceAgentlessProfileSettings { get; set; }
        public DbSet<IntuneComplianceProfileEntity> IntuneComplianceProfile { get; set; }
        public DbSet<IntuneComplianceProfileSettingsEntity> IntuneComplianceProfileSettings { get; set; }
        public DbSet<IntuneComplianceSettingEntity> IntuneComplianceSetting { get; set; }
        public DbSet<IntuneSettingsCatalogDependencyEntity> IntuneSettingsCatalogDependency { get; set; }
        public DbSet<OperationSystemFamiliesEntity> OperationSystemFamilies { get; set; }
        public DbSet<OperationSystemsEntity> OperationSystems { get; set; }
        public DbSet<VeeamO365ObjectsEntity> VeeamO365Objects { get; set; }
        public DbSet<VeeamO365ReportsEntity> VeeamO365Reports { get; set; }
        public DbSet<ApplicationsEntity> Applications { get; set; }
        public DbSet<AzureDefenderMachineRecommendationEntity> AzureDefenderMachineRecommendation { get; set; }
        public DbSet<AzureDefenderMachineVulnerabilityEntity> AzureDefenderMachineVulnerability { get; set; }
        public DbSet<AzureLogAnalyticsWorkspacesEntity> AzureLogAnalyticsWorkspaces { get; set; }
        public DbSet<ManagedDeviceEntity> ManagedDevice { get; set; }
        public DbSet<VeeamO365JobsEntity> VeeamO365Jobs { get; set; }
        public DbSet<VeeamO365JobSessionsEntity> VeeamO365JobSessions { get; set; }
        public DbSet<VeeamO365JobSessionLogsEntity> VeeamO365JobSessionLogs { get; set; }
        public DbSet<VeeamO365JobSessionObjectsEntity> VeeamO365JobSessionObjects { get; set; }
    }
}
