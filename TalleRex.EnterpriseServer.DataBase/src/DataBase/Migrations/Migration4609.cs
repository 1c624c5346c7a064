/*
 * Creates three tables: an app catalogue that may be tied to an organization, a per-organization
 * assignment row holding two GUIDs, and a link from that row to accounts. Each table is created
 * only when no table of that name exists. They are created in dependency order, because each later
 * table references the one before it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4609, "User Story 13596: [Organization / Intune] Automated Intune Application Assignment for Active Users")]
	public class Migration4609 : Migration
	{
		public override void Up()
		{
			// The composite primary key allows each account only once per assignment row. Deleting
			// an assignment row or an account cascades to these links, while an app or
			// organization that still has dependent rows cannot be deleted.
			this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneApps')
BEGIN
	CREATE TABLE [dbo].IntuneApps(
		[Id] [INT] IDENTITY(1,1) NOT NULL,
		[Name] [NVARCHAR](512) NOT NULL,
		[OrgItemId] Int,
		[Os] Int NOT NULL,
		[Type] Int NOT NULL,
		[Description] [NVARCHAR](MAX) NOT NULL,
		Publisher [NVARCHAR](256) NOT NULL,
		[Config] [NVARCHAR](MAX) NOT NULL,
		IsFeatured Bit,
		InformationUrl [NVARCHAR](256),
		PrivacyInformationUrl [NVARCHAR](256),
		Developer [NVARCHAR](256),
		[Owner] [NVARCHAR](256),
		[Notes] [NVARCHAR](MAX),
		IsDeleted Bit NOT NULL,
		IsUpdated Bit NOT NULL,
	CONSTRAINT [PK_IntuneApps] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		),
	CONSTRAINT [FK_IntuneApps_Organizations] FOREIGN KEY([OrgItemId]) REFERENCES [dbo].[ExchangeOrganizations] ([ItemID]) ON DELETE NO ACTION
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneAppsOrgs')
BEGIN
	CREATE TABLE [dbo].IntuneAppsOrgs(
		[Id] [INT] IDENTITY(1,1) NOT NULL,
		OrgItemId [Int] NOT NULL,
		IntuneAppId [Int] NOT NULL,
		AppId UNIQUEIDENTIFIER NOT NULL,
		AssignedGroupId UNIQUEIDENTIFIER NOT NULL,
	 CONSTRAINT [PK_IntuneAppsOrgs] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		),
	CONSTRAINT [FK_IntuneAppsOrgs_IntuneApps] FOREIGN KEY([IntuneAppId]) REFERENCES [dbo].IntuneApps ([Id]) ON DELETE NO ACTION,
	CONSTRAINT [FK_IntuneAppsOrgs_Organizations] FOREIGN KEY([OrgItemId]) REFERENCES [dbo].[ExchangeOrganizations] ([ItemID]) ON DELETE NO ACTION
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneAppsOrgsAccounts')
BEGIN
CREATE TABLE [dbo].IntuneAppsOrgsAccounts(
	[IntuneAppsOrgsId] [INT] NOT NULL,
	[AccountId] [INT] NOT NULL,
 CONSTRAINT [PK_IntuneAppsOrgsAccounts] PRIMARY KEY CLUSTERED 
	(
		[IntuneAppsOrgsId] ASC,
		[AccountId] ASC
	),
	CONSTRAINT [FK_IntuneAppsOrgsAccounts_IntuneAppsOrgs] FOREIGN KEY([IntuneAppsOrgsId]) REFERENCES [dbo].IntuneAppsOrgs ([Id]) ON DELETE CASCADE,
	CONSTRAINT [FK_IntuneAppsOrgsAccounts_ExchangeAccounts] FOREIGN KEY([AccountId]) REFERENCES [dbo].[ExchangeAccounts] ([AccountID]) ON DELETE CASCADE,
)
END
GO
");
		}

		/// <summary>
		/// No reverse steps are defined, so the three tables remain after migrating down.
		/// </summary>
		public override void Down()
		{
		}
	}
}
