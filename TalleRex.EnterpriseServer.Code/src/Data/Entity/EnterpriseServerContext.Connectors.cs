using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        public DbSet<ConnectWiseOversizedMailboxEntity> ConnectWiseOversizedMailbox { get; set; }
        public DbSet<SharePointOnlineStorageTicketEntity> SharePointOnlineStorageTickets { get; set; }
        public DbSet<SharePointOnlineStorageOpportunityEntity> SharePointOnlineStorageOpportunities { get; set; }
        public DbSet<ConnectorConnectionEntity> ConnectorConnections { get; set; }
        public DbSet<ConnectorLicenseEntity> ConnectorLicenses { get; set; }
        public DbSet<ConnectorUserLicenseEntity> ConnectorUserLicenses { get; set; }
        public DbSet<ConnectorSyncStateEntity> ConnectorSyncState { get; set; }
        public DbSet<ConnectorUserStorageEntity> ConnectorUserStorage { get; set; }
        public DbSet<ConnectorSharedStorageEntity> ConnectorSharedStorage { get; set; }
        public DbSet<ConnectorStoragePositionEntity> ConnectorStoragePosition { get; set; }
        public DbSet<ConnectorSsoStateEntity> ConnectorSsoState { get; set; }
        public DbSet<ConnectorAccessGroupMemberEntity> ConnectorAccessGroupMembers { get; set; }
        public DbSet<ConnectorAccessGroupStateEntity> ConnectorAccessGroupState { get; set; }
        public DbSet<ConnectorSuspendedAccessGroupEntity> ConnectorSuspendedAccessGroups { get; set; }
        public DbSet<ConnectorSuspendedLicenseEntity> ConnectorSuspendedLicenses { get; set; }
        public DbSet<ExchangeAccountConnectorSettingsEntity> ExchangeAccountConnectorSettings { get; set; }
        public DbSet<AutomationConnectorsEntity> AutomationConnectors { get; set; }
        public DbSet<AutomationConnectorRedirectUrisEntity> AutomationConnectorRedirectUris { get; set; }
        public DbSet<TicketBoardRoutingEntity> TicketBoardRouting { get; set; }
        public DbSet<SmileBackDataHistoryEntity> SmileBackDataHistory { get; set; }
        public DbSet<DeviceDiagnosisTicketsEntity> DeviceDiagnosisTickets { get; set; }
    }
}
