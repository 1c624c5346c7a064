/*
 * Inserts quota 339, Web.WebsiteRestart, at QuotaOrder 23 of group 2, after first shifting quotas
 * with orders 23 to 38 up by one to free that slot.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3322, "#7226. Add Restart website quota")]
    public class Migration3322 : Migration
    {
        public override void Up()
        {
            // The loop counts down from 38 so each row moves into a slot already vacated; counting
            // up would move the row from 23 to 24 and then again to 25. The shift ignores GroupID
            // and sits outside the guard, so it runs on every execution.
            Execute.Sql(@"
DECLARE @Order INT
SET @Order = 38
WHILE (@Order >= 23)
BEGIN
	UPDATE [dbo].[Quotas]
	SET QuotaOrder = @Order + 1
	WHERE QuotaOrder = @Order

	SET @Order = @Order - 1
END

IF NOT EXISTS (SELECT * FROM dbo.Quotas WHERE QuotaID=339 AND QuotaName='Web.WebsiteRestart')
BEGIN
	INSERT INTO dbo.Quotas (QuotaID, GroupID, QuotaOrder, QuotaName, QuotaDescription, QuotaTypeID, ServiceQuota, ItemTypeID, HideQuota, Editor) 
	VALUES (339, 2, 23, 'Web.WebsiteRestart', 'Stop, Start, Restart Website', 1, 0, NULL, NULL, NULL);
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
