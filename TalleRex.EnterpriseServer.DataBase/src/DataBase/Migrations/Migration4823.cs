/*
 * Creates McpServers, whose rows belong to a Users row and are deleted with it, and
 * OrganizationMcpServers, whose rows belong to an organization user and may point at a McpServers
 * row. Most OrganizationMcpServers columns are nullable where their McpServers counterparts are
 * required or defaulted, so a row can leave any of those values unset.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4823, "#14794 MCP server data model: McpServers catalog + OrganizationMcpServers per-tenant overrides")]
	public class Migration4823 : Migration
	{
		public override void Up()
		{
			// Deleting a McpServers row sets McpServerId to NULL on rows that point to it instead
			// of removing them, while OrganizationUserID has no delete action, so a user with
			// OrganizationMcpServers rows cannot be deleted while those rows remain. The index on
			// OrganizationUserID serves lookups of one organization's rows, and each step is
			// guarded so a rerun creates only what is missing.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'McpServers')
BEGIN
    CREATE TABLE [dbo].[McpServers](
        [McpServerId] INT PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [Name] NVARCHAR(100) NOT NULL,
        [Description] NVARCHAR(1000) NULL,
        [Transport] NVARCHAR(50) NOT NULL DEFAULT('Http'),
        [Url] NVARCHAR(500) NOT NULL,
        [ServiceApiKey] NVARCHAR(MAX) NULL,
        [Enabled] BIT NOT NULL DEFAULT(1),
        [AllReadOnly] BIT NOT NULL DEFAULT(0),
        [PerUserIdentity] BIT NOT NULL DEFAULT(0),
        [AllowedTools] NTEXT NULL,
        [ReadOnlyTools] NTEXT NULL,
        [Agents] NVARCHAR(200) NULL,
        [UserID] INT NOT NULL,
        FOREIGN KEY([UserID]) REFERENCES [dbo].[Users] ([UserID]) ON DELETE CASCADE
    )
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'OrganizationMcpServers')
BEGIN
    CREATE TABLE [dbo].[OrganizationMcpServers](
        [OrganizationMcpServerId] INT PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [OrganizationUserID] INT NOT NULL,
        [McpServerId] INT NULL,
        [Name] NVARCHAR(100) NULL,
        [Description] NVARCHAR(1000) NULL,
        [Transport] NVARCHAR(50) NULL,
        [Url] NVARCHAR(500) NULL,
        [ServiceApiKey] NVARCHAR(MAX) NULL,
        [Enabled] BIT NOT NULL DEFAULT(1),
        [AllReadOnly] BIT NULL,
        [PerUserIdentity] BIT NULL,
        [AllowedTools] NTEXT NULL,
        [ReadOnlyTools] NTEXT NULL,
        [Agents] NVARCHAR(200) NULL,
        FOREIGN KEY([OrganizationUserID]) REFERENCES [dbo].[Users] ([UserID]),
        FOREIGN KEY([McpServerId]) REFERENCES [dbo].[McpServers] ([McpServerId]) ON DELETE SET NULL
    )
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_OrganizationMcpServers_OrganizationUserID')
BEGIN
    CREATE NONCLUSTERED INDEX [IX_OrganizationMcpServers_OrganizationUserID]
    ON [dbo].[OrganizationMcpServers] ([OrganizationUserID] ASC)
END
GO");
		}

		public override void Down()
		{
		}
	}
}
