/*
 * Adds PBX support by running one T-SQL script when version 4711 is applied. The script's steps
 * run in a fixed order. The group row comes first because the provider and quota rows carry its
 * GroupID 130. PbxTenants is created before VoicePbxOrgs because VoicePbxOrgs has a foreign key
 * that points at it. A PbxTenants row ties a tenant code to a package and a service, and
 * VoicePbxOrgs pairs each tenant with exactly one organisation item.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    /// <summary>
    /// Registers the PBX resource group, the RenvedorPBX provider and its default properties, the
    /// PbxTenants and VoicePbxOrgs tables, 29 PBX quotas and page permissions for every peer role.
    /// Each step checks for existing rows or tables first, so rerunning the script on a partly
    /// upgraded database adds only what is missing.
    /// </summary>
    [Migration(4711, "Add Renvedor PBX provider, schema, quotas, peer role modules and VoicePbxOrgs table")]
    public class Migration4711 : Migration
    {
        /// <summary>
        /// Up passes the whole script to Execute.Sql in one call, so every existence check runs in
        /// the database against the state it finds at that moment, not in C#.
        /// </summary>
        public override void Up()
        {
            // The group check matches on the name PBX, while the provider and every quota row
            // hard-code GroupID 130, so they assume the group holds that ID. The ServerUrl and
            // ApiKey default properties both start as empty strings and are added together,
            // guarded only by whether ServerUrl already exists for provider 413. In PbxTenants,
            // TenantCode must be unique across all tenants, CreatedDate is filled with the UTC
            // time when omitted, and the extension range columns may stay NULL. In VoicePbxOrgs
            // both columns are unique, which makes the pairing one-to-one, and deleting a tenant
            // cascades to its link row.
            const string resourceGroupScript = @"
-- ── ResourceGroup ─────────────────────────────────────────────────────────────
IF NOT EXISTS (SELECT * FROM [dbo].[ResourceGroups] WHERE [GroupName] = N'PBX')
BEGIN
    INSERT [dbo].[ResourceGroups] ([GroupID], [GroupName], [GroupOrder], [GroupController], [ShowGroup])
    VALUES (130, N'PBX', 25, NULL, 1)
END
GO

-- ── Provider registration ─────────────────────────────────────────────────────
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = N'RenvedorPBX')
BEGIN
    INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
    VALUES (413, 130, N'RenvedorPBX', N'Renvedor PBX',
            N'TalleRex.Core.Providers.PBX.Renvedor.RenvedorPbxProvider, TalleRex.Core.Providers.PBX.Renvedor',
            N'RenvedorPBX', NULL)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 413 AND [PropertyName] = N'ServerUrl')
BEGIN
    INSERT [dbo].[ServiceDefaultProperties] VALUES (413, N'ServerUrl', N'')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (413, N'ApiKey',    N'')
END
GO

-- ── PbxTenants table ──────────────────────────────────────────────────────────
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'PbxTenants')
BEGIN
    CREATE TABLE [dbo].[PbxTenants]
    (
        [Id]             INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [PackageId]      INT NOT NULL,
        [ServiceId]      INT NOT NULL,
        [TenantCode]     NVARCHAR(50)  NOT NULL,
        [TenantName]     NVARCHAR(200) NOT NULL,
        [ExtensionStart] INT NULL,
        [ExtensionEnd]   INT NULL,
        [CreatedDate]    DATETIME NOT NULL DEFAULT GETUTCDATE(),

        CONSTRAINT [FK_PbxTenants_Packages]  FOREIGN KEY ([PackageId]) REFERENCES [dbo].[Packages]([PackageID]),
        CONSTRAINT [FK_PbxTenants_Services]  FOREIGN KEY ([ServiceId]) REFERENCES [dbo].[Services]([ServiceID]),
        CONSTRAINT [UQ_PbxTenants_Code]      UNIQUE ([TenantCode])
    )
END
GO

-- ── Quotas ────────────────────────────────────────────────────────────────────
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.Tenants')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102651, 130,  1, N'PBX.Tenants',              N'PBX Tenants',                                2, 1, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxExtensions')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102652, 130,  2, N'PBX.MaxExtensions',        N'Max Extensions per Tenant',                  2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxChannels')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102653, 130,  3, N'PBX.MaxChannels',          N'Max Channels per Tenant',                    2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxInboundChannels')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102654, 130,  4, N'PBX.MaxInboundChannels',   N'Max Inbound Channels per Tenant',             2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxOutboundChannels')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102655, 130,  5, N'PBX.MaxOutboundChannels',  N'Max Outbound Channels per Tenant',            2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxAnyChannels')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102656, 130,  6, N'PBX.MaxAnyChannels',       N'Max Any-Direction Channels per Tenant',       2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxVirtualExtensions')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102657, 130,  7, N'PBX.MaxVirtualExtensions', N'Max Virtual Extensions per Tenant',           2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxExternalAgents')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102658, 130,  8, N'PBX.MaxExternalAgents',    N'Max External Agents per Tenant',              2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxFaxChannels')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102659, 130,  9, N'PBX.MaxFaxChannels',       N'Max Fax Channels per Tenant',                 2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxIvrs')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102660, 130, 10, N'PBX.MaxIvrs',              N'Max IVRs per Tenant',                         2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxHunts')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102661, 130, 11, N'PBX.MaxHunts',             N'Max Hunt Lists per Tenant',                   2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxConferences')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102662, 130, 12, N'PBX.MaxConferences',       N'Max Conferences per Tenant',                  2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxQueues')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102663, 130, 13, N'PBX.MaxQueues',            N'Max Queues per Tenant',                       2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxDisas')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102664, 130, 14, N'PBX.MaxDisas',             N'Max DISAs per Tenant',                        2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxVoicemails')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102665, 130, 15, N'PBX.MaxVoicemails',        N'Max Voicemail Boxes per Tenant',              2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxCampaigns')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102666, 130, 16, N'PBX.MaxCampaigns',         N'Max Campaigns per Tenant',                    2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxDids')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102667, 130, 17, N'PBX.MaxDids',              N'Max DIDs per Tenant',                         2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxMediaFiles')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102668, 130, 18, N'PBX.MaxMediaFiles',        N'Max Media Files per Tenant',                  2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxConditions')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102669, 130, 19, N'PBX.MaxConditions',        N'Max Conditions per Tenant',                   2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxPagings')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102670, 130, 20, N'PBX.MaxPagings',           N'Max Paging Groups per Tenant',                2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxFlows')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102671, 130, 21, N'PBX.MaxFlows',             N'Max Flows per Tenant',                        2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxCustoms')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102672, 130, 22, N'PBX.MaxCustoms',           N'Max Custom Destinations per Tenant',          2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxFeatures')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102673, 130, 23, N'PBX.MaxFeatures',          N'Max Features per Tenant',                     2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxShortNumbers')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102674, 130, 24, N'PBX.MaxShortNumbers',      N'Max Short Numbers per Tenant',                2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxCallerIdBlacklist')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102675, 130, 25, N'PBX.MaxCallerIdBlacklist', N'Max Caller ID Blacklist Entries per Tenant',  2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxAgiScripts')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102676, 130, 26, N'PBX.MaxAgiScripts',        N'Max AGI Scripts per Tenant',                  2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxConduits')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102677, 130, 27, N'PBX.MaxConduits',          N'Max Conduits per Tenant',                     2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxPhonebooks')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102678, 130, 28, N'PBX.MaxPhonebooks',        N'Max Phonebooks per Tenant',                   2, 0, NULL, NULL)
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'PBX.MaxProvisioning')
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ServiceQuota],[ItemTypeID],[HideQuota])
    VALUES (102679, 130, 29, N'PBX.MaxProvisioning',      N'Max Provisioning Entries per Tenant',         2, 0, NULL, NULL)
GO

-- ── VoicePbxOrgs — one-to-one link between a PBX tenant and a Hosted Org ────
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VoicePbxOrgs')
BEGIN
    CREATE TABLE [dbo].[VoicePbxOrgs]
    (
        [Id]          INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [PbxTenantId] INT NOT NULL,
        [OrgItemId]   INT NOT NULL,

        CONSTRAINT [FK_VoicePbxOrgs_PbxTenants] FOREIGN KEY ([PbxTenantId]) REFERENCES [dbo].[PbxTenants]([Id]) ON DELETE CASCADE,
        CONSTRAINT [UQ_VoicePbxOrgs_TenantId]   UNIQUE ([PbxTenantId]),
        CONSTRAINT [UQ_VoicePbxOrgs_OrgItemId]  UNIQUE ([OrgItemId])
    )
END
GO

-- ── Peer role modules ─────────────────────────────────────────────────────────
IF NOT EXISTS (SELECT NULL FROM [dbo].[PeerRoleModules] WHERE [Page] = N'SpaceVoicePbxTenants' AND ([Control] IS NULL OR [Control] = N''))
BEGIN
    INSERT INTO [dbo].[PeerRoleModules] ([PeerRoleId], [Page], [Control], [AccessType])
    SELECT [Id], N'SpaceVoicePbxTenants', N'', 0 FROM [dbo].[PeerRoles]
END
GO
IF NOT EXISTS (SELECT NULL FROM [dbo].[PeerRoleModules] WHERE [Page] = N'SpaceVoicePbxTenants' AND [Control] = N'import')
BEGIN
    INSERT INTO [dbo].[PeerRoleModules] ([PeerRoleId], [Page], [Control], [AccessType])
    SELECT [Id], N'SpaceVoicePbxTenants', N'import', 0 FROM [dbo].[PeerRoles]
END
GO
";
            // Each quota's ID is 102650 plus its QuotaOrder, so PBX.MaxIvrs with order 10 gets
            // 102660. Only PBX.Tenants is a service quota (ServiceQuota 1), and existence is
            // checked by QuotaName, not by ID. Each peer role step inserts one row per PeerRoles
            // row: once with an empty Control and once with Control import, so three roles give
            // six rows on a first run. Each guard looks for any row with that page and control, so
            // roles created after the first run get no rows from a rerun.
            Execute.Sql(resourceGroupScript);
        }

        /// <summary>
        /// Down is empty, so migrating below 4711 leaves the PBX group, provider, default
        /// properties, both tables, quotas and peer role rows in place, and a later Up skips them
        /// through its existence checks.
        /// </summary>
        public override void Down()
        {
        }
    }
}
