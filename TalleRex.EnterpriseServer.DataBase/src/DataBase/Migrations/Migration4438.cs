/*
 * Adds an Archived bit column to AzureBackupsProtectedItemsSettings, guarded by a column check so
 * running the script again changes nothing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4438, "#13051: [Dashboard -> Azure Backups Dashboard]  Archive option missing from Azure Backups Dashboard (unlike Veeam Dashboard)")]
    public class Migration4438 : Migration
    {
        public override void Up()
        {
            // NOT NULL needs the DEFAULT(0) here, so existing rows receive 0 when the column is
            // added.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AzureBackupsProtectedItemsSettings' and COLUMN_NAME = 'Archived')
BEGIN
	ALTER TABLE [dbo].AzureBackupsProtectedItemsSettings ADD Archived bit NOT NULL DEFAULT(0)
END
GO
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
