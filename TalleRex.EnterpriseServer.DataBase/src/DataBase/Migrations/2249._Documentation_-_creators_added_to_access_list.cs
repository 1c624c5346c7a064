using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Migration 2249 gives each creator of a private note, password or certificate an access row
    /// for it, so creators keep seeing their own private items.
    /// </summary>
    [Migration(2249, "Documentation: creators added to access list")]
    public class Migration2249 : Migration
    {
        /// <summary>
        /// Each insert only adds rows that are missing: the LEFT JOIN finds an existing access row
        /// for the same item type, item and creator, and the WHERE keeps only rows with no match
        /// (ai.ID IS NULL). Running it again adds nothing new. Creators with ID 1 are skipped; notes
        /// are linked under type 1, passwords under type 2 and certificates under type 5.
        /// AccessStatus 2 and 99999 view hours are written for every row; SettedAccessAvailable
        /// takes the time the script runs, while CreatedDate and UpdatedDate copy the item's
        /// CreatedDate.
        /// </summary>
        public override void Up()
        {
            string sql = @"
INSERT INTO [dbo].[AccessItems]
           ([LinkedItemType],[LinkedItemId],[CreatedDate],[AccessStatus],[AccessUserId],[Comment],[UpdatedBy],[UpdatedDate],[SettedAccessAvailable],[ViewAvaialbleHours])    
SELECT 1, n.ID, n.CreatedDate, 2, CreatedBy, '', 1, n.CreatedDate, GetDate(), 99999
FROM Notes n
LEFT JOIN AccessItems ai ON ai.LinkedItemId=n.ID AND ai.LinkedItemType=1 AND ai.AccessUserId = n.CreatedBy
WHERE ai.ID IS NULL AND n.CreatedBy <>1  AND n.IsPrivate=1
GO

INSERT INTO [dbo].[AccessItems]
           ([LinkedItemType],[LinkedItemId],[CreatedDate],[AccessStatus],[AccessUserId],[Comment],[UpdatedBy],[UpdatedDate],[SettedAccessAvailable],[ViewAvaialbleHours])    
SELECT 2, n.ID, n.CreatedDate, 2, CreatedBy, '', 1, n.CreatedDate, GetDate(), 99999
FROM Passwords n
LEFT JOIN AccessItems ai ON ai.LinkedItemId=n.ID AND ai.LinkedItemType=2 AND ai.AccessUserId = n.CreatedBy
WHERE ai.ID IS NULL AND n.CreatedBy <>1 AND n.IsPrivate=1
GO

INSERT INTO [dbo].[AccessItems]
           ([LinkedItemType],[LinkedItemId],[CreatedDate],[AccessStatus],[AccessUserId],[Comment],[UpdatedBy],[UpdatedDate],[SettedAccessAvailable],[ViewAvaialbleHours])    
SELECT 5, n.ID, n.CreatedDate, 2, CreatedBy, '', 1, n.CreatedDate, GetDate(), 99999
FROM Certificates n
LEFT JOIN AccessItems ai ON ai.LinkedItemId=n.ID AND ai.LinkedItemType=5 AND ai.AccessUserId = n.CreatedBy
WHERE ai.ID IS NULL AND n.CreatedBy <>1 AND n.IsPrivate=1
GO
";
            // Each GO-separated insert runs as its own batch, so one failing does not stop the
            // others from running.
            base.Execute.Sql(sql);
        }

        /// <summary>
        /// Down is empty, so the inserted access rows stay after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
