/*
 * Lets CheckInHistory refer to deleted peers. It adds a nullable DeletedEditorId column, then a
 * foreign key from that column to DeletedPeers.Id, then backfills existing rows. The column batch
 * must run first because the key and the update both use the column.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4526, "[#13428] Add DeletedEditorId to CheckInHistory for supporting deleted peers")]
    public class Migration4526 : Migration
    {
        /// <summary>
        /// Example of the backfill: take a row with EditorId 42, no Users row with UserID 42, and a
        /// DeletedPeers row with Id 7 and PeerId 42. That row ends with DeletedEditorId 7 and
        /// EditorId NULL. Rows whose editor is still in Users stay unchanged.
        /// </summary>
        public override void Up()
        {
            // Add DeletedEditorId column to CheckInHistory table
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'CheckInHistory') AND name = 'DeletedEditorId')
BEGIN
    ALTER TABLE [dbo].[CheckInHistory] ADD [DeletedEditorId] INT NULL;
END
");

            // Add foreign key constraint
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = 'FK_CheckInHistory_DeletedEditorId_DeletedPeers_Id')
BEGIN
    ALTER TABLE [dbo].[CheckInHistory] 
    ADD CONSTRAINT [FK_CheckInHistory_DeletedEditorId_DeletedPeers_Id] 
    FOREIGN KEY ([DeletedEditorId]) REFERENCES [dbo].[DeletedPeers] ([Id]);
END
");

            // Migrate existing CheckInHistory records that reference deleted peers
            Execute.Sql(@"
-- Handle existing CheckInHistory records that reference deleted peers
UPDATE ch
SET ch.DeletedEditorId = dp.Id,
    ch.EditorId = NULL
FROM [dbo].[CheckInHistory] ch
INNER JOIN [dbo].[DeletedPeers] dp ON ch.EditorId = dp.PeerId
WHERE ch.EditorId IS NOT NULL 
  AND NOT EXISTS (SELECT 1 FROM [dbo].[Users] u WHERE u.UserID = ch.EditorId);
");
        }

        public override void Down()
        {
        }
    }
    
}
