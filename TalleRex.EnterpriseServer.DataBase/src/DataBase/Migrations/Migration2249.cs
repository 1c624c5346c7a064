/*
 * Gives creators of private notes, passwords and certificates an AccessItems row for their own
 * item when they lack one. Creator 1 is excluded.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2249, "Documentation: creators added to access list")]
    public class Migration2249 : Migration
    {
        public override void Up()
        {
            // LinkedItemType 1, 2 and 5 pair each insert with Notes, Passwords and Certificates.
            // The LEFT JOIN with ai.ID IS NULL keeps only items whose creator has no matching row,
            // so a repeated run inserts nothing new. Creation dates are copied from the item.
            Execute.Sql(@"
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
");
        }

        /// <summary>
        /// Down always throws NotSupportedException.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
