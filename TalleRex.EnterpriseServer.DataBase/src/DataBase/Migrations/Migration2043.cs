/*
 * Retires item types 51 and 52 by moving their Quotas and ServiceItems rows to types 376 and 377,
 * then deleting the old ServiceItemTypes rows.
 */
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2043, "Fix MsSQL 2017 ServiceItemType Issue")]
    public class Migration2043 : Migration
    {
		public override void Up()
        {
			// The updates come before the delete so that no quota or service item is left
			// referring to a removed type. Once 51 is gone, its block is skipped on rerun.
			Execute.Sql(@"
IF EXISTS (SELECT * FROM dbo.ServiceItemTypes WHERE ItemTypeID = 51)
BEGIN
    UPDATE dbo.Quotas SET ItemTypeID = 376 WHERE ItemTypeID = 51;
    UPDATE dbo.ServiceItems SET ItemTypeID = 376 WHERE ItemTypeID = 51;
	DELETE FROM dbo.ServiceItemTypes WHERE ItemTypeID = '51'	
END
GO
IF EXISTS (SELECT * FROM dbo.ServiceItemTypes WHERE ItemTypeID = 52)
BEGIN
    UPDATE dbo.Quotas SET ItemTypeID = 377 WHERE ItemTypeID = 52;
    UPDATE dbo.ServiceItems SET ItemTypeID = 377 WHERE ItemTypeID = 52;
	DELETE FROM dbo.ServiceItemTypes WHERE ItemTypeID = '52'	
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
