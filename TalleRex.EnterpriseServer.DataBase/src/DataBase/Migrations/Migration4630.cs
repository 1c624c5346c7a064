/*
 * Creates the DocumentIndexState table when it is absent, giving one row per user and drive item
 * with its drive and item IDs, file name, folder flag, modification and indexing times, an integer
 * status and the last error text.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4630, "Create DocumentIndexState table for SharePoint document indexing")]
    public class Migration4630 : Migration
    {
        public override void Up()
        {
            // The sys.objects check with type U lets the script run again without error; each
            // UserID must match an existing Users row, and IsFolder and IndexStatus default to 0
            // when an insert leaves them out.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DocumentIndexState]') AND type in (N'U'))
BEGIN
    CREATE TABLE [dbo].[DocumentIndexState] (
        [Id] INT IDENTITY(1,1) NOT NULL,
        [UserID] INT NOT NULL,
        [DriveId] NVARCHAR(256) NULL,
        [DriveItemId] NVARCHAR(256) NULL,
        [FileName] NVARCHAR(500) NULL,
        [IsFolder] BIT NOT NULL DEFAULT(0),
        [LastModifiedDateTime] DATETIMEOFFSET NOT NULL,
        [LastIndexedDateTime] DATETIMEOFFSET NULL,
        [IndexStatus] INT NOT NULL DEFAULT(0),
        [LastError] NVARCHAR(4000) NULL,
        CONSTRAINT [PK_DocumentIndexState] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_DocumentIndexState_Users] FOREIGN KEY ([UserID]) REFERENCES [dbo].[Users] ([UserID])
    );
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
