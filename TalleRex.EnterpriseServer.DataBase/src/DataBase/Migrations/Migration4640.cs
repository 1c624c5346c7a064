/*
 * Creates a table holding one row per protected item, keyed by ProtectedItemId, with its unit
 * type, protection status, timestamps, directory object ID, email and error text.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4640, "Add AzureBackupsProtectedItemMicrosoft365Backups table for M365 backup protection units")]
    public class Migration4640 : Migration
    {
        public override void Up()
        {
            // The existence test matches the table name in any schema. The foreign key references
            // AzureBackupsProtectedItems.Id with ON DELETE CASCADE, so deleting a protected item
            // also deletes its row here, and the primary key on the same column allows at most one
            // row per item.
            Execute.Sql("\r\nIF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItemMicrosoft365Backups')\r\nBEGIN\r\n    CREATE TABLE [dbo].[AzureBackupsProtectedItemMicrosoft365Backups](\r\n        [ProtectedItemId] [INT] NOT NULL,\r\n        [UnitType] [INT] NOT NULL,\r\n        [ProtectionStatus] [NVARCHAR](100) NULL,\r\n        [CreatedDateTime] [DATETIME] NULL,\r\n        [LastModifiedDateTime] [DATETIME] NULL,\r\n        [DirectoryObjectId] [NVARCHAR](255) NULL,\r\n        [Email] [NVARCHAR](500) NULL,\r\n        [Error] [NVARCHAR](MAX) NULL,\r\n    CONSTRAINT [PK_AzureBackupsProtectedItemMicrosoft365Backups] PRIMARY KEY CLUSTERED\r\n        (\r\n            [ProtectedItemId] ASC\r\n        ),\r\n    CONSTRAINT [FK_AzureBackupsProtectedItemMicrosoft365Backups] FOREIGN KEY([ProtectedItemId]) REFERENCES [dbo].[AzureBackupsProtectedItems] ([Id]) ON DELETE CASCADE\r\n    )\r\nEND\r\nGO\r\n");
        }

        public override void Down()
        {
        }
    }
}
