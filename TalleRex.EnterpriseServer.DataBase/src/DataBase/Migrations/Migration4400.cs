/*
 * Inserts quota 342, OS.HardQuota, into group 1 at display position 2, unless a quota with that ID
 * already exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4400, "#10000: Blazor - Web - System Hard Quota")]
    public class Migration4400 : Migration
    {
        public override void Up()
        {
            // Later quotas in group 1 are shifted first to free position 2; for example, orders 1,
            // 2, 3 become 1, 3, 4 and the new quota takes 2.
            Execute.Sql(@"
            IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE QuotaID = 342)
            BEGIN
                
                UPDATE [dbo].[Quotas]
                SET QuotaOrder = QuotaOrder + 1
                WHERE GroupID = 1 AND QuotaOrder > 1;

               
                INSERT INTO [dbo].[Quotas] 
                    ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota], [Editor])
                VALUES 
                    (342, 1, 2, 'OS.HardQuota', 'Hard Quota', 1, 0, NULL, NULL, NULL);
            END
        ");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
