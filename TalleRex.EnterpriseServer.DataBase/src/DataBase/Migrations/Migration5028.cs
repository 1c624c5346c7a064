/*
 * Adds a nullable SystemRole column to PeerRoles, with a filtered unique index so that at most one
 * role carries each value 1, 2 or 3. It then seeds the Admin, Reseller and Customer roles, owned
 * by user 1, with permission rows taken from an inline catalog. Up records each peer on the
 * default role in a snapshot table, then points that peer at the system role that matches its
 * account type. Down uses the snapshot to restore those peers, deletes the Admin and Reseller
 * roles, and clears the mark before dropping the index and the column. Each T-SQL batch, split by
 * GO, checks for existing objects first.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// System peer roles. A peer role may carry a fixed SystemRole (1 Admin, 2 Reseller, 3 Customer) for a
    /// permission set the panel owns.
    /// </summary>
    [Migration(5028, "#12779: system peer roles Admin, Reseller and Customer")]
    public class Migration5028 : Migration
    {
        /// <summary>
        /// Up adds the SystemRole column and its index, then fills the three system roles, then
        /// moves sub-users without a role onto one of them. These steps must run in that order: the
        /// move needs all three role ids, and the snapshot for Down must be written before the move
        /// changes PeerRoleId. Each step first checks whether its work already exists. A second run
        /// finds the same roles through SystemRole, adds only the permission rows still missing and
        /// skips users already in the snapshot table, so nothing is inserted twice.
        /// </summary>
        public override void Up()
        {
            // The table variables and @ServerAdminId live only in the batch after the last GO, so
            // a GO placed among them would end their scope. Catalog matching uses ISNULL(Control,
            // ''), so a stored NULL control equals an empty catalog control. A created role gets
            // FullAccess only where its Context bit is set: Context 3 holds bits 1 and 2, so
            // Customer (bit 4) gets 0 while Reseller gets 50. The account type is the larger of
            // the two numbers. An own RoleID of 2 under an owner with RoleID 3 gives 3, which is
            // Customer. A peer of user 1 with own RoleID 2 gives 2, which is Reseller. Any RoleID
            // outside 1–3 counts as 3.
            Execute.Sql(@"IF COL_LENGTH('dbo.PeerRoles', 'SystemRole') IS NULL
BEGIN
    ALTER TABLE [dbo].[PeerRoles] ADD [SystemRole] INT NULL
END
GO

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE [name] = 'UX_PeerRoles_SystemRole' AND [object_id] = OBJECT_ID('dbo.PeerRoles'))
BEGIN
    CREATE UNIQUE NONCLUSTERED INDEX [UX_PeerRoles_SystemRole] ON [dbo].[PeerRoles] ([SystemRole]) WHERE [SystemRole] IS NOT NULL
END
GO

-- The peers this migration moved from the default role (0 or NULL) to a system role, so Down() can put them back
IF OBJECT_ID('dbo.PeerRoleSystemMigration', 'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[PeerRoleSystemMigration]
    (
        [UserID] INT NOT NULL PRIMARY KEY,
        [PeerRoleId] INT NULL
    )
END
GO

SET NOCOUNT ON;

-- Every permission of the catalog (PeerPerm): page, control, the account types that may hold it
-- (1 Admin, 2 Reseller, 4 Customer) and the value that grants it in full (2 for view/edit-only, 22 for add-only, 50 otherwise)
DECLARE @Perms TABLE ([Page] NVARCHAR(250) NOT NULL, [Control] NVARCHAR(250) NOT NULL, [Context] INT NOT NULL, [FullAccess] INT NOT NULL);
INSERT INTO @Perms ([Page], [Control], [Context], [FullAccess]) VALUES
    (N'UserCustomers', N'', 3, 50),
    (N'HostingPlans', N'', 3, 50),
    (N'HostingAddons', N'', 3, 50),
    (N'UserPeersAdmin', N'', 3, 50),
    (N'PeersInvitationsAdmin', N'', 3, 50),
    (N'Ecommerce', N'subscriptions', 7, 50),
    (N'UserSpaces', N'', 7, 50),
    (N'SpaceHome', N'', 7, 50),
    (N'SpaceAddons', N'', 7, 50),
    (N'UserPeers', N'', 7, 50),
    (N'PeerRoles', N'', 7, 50),
    (N'PeersInvitations', N'', 7, 50),
    (N'UsersInvitations', N'', 3, 50),
    (N'SpaceScheduledTasks', N'', 7, 50),
    (N'UserTasks', N'', 7, 50),
    (N'CustomerEmailSecurityRoutes', N'', 7, 50),
    (N'AuditLog', N'', 7, 50),
    (N'AuditLogArchive', N'', 7, 50),
    (N'TwoFactorAuth', N'', 7, 50),
    (N'SpaceHome', N'backup', 7, 50),
    (N'SpaceHome', N'delete', 7, 50),
    (N'SpaceHome', N'import', 1, 50),
    (N'SpaceHome', N'restore', 7, 50),
    (N'Home', N'change_password', 7, 50),
    (N'Home', N'delete', 7, 50),
    (N'Home', N'edit_details', 7, 50),
    (N'Note', N'', 7, 50),
    (N'AccountSuspension', N'', 3, 50),
    (N'Telrivan', N'', 7, 50),
    (N'NotificationGroups', N'', 7, 50),
    (N'NotificationGroupSending', N'', 7, 50),
    (N'edit_peer', N'reinvite_peer', 7, 50),
    (N'SkillsetSelfService', N'self_assess', 3, 50),
    (N'SkillsetSelfService', N'approve_requests', 3, 50),
    (N'VirtualServers', N'', 1, 50),
    (N'Servers', N'', 1, 50),
    (N'ChocoSources', N'', 1, 50),
    (N'RDSServers', N'', 1, 50),
    (N'RDSUsers', N'', 1, 50),
    (N'DevicesGrid', N'', 3, 50),
    (N'DevicesGLobalMap', N'', 1, 50),
    (N'DevicesApplications', N'', 1, 50),
    (N'AzureApplicationGroups', N'', 1, 50),
    (N'AzureConsentApprovals', N'', 1, 50),
    (N'IntuneDevicesTemplates', N'', 1, 50),
    (N'IntuneComplianceProfiles', N'', 1, 50),
    (N'IntuneEspTemplates', N'', 1, 50),
    (N'SettingsAssetManager', N'', 1, 50),
    (N'DevicesSettings', N'', 1, 50),
    (N'VirtualMachinesGrid', N'', 1, 50),
    (N'SpaceStorages', N'', 1, 50),
    (N'SpaceStorageLevels', N'', 1, 50),
    (N'StorageVolumes', N'', 1, 50),
    (N'StorageMigrations', N'', 1, 50),
    (N'IPAddresses', N'', 1, 50),
    (N'VirtualNetworks', N'', 1, 50),
    (N'VmTemplates', N'', 1, 50),
    (N'EmailSecurityRoutes', N'', 1, 50),
    (N'SystemSettings', N'', 1, 50),
    (N'UserAccountPolicySettings', N'', 3, 50),
    (N'UserAccountMailTemplateSettings', N'', 3, 50),
    (N'UpdateDashboard', N'', 1, 50),
    (N'Licensing', N'', 1, 50),
    (N'settings/system-settings-security', N'index', 1, 50),
    (N'settings/azure-gdap', N'delegated-admin-relationships', 1, 50),
    (N'PhoneNumbers', N'', 1, 50),
    (N'Home', N'edit_settings', 3, 50),
    (N'SchedulingGroups', N'', 1, 50),
    (N'SchedulingInvitations', N'', 1, 50),
    (N'AutomationIntegration', N'', 1, 50),
    (N'UserRoleTemplates', N'', 3, 50),
    (N'DiskspaceReport', N'', 3, 50),
    (N'DiskspaceReport', N'customer', 7, 50),
    (N'BandwidthReport', N'', 3, 50),
    (N'BandwidthReport', N'customer', 7, 50),
    (N'AzureReport', N'', 3, 50),
    (N'RiskyUsersReport', N'', 7, 50),
    (N'BackupReport', N'', 3, 50),
    (N'AzureBackupReport', N'', 3, 50),
    (N'BalanceReport', N'', 1, 50),
    (N'CloudFoldersDashboard', N'cloud_folders_dashboard', 7, 50),
    (N'WindowsUpdateDashboard', N'', 3, 50),
    (N'WindowsUpdateDashboardCustomer', N'', 7, 50),
    (N'DexDashboard', N'', 3, 50),
    (N'DexDashboard', N'customer', 7, 50),
    (N'DashboardWidget', N'employees', 1, 50),
    (N'DashboardWidget', N'employees_timecard', 1, 50),
    (N'DashboardWidget', N'sla', 1, 50),
    (N'DashboardWidget', N'sla_all_employees', 1, 50),
    (N'DashboardWidget', N'smile_back_csat_score', 1, 50),
    (N'DashboardWidget', N'tickets', 1, 50),
    (N'DashboardWidget', N'tickets_all_employees', 1, 50),
    (N'DashboardWidget', N'top_customers_by_tickets', 1, 50),
    (N'DashboardWidget', N'top_tickets_by_type', 1, 50),
    (N'DashboardWidget', N'documentation', 7, 50),
    (N'DashboardWidget', N'sentiment_grading', 1, 50),
    (N'DashboardWidget', N'service_watch', 1, 50),
    (N'SpaceHome', N'edit_details', 3, 50),
    (N'SpaceDomains', N'', 7, 50),
    (N'SpaceFtpAccounts', N'', 7, 50),
    (N'SpaceFileManager', N'', 7, 50),
    (N'documentation/asset-manager', N'assets/index', 7, 50),
    (N'DeletedAsset', N'deleted-asset', 7, 50),
    (N'DocumentationDocuments', N'', 7, 50),
    (N'DocumentationPhotoGallery', N'', 7, 50),
    (N'DocumentationNotes', N'', 7, 50),
    (N'DocumentationPasswords', N'', 7, 50),
    (N'DocumentationCertificates', N'', 7, 50),
    (N'SpaceExchangeServer', N'authorizer_settings', 7, 2),
    (N'DocumentationPhotoGallery', N'linked_item_log', 7, 50),
    (N'DocumentationCertificates', N'linked_item_log', 7, 50),
    (N'DocumentationNotes', N'linked_item_log', 7, 50),
    (N'DocumentationPasswords', N'linked_item_log', 7, 50),
    (N'DocumentationPrivilegedAccessManagement', N'', 7, 50),
    (N'DocumentationPAMRequestHistory', N'', 7, 50),
    (N'DocumentationCertificates', N'allow_show_password', 7, 50),
    (N'DocumentationPasswords', N'allow_show_password', 7, 50),
    (N'DocumentationPasswords', N'allow_show_tot_password', 7, 50),
    (N'DocumentationPasswords', N'allow_sending_password_in_email', 7, 50),
    (N'PrivilegedAccessHistory', N'show_full_history', 7, 50),
    (N'SpaceWebSites', N'', 7, 50),
    (N'SpaceWebIPAddresses', N'', 7, 50),
    (N'SpaceSharedSSL', N'', 7, 50),
    (N'SpaceAdvancedStatistics', N'', 7, 50),
    (N'SpaceApplyEnableHardQuotaFeature', N'', 1, 50),
    (N'SpaceApplicationsInstaller', N'', 1, 50),
    (N'DomainRegistrar', N'', 7, 50),
    (N'SpaceMailAccounts', N'', 7, 50),
    (N'SpaceMailForwardings', N'', 7, 50),
    (N'SpaceMailGroups', N'', 7, 50),
    (N'SpaceMailLists', N'', 7, 50),
    (N'SpaceMailDomains', N'', 7, 50),
    (N'SpaceMsSqlServer', N'', 7, 50),
    (N'SpaceMsSqlServerLinux', N'', 7, 50),
    (N'SpaceMySQL', N'', 7, 50),
    (N'SpaceMySQLLinux', N'', 7, 50),
    (N'SpaceOdbc', N'', 7, 50),
    (N'SpaceVPS2016', N'', 7, 50),
    (N'SpaceVPS2016', N'vdc_external_network', 7, 50),
    (N'SpaceVPS2016', N'vdc_management_network', 1, 50),
    (N'SpaceVPS2016', N'vdc_private_network', 7, 50),
    (N'SpaceVPS2016', N'vdc_virtual_network', 7, 50),
    (N'SpaceVPS2016', N'vdc_audit_log', 7, 50),
    (N'SpaceExchangeServer', N'create_organization', 7, 22),
    (N'PeerOrgUserBinding', N'', 7, 50),
    (N'SpaceExchangeServer', N'users', 7, 50),
    (N'SpaceExchangeServer', N'user_creation_rules', 7, 50),
    (N'SpaceExchangeServer', N'active_user_password', 7, 50),
    (N'SpaceExchangeServer', N'deleted_users', 7, 50),
    (N'SpaceExchangeServer', N'organizations', 7, 50),
    (N'SpaceExchangeServer', N'organization_settings_general_settings', 7, 50),
    (N'SpaceExchangeServer', N'organization_integrations', 7, 50),
    (N'SpaceExchangeServer', N'organization-statistics', 7, 50),
    (N'SpaceExchangeServer', N'users_report', 7, 50),
    (N'SpaceExchangeServer', N'devices_remote_users', 7, 50),
    (N'SpaceExchangeServer', N'secur_groups', 7, 50),
    (N'SpaceExchangeServer', N'locations', 7, 50),
    (N'SpaceExchangeServer', N'all_locations_ip_addresses', 7, 50),
    (N'SpaceExchangeServer', N'domains', 7, 50),
    (N'SpaceExchangeServer', N'bot_settings', 1, 50),
    (N'SpaceExchangeServer', N'password-policy', 7, 50),
    (N'SpaceExchangeServer', N'federation_domains', 1, 50),
    (N'OrganizationsOnBoarding', N'onboarding', 7, 50),
    (N'SpaceExchangeServer', N'organization_settings_o365_settings', 7, 50),
    (N'SpaceExchangeServer', N'organization_azure_security_settings', 7, 50),
    (N'SpaceExchangeServer', N'organization_azure_app_registrations', 7, 50),
    (N'SpaceExchangeServer', N'organization_azure_dashboard', 7, 50),
    (N'SpaceExchangeServer', N'edit_settings_azure_alerts', 7, 50),
    (N'SpaceExchangeServer', N'organization_azure_guest_users', 7, 50),
    (N'organizations', N'/azure/azure-subscriptions/index', 7, 50),
    (N'organizations', N'microsoft-365/microsoft365-groups/index', 7, 50),
    (N'organizations', N'azure/gdap/delegated-admin-relationships', 1, 50),
    (N'OrganizationsAzureDomainService', N'', 7, 50),
    (N'SpaceExchangeServer', N'organization_o365_licenses', 7, 50),
    (N'SpaceExchangeServer', N'onedrive_usage', 7, 50),
    (N'SpaceExchangeServer', N'organization_office_365_security_settings', 7, 50),
    (N'SpaceExchangeServer', N'organization_o365_health', 7, 50),
    (N'SpaceExchangeServer', N'mailboxes', 7, 50),
    (N'SpaceExchangeServer', N'contacts', 7, 50),
    (N'SpaceExchangeServer', N'dlists', 7, 50),
    (N'SpaceExchangeServer', N'dynamic_distribution_lists', 7, 50),
    (N'SpaceExchangeServer', N'jrules', 7, 50),
    (N'SpaceExchangeServer', N'public_folders', 7, 50),
    (N'SpaceExchangeServer', N'activesync_policy', 3, 50),
    (N'SpaceExchangeServer', N'mailboxplans', 3, 50),
    (N'SpaceExchangeServer', N'exchangemailboxrules', 3, 50),
    (N'SpaceExchangeServer', N'transport_rules', 3, 50),
    (N'SpaceExchangeServer', N'retentionpolicy', 3, 50),
    (N'SpaceExchangeServer', N'retentionpolicytag', 3, 50),
    (N'SpaceExchangeServer', N'storage_usage', 3, 50),
    (N'SpaceExchangeServer', N'disclaimers', 7, 50),
    (N'SpaceExchangeServer', N'email_signature_management', 7, 50),
    (N'SpaceExchangeServer', N'eo_mailboxes', 7, 50),
    (N'SpaceExchangeServer', N'eo_contacts', 7, 50),
    (N'SpaceExchangeServer', N'eo_dlists', 7, 50),
    (N'SpaceExchangeServer', N'eo_mail_enabled_security_groups', 7, 50),
    (N'SpaceExchangeServer', N'eo_dynamic_distribution_lists', 7, 50),
    (N'SpaceExchangeServer', N'eo_journaling_rules', 7, 50),
    (N'SpaceExchangeServer', N'exchangeonlinemailboxrules', 3, 50),
    (N'SpaceExchangeServer', N'eo_transport_rules', 7, 50),
    (N'SpaceExchangeServer', N'eo_retention_policy', 3, 50),
    (N'SpaceExchangeServer', N'eo_retention_policy_tags', 3, 50),
    (N'SpaceExchangeServer', N'eo_storage_usage', 3, 50),
    (N'organizations', N'exchange-online/signature-management', 7, 50),
    (N'SpaceExchangeServerEoDisclaimers', N'', 7, 50),
    (N'SpaceExchangeServer', N'sharepoint_sitecollections', 1, 50),
    (N'SpaceExchangeServer', N'sharepoint_storage_usage', 1, 50),
    (N'SpaceExchangeServer', N'sharepoint_storage_settings', 1, 50),
    (N'organizations', N'share-point-online/onedrive-shortcuts', 7, 50),
    (N'SpaceExchangeServer', N'sharepoint_enterprise_sitecollections', 1, 50),
    (N'SpaceExchangeServer', N'sharepoint_enterprise_storage_usage', 1, 50),
    (N'SpaceExchangeServer', N'sharepoint_enterprise_storage_settings', 1, 50),
    (N'SpaceExchangeServer', N'sharepoint_online_sitecollections', 7, 50),
    (N'SpaceExchangeServer', N'sharepoint_online_storage_usage', 7, 50),
    (N'SpaceExchangeServer', N'teams_users', 7, 50),
    (N'SpaceExchangeServer', N'teams_user_plans', 7, 50),
    (N'SpaceExchangeServer', N'enterprisestorage_folders', 7, 50),
    (N'SpaceExchangeServer', N'enterprisestorage_personal_folders', 7, 50),
    (N'SpaceExchangeServer', N'enterprisestorage_dashboard', 7, 50),
    (N'SpaceExchangeServer', N'enterprisestorage_drive_maps', 7, 50),
    (N'SpaceExchangeServer', N'rds_collections', 7, 50),
    (N'SpaceExchangeServer', N'rds_servers', 7, 50),
    (N'SpaceExchangeServer', N'devices', 7, 50),
    (N'SpaceExchangeServer', N'devices_settings', 3, 50),
    (N'SpaceExchangeServer', N'agentless_profiles', 7, 50),
    (N'SpaceExchangeServer', N'compliance_agentless_profiles', 7, 50),
    (N'SpaceExchangeServer', N'devices_map', 7, 50),
    (N'SpaceExchangeServerUnmanagedDevices', N'', 7, 50),
    (N'SpaceExchangeServer', N'windows_autopilot_templates', 7, 50),
    (N'SpaceExchangeServer', N'devices_applications', 7, 50),
    (N'SpaceExchangeServer', N'windows_esp_profiles', 7, 50),
    (N'SpaceExchangeServer', N'log_analytics_workspaces', 3, 50),
    (N'Devices', N'UserlessKeyExpiration', 7, 50),
    (N'Devices', N'IntuneDeploySettings', 7, 50),
    (N'Devices', N'reboot_machines', 7, 50),
    (N'Devices', N'firewall_access', 7, 50),
    (N'Devices', N'repair_settings', 3, 50),
    (N'Devices', N'screenconnect_connection', 7, 50),
    (N'Devices', N'delete_device', 7, 50),
    (N'Devices', N'update_agent', 3, 50),
    (N'Devices', N'install_win_updates', 7, 50),
    (N'Devices', N'unmap', 7, 50),
    (N'Devices', N'reset_aip_settings', 7, 50),
    (N'Devices', N'remap', 7, 50),
    (N'Devices', N'reinstall_screenconnect', 3, 50),
    (N'Devices', N'send_logs', 7, 50),
    (N'Devices', N'send_logs_full', 7, 50),
    (N'Devices', N'AddRemoteAccessUsers', 7, 50),
    (N'Devices', N'RemoveRemoteAccessUsers', 7, 50),
    (N'Devices', N'RunWindowsDiskCleanup', 7, 50),
    (N'Devices', N'CreateAsset', 1, 50),
    (N'Devices', N'LinkAsset', 1, 50),
    (N'Devices', N'DevicesEnableAzureAdMigration', 3, 50),
    (N'Devices', N'RemediateWindowsUpdate', 7, 50),
    (N'Devices', N'hide_win_update', 7, 50),
    (N'Applications', N'RunWingetUpdates', 7, 50),
    (N'Applications', N'DisableApplicationUpdates', 7, 50),
    (N'Applications', N'EnableApplicationUpdates', 7, 50),
    (N'SpaceExchangeServer', N'backup_report', 7, 50),
    (N'SpaceExchangeServer', N'backup_settings', 7, 50),
    (N'SpaceExchangeServer', N'azure_backup_report', 7, 50),
    (N'SpaceExchangeServer', N'azure_backup_settings', 7, 50),
    (N'Ecommerce', N'credit_limit', 3, 50),
    (N'Ecommerce', N'ImportAuthorizePaymentProfile', 1, 50),
    (N'Ecommerce', N'subscriptions_adjust', 1, 50),
    (N'Ecommerce', N'subscriptions_cancel', 7, 50),
    (N'Ecommerce', N'rowCancelImmediately', 3, 50),
    (N'Ecommerce', N'ddlInvoiceTerms', 3, 50),
    (N'Ecommerce', N'subscriptions_change_term', 7, 50),
    (N'Ecommerce', N'rowCommentPayment', 7, 50),
    (N'Ecommerce', N'subscriptions_offline_payment', 7, 50),
    (N'Ecommerce', N'rowOfflineMode', 1, 50),
    (N'Ecommerce', N'subscriptions_reactivate', 7, 50),
    (N'Ecommerce', N'subscriptions_refund', 1, 50),
    (N'Ecommerce', N'txtStartBillingAt', 3, 50),
    (N'Ecommerce', N'price_override_allowed', 3, 50),
    (N'Ecommerce', N'attach_space_addon', 3, 50),
    (N'DnsSOAEditor', N'dnssoarec', 3, 50),
    (N'SpaceVoicePbxTenants', N'', 7, 50),
    (N'SpaceVoicePbxTenants', N'import', 1, 50),
    (N'ConnectWise', N'edit_connect_wise_company_id', 1, 50),
    (N'ConnectWise', N'access_all_ticket_history', 1, 50),
    (N'Bot', N'users', 1, 50),
    (N'Bot', N'policy_options', 1, 50),
    (N'Bot', N'connectwise_tickets', 1, 50),
    (N'CheckIn', N'check_in', 1, 50),
    (N'CheckIn', N'CheckInManualTimeEntry', 1, 2),
    (N'CheckIn', N'PtoRequest', 1, 2),
    (N'CheckIn', N'LockTimesheet', 1, 50),
    (N'CheckIn', N'UnlockTimesheet', 1, 50),
    (N'WebDav', N'', 1, 50),
    (N'AiApiKeys', N'', 7, 50),
    (N'Bot', N'email_action_approvals', 1, 2),
    (N'Ecommerce', N'subscriptions_remove_azure', 3, 50),
    (N'SpaceExchangeServer', N'all_locations_ip_addresses_manage', 7, 50),
    (N'Devices', N'RebuildWmiRepository', 7, 50);

-- The Customer role of an installation that has no 'Customer Admin Peer' role (the production role it was compared with)
DECLARE @CustomerSeed TABLE ([Page] NVARCHAR(250) NOT NULL, [Control] NVARCHAR(250) NOT NULL, [AccessType] INT NOT NULL);
INSERT INTO @CustomerSeed ([Page], [Control], [AccessType]) VALUES
    (N'Ecommerce', N'subscriptions', 0),
    (N'UserSpaces', N'', 2),
    (N'SpaceHome', N'', 2),
    (N'SpaceAddons', N'', 0),
    (N'UserPeers', N'', 1),
    (N'PeerRoles', N'', 0),
    (N'PeersInvitations', N'', 50),
    (N'SpaceScheduledTasks', N'', 50),
    (N'UserTasks', N'', 0),
    (N'CustomerEmailSecurityRoutes', N'', 50),
    (N'AuditLog', N'', 2),
    (N'AuditLogArchive', N'', 0),
    (N'TwoFactorAuth', N'', 50),
    (N'SpaceHome', N'backup', 2),
    (N'SpaceHome', N'delete', 2),
    (N'SpaceHome', N'restore', 2),
    (N'Home', N'change_password', 0),
    (N'Home', N'delete', 0),
    (N'Home', N'edit_details', 0),
    (N'Note', N'', 0),
    (N'Telrivan', N'', 0),
    (N'NotificationGroups', N'', 0),
    (N'NotificationGroupSending', N'', 0),
    (N'AiApiKeys', N'', 50),
    (N'edit_peer', N'reinvite_peer', 50),
    (N'DiskspaceReport', N'customer', 22),
    (N'BandwidthReport', N'customer', 22),
    (N'RiskyUsersReport', N'', 0),
    (N'CloudFoldersDashboard', N'cloud_folders_dashboard', 22),
    (N'WindowsUpdateDashboardCustomer', N'', 22),
    (N'DexDashboard', N'customer', 22),
    (N'DashboardWidget', N'documentation', 0),
    (N'SpaceDomains', N'', 50),
    (N'SpaceFtpAccounts', N'', 50),
    (N'SpaceFileManager', N'', 50),
    (N'documentation/asset-manager', N'assets/index', 50),
    (N'DeletedAsset', N'deleted-asset', 0),
    (N'DocumentationDocuments', N'', 0),
    (N'DocumentationPhotoGallery', N'', 50),
    (N'DocumentationNotes', N'', 50),
    (N'DocumentationPasswords', N'', 50),
    (N'DocumentationCertificates', N'', 50),
    (N'SpaceExchangeServer', N'authorizer_settings', 2),
    (N'DocumentationPhotoGallery', N'linked_item_log', 50),
    (N'DocumentationCertificates', N'linked_item_log', 50),
    (N'DocumentationNotes', N'linked_item_log', 50),
    (N'DocumentationPasswords', N'linked_item_log', 50),
    (N'DocumentationPrivilegedAccessManagement', N'', 50),
    (N'DocumentationPAMRequestHistory', N'', 0),
    (N'DocumentationCertificates', N'allow_show_password', 50),
    (N'DocumentationPasswords', N'allow_show_password', 50),
    (N'DocumentationPasswords', N'allow_show_tot_password', 50),
    (N'DocumentationPasswords', N'allow_sending_password_in_email', 50),
    (N'PrivilegedAccessHistory', N'show_full_history', 50),
    (N'SpaceWebSites', N'', 50),
    (N'SpaceWebIPAddresses', N'', 50),
    (N'SpaceSharedSSL', N'', 50),
    (N'SpaceAdvancedStatistics', N'', 50),
    (N'DomainRegistrar', N'', 0),
    (N'SpaceMailAccounts', N'', 50),
    (N'SpaceMailForwardings', N'', 50),
    (N'SpaceMailGroups', N'', 50),
    (N'SpaceMailLists', N'', 50),
    (N'SpaceMailDomains', N'', 50),
    (N'SpaceMsSqlServer', N'', 50),
    (N'SpaceMsSqlServerLinux', N'', 50),
    (N'SpaceMySQL', N'', 50),
    (N'SpaceMySQLLinux', N'', 0),
    (N'SpaceOdbc', N'', 50),
    (N'SpaceVPS2016', N'', 50),
    (N'SpaceVPS2016', N'vdc_external_network', 50),
    (N'SpaceVPS2016', N'vdc_private_network', 50),
    (N'SpaceVPS2016', N'vdc_virtual_network', 50),
    (N'SpaceVPS2016', N'vdc_audit_log', 50),
    (N'SpaceExchangeServer', N'create_organization', 0),
    (N'PeerOrgUserBinding', N'', 0),
    (N'SpaceExchangeServer', N'users', 50),
    (N'SpaceExchangeServer', N'user_creation_rules', 0),
    (N'SpaceExchangeServer', N'active_user_password', 50),
    (N'SpaceExchangeServer', N'deleted_users', 50),
    (N'SpaceExchangeServer', N'organizations', 50),
    (N'SpaceExchangeServer', N'organization_settings_general_settings', 50),
    (N'SpaceExchangeServer', N'organization_integrations', 0),
    (N'SpaceExchangeServer', N'organization-statistics', 50),
    (N'SpaceExchangeServer', N'users_report', 50),
    (N'SpaceExchangeServer', N'devices_remote_users', 50),
    (N'SpaceExchangeServer', N'secur_groups', 50),
    (N'SpaceExchangeServer', N'locations', 50),
    (N'SpaceExchangeServer', N'all_locations_ip_addresses', 50),
    (N'SpaceExchangeServer', N'domains', 50),
    (N'SpaceExchangeServer', N'password-policy', 0),
    (N'OrganizationsOnBoarding', N'onboarding', 0),
    (N'SpaceExchangeServer', N'organization_settings_o365_settings', 0),
    (N'SpaceExchangeServer', N'organization_azure_security_settings', 50),
    (N'SpaceExchangeServer', N'organization_azure_app_registrations', 0),
    (N'SpaceExchangeServer', N'organization_azure_dashboard', 50),
    (N'SpaceExchangeServer', N'edit_settings_azure_alerts', 50),
    (N'SpaceExchangeServer', N'organization_azure_guest_users', 50),
    (N'organizations', N'/azure/azure-subscriptions/index', 50),
    (N'organizations', N'microsoft-365/microsoft365-groups/index', 50),
    (N'OrganizationsAzureDomainService', N'', 0),
    (N'SpaceExchangeServer', N'organization_o365_licenses', 50),
    (N'SpaceExchangeServer', N'onedrive_usage', 50),
    (N'SpaceExchangeServer', N'organization_office_365_security_settings', 50),
    (N'SpaceExchangeServer', N'organization_o365_health', 50),
    (N'SpaceExchangeServer', N'mailboxes', 50),
    (N'SpaceExchangeServer', N'contacts', 50),
    (N'SpaceExchangeServer', N'dlists', 50),
    (N'SpaceExchangeServer', N'dynamic_distribution_lists', 50),
    (N'SpaceExchangeServer', N'jrules', 50),
    (N'SpaceExchangeServer', N'public_folders', 50),
    (N'SpaceExchangeServer', N'disclaimers', 50),
    (N'SpaceExchangeServer', N'email_signature_management', 50),
    (N'SpaceExchangeServer', N'eo_mailboxes', 50),
    (N'SpaceExchangeServer', N'eo_contacts', 50),
    (N'SpaceExchangeServer', N'eo_dlists', 50),
    (N'SpaceExchangeServer', N'eo_mail_enabled_security_groups', 0),
    (N'SpaceExchangeServer', N'eo_dynamic_distribution_lists', 50),
    (N'SpaceExchangeServer', N'eo_journaling_rules', 50),
    (N'SpaceExchangeServer', N'eo_transport_rules', 50),
    (N'organizations', N'exchange-online/signature-management', 50),
    (N'SpaceExchangeServerEoDisclaimers', N'', 0),
    (N'organizations', N'share-point-online/onedrive-shortcuts', 0),
    (N'SpaceExchangeServer', N'sharepoint_online_sitecollections', 50),
    (N'SpaceExchangeServer', N'sharepoint_online_storage_usage', 50),
    (N'SpaceExchangeServer', N'teams_users', 50),
    (N'SpaceExchangeServer', N'teams_user_plans', 50),
    (N'SpaceExchangeServer', N'enterprisestorage_folders', 50),
    (N'SpaceExchangeServer', N'enterprisestorage_personal_folders', 50),
    (N'SpaceExchangeServer', N'enterprisestorage_dashboard', 50),
    (N'SpaceExchangeServer', N'enterprisestorage_drive_maps', 50),
    (N'SpaceExchangeServer', N'rds_collections', 50),
    (N'SpaceExchangeServer', N'rds_servers', 22),
    (N'SpaceExchangeServer', N'devices', 50),
    (N'SpaceExchangeServer', N'agentless_profiles', 0),
    (N'SpaceExchangeServer', N'compliance_agentless_profiles', 0),
    (N'SpaceExchangeServer', N'devices_map', 50),
    (N'SpaceExchangeServerUnmanagedDevices', N'', 50),
    (N'SpaceExchangeServer', N'windows_autopilot_templates', 0),
    (N'SpaceExchangeServer', N'devices_applications', 50),
    (N'SpaceExchangeServer', N'windows_esp_profiles', 0),
    (N'Devices', N'reboot_machines', 50),
    (N'Devices', N'firewall_access', 50),
    (N'Devices', N'screenconnect_connection', 50),
    (N'Devices', N'delete_device', 50),
    (N'Devices', N'install_win_updates', 50),
    (N'Devices', N'unmap', 50),
    (N'Devices', N'reset_aip_settings', 0),
    (N'Devices', N'remap', 50),
    (N'Devices', N'send_logs', 50),
    (N'Devices', N'send_logs_full', 0),
    (N'Devices', N'AddRemoteAccessUsers', 0),
    (N'Devices', N'RemoveRemoteAccessUsers', 0),
    (N'Devices', N'RunWindowsDiskCleanup', 0),
    (N'Devices', N'RemediateWindowsUpdate', 0),
    (N'Devices', N'hide_win_update', 0),
    (N'Applications', N'RunWingetUpdates', 0),
    (N'Applications', N'DisableApplicationUpdates', 0),
    (N'Applications', N'EnableApplicationUpdates', 0),
    (N'SpaceExchangeServer', N'backup_report', 1),
    (N'SpaceExchangeServer', N'backup_settings', 1),
    (N'SpaceExchangeServer', N'azure_backup_report', 1),
    (N'SpaceExchangeServer', N'azure_backup_settings', 1),
    (N'Ecommerce', N'subscriptions_cancel', 50),
    (N'Ecommerce', N'subscriptions_change_term', 50),
    (N'Ecommerce', N'rowCommentPayment', 50),
    (N'Ecommerce', N'subscriptions_offline_payment', 50),
    (N'Ecommerce', N'subscriptions_reactivate', 50),
    (N'SpaceVoicePbxTenants', N'', 0);

DECLARE @ServerAdminId INT = 1;
DECLARE @AdminRoleId INT, @ResellerRoleId INT, @CustomerRoleId INT, @Created BIT, @Name NVARCHAR(250), @Moved INT;

-- Customer: the serveradmin's 'Customer Admin Peer' role, found by its name because role ids differ between
-- installations. Several matches: the one most peers use. None: a new role from the seed.
SELECT @CustomerRoleId = [ID] FROM [dbo].[PeerRoles] WHERE [SystemRole] = 3;
SET @Created = 0;
IF @CustomerRoleId IS NULL
BEGIN
    SELECT TOP (1) @CustomerRoleId = R.[ID]
    FROM [dbo].[PeerRoles] R
    WHERE R.[OwnerUserId] = @ServerAdminId
      AND R.[SystemRole] IS NULL
      AND LOWER(LTRIM(RTRIM(R.[Name]))) = N'customer admin peer'
    ORDER BY (SELECT COUNT(*) FROM [dbo].[Users] U WHERE U.[PeerRoleId] = R.[ID]) DESC, R.[ID];

    IF @CustomerRoleId IS NOT NULL
    BEGIN
        -- Marked only: its permissions and inheritance stay, it may be in use by peers of any account type
        UPDATE [dbo].[PeerRoles] SET [SystemRole] = 3 WHERE [ID] = @CustomerRoleId;
        PRINT 'Customer system role: the existing role ' + CAST(@CustomerRoleId AS NVARCHAR(20)) + ' (Customer Admin Peer)';
    END
    ELSE
    BEGIN
        SET @Name = CASE WHEN EXISTS (SELECT 1 FROM [dbo].[PeerRoles] WHERE [OwnerUserId] = @ServerAdminId AND [Name] = N'Customer')
            THEN N'Customer (System)' ELSE N'Customer' END;
        INSERT INTO [dbo].[PeerRoles] ([OwnerUserId], [Name], [Inheritable], [SystemRole]) VALUES (@ServerAdminId, @Name, 1, 3);
        SET @CustomerRoleId = SCOPE_IDENTITY();
        SET @Created = 1;
        INSERT INTO [dbo].[PeerRoleModules] ([PeerRoleId], [Page], [Control], [AccessType])
        SELECT @CustomerRoleId, S.[Page], S.[Control], S.[AccessType] FROM @CustomerSeed S;
        PRINT 'Customer system role: no Customer Admin Peer role found, created role ' + CAST(@CustomerRoleId AS NVARCHAR(20));
    END
END

-- A permission without a row is denied in the existing role (it was added after the role was made). The created role
-- gets the permissions added after the seed was taken the way a new permission is given to a system role.
INSERT INTO [dbo].[PeerRoleModules] ([PeerRoleId], [Page], [Control], [AccessType])
SELECT @CustomerRoleId, P.[Page], P.[Control], CASE WHEN @Created = 1 AND (P.[Context] & 4) <> 0 THEN P.[FullAccess] ELSE 0 END
FROM @Perms P
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[PeerRoleModules] M
                  WHERE M.[PeerRoleId] = @CustomerRoleId AND M.[Page] = P.[Page] AND ISNULL(M.[Control], N'') = P.[Control]);

-- Reseller: every permission a reseller may hold, in full, so a reseller keeps all it has today. An existing Reseller
-- role (a run before) keeps its rows and gets the missing ones denied.
SELECT @ResellerRoleId = [ID] FROM [dbo].[PeerRoles] WHERE [SystemRole] = 2;
SET @Created = 0;
IF @ResellerRoleId IS NULL
BEGIN
    SET @Name = CASE WHEN EXISTS (SELECT 1 FROM [dbo].[PeerRoles] WHERE [OwnerUserId] = @ServerAdminId AND [Name] = N'Reseller')
        THEN N'Reseller (System)' ELSE N'Reseller' END;
    INSERT INTO [dbo].[PeerRoles] ([OwnerUserId], [Name], [Inheritable], [SystemRole]) VALUES (@ServerAdminId, @Name, 1, 2);
    SET @ResellerRoleId = SCOPE_IDENTITY();
    SET @Created = 1;
    PRINT 'Reseller system role: created role ' + CAST(@ResellerRoleId AS NVARCHAR(20));
END

INSERT INTO [dbo].[PeerRoleModules] ([PeerRoleId], [Page], [Control], [AccessType])
SELECT @ResellerRoleId, P.[Page], P.[Control], CASE WHEN @Created = 1 AND (P.[Context] & 2) <> 0 THEN P.[FullAccess] ELSE 0 END
FROM @Perms P
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[PeerRoleModules] M
                  WHERE M.[PeerRoleId] = @ResellerRoleId AND M.[Page] = P.[Page] AND ISNULL(M.[Control], N'') = P.[Control]);

-- Admin: every permission in full. Not inheritable: it is for the serveradmin's own peers.
SELECT @AdminRoleId = [ID] FROM [dbo].[PeerRoles] WHERE [SystemRole] = 1;
IF @AdminRoleId IS NULL
BEGIN
    SET @Name = CASE WHEN EXISTS (SELECT 1 FROM [dbo].[PeerRoles] WHERE [OwnerUserId] = @ServerAdminId AND [Name] = N'Admin')
        THEN N'Admin (System)' ELSE N'Admin' END;
    INSERT INTO [dbo].[PeerRoles] ([OwnerUserId], [Name], [Inheritable], [SystemRole]) VALUES (@ServerAdminId, @Name, 0, 1);
    SET @AdminRoleId = SCOPE_IDENTITY();
    PRINT 'Admin system role: created role ' + CAST(@AdminRoleId AS NVARCHAR(20));
END

INSERT INTO [dbo].[PeerRoleModules] ([PeerRoleId], [Page], [Control], [AccessType])
SELECT @AdminRoleId, P.[Page], P.[Control], P.[FullAccess]
FROM @Perms P
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[PeerRoleModules] M
                  WHERE M.[PeerRoleId] = @AdminRoleId AND M.[Page] = P.[Page] AND ISNULL(M.[Control], N'') = P.[Control]);

-- Peers on the default role move to the system role of the account type they act as: the lesser of their own role
-- and their owner's (Administrator 1, Reseller 2, User 3; the serveradmin is Administrator). The bot's service peers
-- (__bot-svc-*) stay on the default role: they keep every permission their account type may hold.
INSERT INTO [dbo].[PeerRoleSystemMigration] ([UserID], [PeerRoleId])
SELECT U.[UserID], U.[PeerRoleId]
FROM [dbo].[Users] U
WHERE U.[IsPeer] = 1 AND ISNULL(U.[PeerRoleId], 0) = 0
  AND LEFT(ISNULL(U.[Username], N''), 10) <> N'__bot-svc-'
  AND NOT EXISTS (SELECT 1 FROM [dbo].[PeerRoleSystemMigration] B WHERE B.[UserID] = U.[UserID]);

UPDATE U SET U.[PeerRoleId] = CASE T.[AccountType] WHEN 1 THEN @AdminRoleId WHEN 2 THEN @ResellerRoleId ELSE @CustomerRoleId END
FROM [dbo].[Users] U
LEFT JOIN [dbo].[Users] O ON O.[UserID] = U.[OwnerID]
CROSS APPLY (SELECT CASE WHEN U.[RoleID] BETWEEN 1 AND 3 THEN U.[RoleID] ELSE 3 END AS [Own],
                    CASE WHEN U.[OwnerID] = @ServerAdminId THEN 1
                         WHEN O.[RoleID] BETWEEN 1 AND 3 THEN O.[RoleID] ELSE 3 END AS [Owner]) R
CROSS APPLY (SELECT CASE WHEN R.[Owner] > R.[Own] THEN R.[Owner] ELSE R.[Own] END AS [AccountType]) T
WHERE U.[IsPeer] = 1 AND ISNULL(U.[PeerRoleId], 0) = 0
  AND LEFT(ISNULL(U.[Username], N''), 10) <> N'__bot-svc-';
SET @Moved = @@ROWCOUNT;

PRINT 'Peers moved from the default role to a system role: ' + CAST(@Moved AS NVARCHAR(20));
");
        }

        /// <summary>
        /// Down reverses Up in the opposite order: it restores users, removes the roles, then drops
        /// the index and finally the column. Users must be taken off the Admin and Reseller roles
        /// before those roles are deleted, so that no user keeps a PeerRoleId pointing at a role
        /// that is gone. The index must be dropped before the column it covers.
        /// </summary>
        public override void Down()
        {
            // First, the users recorded in the snapshot get back their stored PeerRoleId, NULL or
            // 0, and the snapshot table is dropped. When the table does not exist, this step is
            // skipped. Next, any user still on the Admin or Reseller role is set to 0, including
            // users who were given those roles after Up ran. Reshare and module rows for those
            // roles are deleted before the roles. Only roles with SystemRole 1 or 2 are deleted.
            // The Customer role only has its mark cleared, because it may be a 'Customer Admin
            // Peer' role that existed before Up. It therefore stays with its permission rows and
            // its users, whether Up found it or created it. The GO before the index step puts the
            // index and column changes in later batches than the data changes, in the same way as
            // in Up. Each of those steps checks first whether the index or column is still there,
            // so running Down again, or after a partial run, does not fail on a missing object.
            Execute.Sql(@"
IF OBJECT_ID('dbo.PeerRoleSystemMigration', 'U') IS NOT NULL
BEGIN
    UPDATE U SET U.[PeerRoleId] = B.[PeerRoleId]
    FROM [dbo].[Users] U
    JOIN [dbo].[PeerRoleSystemMigration] B ON B.[UserID] = U.[UserID];

    DROP TABLE [dbo].[PeerRoleSystemMigration];
END

UPDATE [dbo].[Users] SET [PeerRoleId] = 0
WHERE [PeerRoleId] IN (SELECT [ID] FROM [dbo].[PeerRoles] WHERE [SystemRole] IN (1, 2));

DELETE FROM [dbo].[PeerRoleReshares] WHERE [PeerRoleId] IN (SELECT [ID] FROM [dbo].[PeerRoles] WHERE [SystemRole] IN (1, 2));
DELETE FROM [dbo].[PeerRoleModules] WHERE [PeerRoleId] IN (SELECT [ID] FROM [dbo].[PeerRoles] WHERE [SystemRole] IN (1, 2));
DELETE FROM [dbo].[PeerRoles] WHERE [SystemRole] IN (1, 2);
UPDATE [dbo].[PeerRoles] SET [SystemRole] = NULL WHERE [SystemRole] IS NOT NULL;
GO

IF EXISTS (SELECT 1 FROM sys.indexes WHERE [name] = 'UX_PeerRoles_SystemRole' AND [object_id] = OBJECT_ID('dbo.PeerRoles'))
BEGIN
    DROP INDEX [UX_PeerRoles_SystemRole] ON [dbo].[PeerRoles]
END
GO

IF COL_LENGTH('dbo.PeerRoles', 'SystemRole') IS NOT NULL
BEGIN
    ALTER TABLE [dbo].[PeerRoles] DROP COLUMN [SystemRole]
END
");
        }
    }
}
