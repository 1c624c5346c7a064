/*
 * Creates table dbo.SharepointOnlineMappedDrives, holding an identity Id, a required OrgItemId
 * that references ExchangeOrganizations.ItemId, a site URL, a list GUID and a one-character drive
 * letter. The sys.tables check skips creation when a table with that name already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3323, "#5671: Cloud Folders based on Sharepoint Online")]
    public class Migration3323 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'SharepointOnlineMappedDrives')
BEGIN
	CREATE TABLE [dbo].[SharepointOnlineMappedDrives](
		[Id] int NOT NULL PRIMARY KEY IDENTITY(1,1), 
		[OrgItemId] int NOT NULL,
		[SiteUrl] nvarchar(512),
		[ListId] uniqueidentifier,
		[DriveLetter] nvarchar(1),
		FOREIGN KEY (OrgItemId)  REFERENCES [dbo].[ExchangeOrganizations] ([ItemId]),
	)
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
