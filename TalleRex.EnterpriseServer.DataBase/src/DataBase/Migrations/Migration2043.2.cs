/*
 * Repoints Quotas and ServiceItems from item type 51 to 376 and from 52 to 377, then deletes the
 * old ServiceItemTypes rows.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;

    [Migration(2043, "Fix MsSQL 2017 ServiceItemType Issue")]
    public class Migration2043 : Migration
    {
        public override void Up()
        {
            // Both tables are repointed before the DELETE, so neither keeps a row on a removed
            // type. If the old type is already gone, its block is skipped.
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
