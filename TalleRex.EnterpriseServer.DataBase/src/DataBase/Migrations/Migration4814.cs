/*
 * Creates AzureApplicationGroup, named groups unique by Name, and AzureApplicationGroupMember, a
 * many-to-many link between groups and AzureApplicationCatalog rows. Because the member table
 * references the catalog, it relies on the catalog table from migration 4812, which FluentMigrator
 * applies first by its lower version number.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4814, "#14743. [Application Registration Management] App groups (global, many-to-many) + per-App-ID risk level")]
public class Migration4814 : Migration
{
	public override void Up()
	{
		// Each (GroupId, ApplicationId) pair may appear once, so adding an app to a group twice
		// fails on the unique constraint. Deleting a group or a catalog entry cascades to its
		// member rows, so no membership outlives either side. Group timestamps default to
		// sysutcdatetime() only on insert.
		Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'AzureApplicationGroup')
BEGIN
	CREATE TABLE [dbo].[AzureApplicationGroup](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[Name] [nvarchar](256) NOT NULL,
		[Description] [nvarchar](max) NULL,
		[CreatedDateUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_AzureApplicationGroup_CreatedDateUtc] DEFAULT (sysutcdatetime()),
		[UpdatedDateUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_AzureApplicationGroup_UpdatedDateUtc] DEFAULT (sysutcdatetime()),
	 CONSTRAINT [PK_AzureApplicationGroup] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[AzureApplicationGroup] ADD CONSTRAINT [UQ_AzureApplicationGroup_Name] UNIQUE ([Name])
END
GO

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'AzureApplicationGroupMember')
BEGIN
	CREATE TABLE [dbo].[AzureApplicationGroupMember](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[GroupId] [int] NOT NULL,
		[ApplicationId] [int] NOT NULL,
	 CONSTRAINT [PK_AzureApplicationGroupMember] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[AzureApplicationGroupMember] WITH CHECK ADD CONSTRAINT [FK_AzureApplicationGroupMember_AzureApplicationGroup] FOREIGN KEY([GroupId])
	REFERENCES [dbo].[AzureApplicationGroup] ([Id])
	ON DELETE CASCADE
	ALTER TABLE [dbo].[AzureApplicationGroupMember] CHECK CONSTRAINT [FK_AzureApplicationGroupMember_AzureApplicationGroup]

	ALTER TABLE [dbo].[AzureApplicationGroupMember] WITH CHECK ADD CONSTRAINT [FK_AzureApplicationGroupMember_AzureApplicationCatalog] FOREIGN KEY([ApplicationId])
	REFERENCES [dbo].[AzureApplicationCatalog] ([Id])
	ON DELETE CASCADE
	ALTER TABLE [dbo].[AzureApplicationGroupMember] CHECK CONSTRAINT [FK_AzureApplicationGroupMember_AzureApplicationCatalog]

	ALTER TABLE [dbo].[AzureApplicationGroupMember] ADD CONSTRAINT [UQ_AzureApplicationGroupMember_Group_App] UNIQUE ([GroupId], [ApplicationId])
END
GO");
	}

	/// <summary>
	/// Down is empty, so rolling back keeps the group tables and their rows.
	/// </summary>
	public override void Down()
	{
	}
}
