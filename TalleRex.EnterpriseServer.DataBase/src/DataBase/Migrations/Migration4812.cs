/*
 * Creates two tables. AzureApplicationCatalog holds one row per distinct AppId, enforced by a
 * unique constraint. AzureApplicationTenantLink holds one row per catalog entry and
 * ExchangeOrganizations item, with that organization's permissions, consent decision and sign-in
 * data for the app. The link table references the catalog by its identity Id, not by AppId, so the
 * catalog block must run first. Deleting a catalog row or an organization cascades to its links.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4812, "#14746. [Application Registration Management] Master App catalog (dedup by App ID) + per-tenant app-link records. Consolidated: catalog carries risk (#14743) + hygiene (#14762) + publisher (#14765); link carries decision-stamp (#14754) + consent-audit (#14763) + sign-in/dormancy (#14764) + requested-permissions.")]
public class Migration4812 : Migration
{
	/// <summary>
	/// Each table block is guarded by IF NOT EXISTS on the table name, so a rerun skips it
	/// entirely, constraints included, and an existing table of that name keeps whatever columns it
	/// has. In the link table, Status defaults to 1; AdminConsented, IsThirdParty,
	/// HasAllPrincipalsGrant, SignInActivityKnown and RequiresAdminConsent default to 0;
	/// FirstSeenUtc and LastSeenUtc default to sysutcdatetime(). The unique (ApplicationId, ItemId)
	/// pair makes a second insert for the same app and organization fail, so writers have to update
	/// the existing row.
	/// </summary>
	public override void Up()
	{
		// In the catalog, flag columns such as IsMultiTenant, HasInsecureRedirectUri and
		// IsPublisherVerified are NOT NULL with default 0, and CreatedDateUtc and UpdatedDateUtc
		// default to sysutcdatetime(), so inserts may omit them. A default applies only on insert,
		// so writers must set UpdatedDateUtc themselves on update. OwnersJson, RedirectUrisJson
		// and the link table's permission JSON columns are plain nvarchar(max) text with no format
		// check, and AccountEnabled and LastSignInDateUtc stay nullable so an unknown value can
		// remain NULL.
		Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'AzureApplicationCatalog')
BEGIN
	CREATE TABLE [dbo].[AzureApplicationCatalog](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[AppId] [nvarchar](64) NOT NULL,
		[DisplayName] [nvarchar](512) NOT NULL,
		[Publisher] [nvarchar](512) NULL,
		[HomePageUrl] [nvarchar](2048) NULL,
		[SignInAudience] [nvarchar](64) NULL,
		[IsMultiTenant] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationCatalog_IsMultiTenant] DEFAULT (0),
		[CreatedDateUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_AzureApplicationCatalog_CreatedDateUtc] DEFAULT (sysutcdatetime()),
		[UpdatedDateUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_AzureApplicationCatalog_UpdatedDateUtc] DEFAULT (sysutcdatetime()),
		[RiskLevel] [tinyint] NULL,
		[AppCreatedDateUtc] [datetime2](7) NULL,
		[OwnerCount] [int] NULL,
		[OwnersJson] [nvarchar](max) NULL,
		[RedirectUrisJson] [nvarchar](max) NULL,
		[HasInsecureRedirectUri] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationCatalog_HasInsecureRedirectUri] DEFAULT (0),
		[ImplicitAccessTokenIssuanceEnabled] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationCatalog_ImplicitAccessTokenIssuanceEnabled] DEFAULT (0),
		[ImplicitIdTokenIssuanceEnabled] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationCatalog_ImplicitIdTokenIssuanceEnabled] DEFAULT (0),
		[IsFallbackPublicClient] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationCatalog_IsFallbackPublicClient] DEFAULT (0),
		[MaxCredentialLifetimeDays] [int] NULL,
		[PublisherDomain] [nvarchar](256) NULL,
		[IsPublisherVerified] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationCatalog_IsPublisherVerified] DEFAULT (0),
	 CONSTRAINT [PK_AzureApplicationCatalog] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[AzureApplicationCatalog] ADD CONSTRAINT [UQ_AzureApplicationCatalog_AppId] UNIQUE ([AppId])
END
GO

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'AzureApplicationTenantLink')
BEGIN
	CREATE TABLE [dbo].[AzureApplicationTenantLink](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ApplicationId] [int] NOT NULL,
		[ItemId] [int] NOT NULL,
		[ResourceType] [tinyint] NOT NULL,
		[ConfiguredPermissions] [nvarchar](max) NULL,
		[GrantedPermissions] [nvarchar](max) NULL,
		[AdminConsented] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationTenantLink_AdminConsented] DEFAULT (0),
		[EarliestCredentialExpirationUtc] [datetime2](7) NULL,
		[InternalNotes] [nvarchar](max) NULL,
		[Status] [tinyint] NOT NULL CONSTRAINT [DF_AzureApplicationTenantLink_Status] DEFAULT (1),
		[Justification] [nvarchar](max) NULL,
		[FirstSeenUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_AzureApplicationTenantLink_FirstSeenUtc] DEFAULT (sysutcdatetime()),
		[LastSeenUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_AzureApplicationTenantLink_LastSeenUtc] DEFAULT (sysutcdatetime()),
		[LastConsentDecision] [tinyint] NULL,
		[LastConsentDecidedByUserId] [int] NULL,
		[LastConsentDecidedDateUtc] [datetime2](7) NULL,
		[LastConsentDecisionComment] [nvarchar](max) NULL,
		[LastConsentRequestId] [int] NULL,
		[ConsentRiskLevel] [tinyint] NULL,
		[HighRiskPermissionsJson] [nvarchar](max) NULL,
		[IsThirdParty] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationTenantLink_IsThirdParty] DEFAULT (0),
		[AppOwnerOrganizationId] [nvarchar](64) NULL,
		[AccountEnabled] [bit] NULL,
		[HasAllPrincipalsGrant] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationTenantLink_HasAllPrincipalsGrant] DEFAULT (0),
		[LastSignInDateUtc] [datetime2](7) NULL,
		[SignInActivityKnown] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationTenantLink_SignInActivityKnown] DEFAULT (0),
		[RequestedPermissionsJson] [nvarchar](max) NULL,
		[RequiresAdminConsent] [bit] NOT NULL CONSTRAINT [DF_AzureApplicationTenantLink_RequiresAdminConsent] DEFAULT (0),
	 CONSTRAINT [PK_AzureApplicationTenantLink] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[AzureApplicationTenantLink] WITH CHECK ADD CONSTRAINT [FK_AzureApplicationTenantLink_AzureApplicationCatalog] FOREIGN KEY([ApplicationId])
	REFERENCES [dbo].[AzureApplicationCatalog] ([Id])
	ON DELETE CASCADE
	ALTER TABLE [dbo].[AzureApplicationTenantLink] CHECK CONSTRAINT [FK_AzureApplicationTenantLink_AzureApplicationCatalog]

	ALTER TABLE [dbo].[AzureApplicationTenantLink] WITH CHECK ADD CONSTRAINT [FK_AzureApplicationTenantLink_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE
	ALTER TABLE [dbo].[AzureApplicationTenantLink] CHECK CONSTRAINT [FK_AzureApplicationTenantLink_ExchangeOrganizations]

	ALTER TABLE [dbo].[AzureApplicationTenantLink] ADD CONSTRAINT [UQ_AzureApplicationTenantLink_App_Item] UNIQUE ([ApplicationId], [ItemId])
END
GO");
	}

	/// <summary>
	/// Down is empty, so rolling back leaves both tables and their data in place.
	/// </summary>
	public override void Down()
	{
	}
}
