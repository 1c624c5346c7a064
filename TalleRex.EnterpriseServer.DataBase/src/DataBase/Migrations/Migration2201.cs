/*
 * Drops the UpdateDeviceOrganizationLocationId stored procedure only when sys.objects lists it, so
 * the step does nothing on databases without it.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(2201, "#1549: Remove UpdateDeviceOrganizationLocationId procedure")]
    public class Migration2201 : FluentMigrator.Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'UpdateDeviceOrganizationLocationId')
DROP PROCEDURE UpdateDeviceOrganizationLocationId
GO");
        }

        public override void Down()
        {
        }
    }
}
