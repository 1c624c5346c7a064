/*
 * Extends the PAM request tables and adds a PIM table in one SQL script that FluentMigrator runs
 * when migrating up. No rollback is provided.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending order of this version number and records each
    /// one once it has been applied.
    /// </summary>
    [Migration(4070, "#10588: Include PIM features to PAM process")]
    public class Migration4070 : Migration
    {
        public override void Up()
        {
            // Each step checks the schema first, so a rerun skips whatever already exists. The new
            // bit columns are NOT NULL with default 1, so existing rows get 1. Deleting a
            // ServiceItems row cascades to its PimAuthorizationRequiredItems rows.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PamRequestEntraRoles' AND COLUMN_NAME='RequiredAuthenticationHistory')
BEGIN
	ALTER TABLE PamRequestEntraRoles ADD RequiredAuthenticationHistory bit NOT NULL Default (1)
END
GO
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PamRequestEntraGroups' AND COLUMN_NAME='RequiredAuthenticationHistory')
BEGIN
	ALTER TABLE PamRequestEntraGroups ADD RequiredAuthenticationHistory bit NOT NULL Default (1)
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PimAuthorizationRequiredItems')
BEGIN
	CREATE TABLE [dbo].[PimAuthorizationRequiredItems](
		[Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[OrgItemId] [int] NOT NULL,
		[AccessItemId] [nvarchar](36) NOT NULL,
		[AccessItemType] int NOT NULL
	)
	ALTER TABLE [dbo].[PimAuthorizationRequiredItems] WITH CHECK ADD  CONSTRAINT [FK_PimAuthorizationRequiredItems_ServiceItems] FOREIGN KEY([OrgItemId])
	REFERENCES [dbo].[ServiceItems] ([ItemId])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[PimAuthorizationRequiredItems] CHECK CONSTRAINT [FK_PimAuthorizationRequiredItems_ServiceItems]

END
GO
");
        }

        public override void Down() => throw new NotImplementedException();
    }
}
