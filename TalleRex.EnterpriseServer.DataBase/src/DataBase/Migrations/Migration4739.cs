/*
 * Drops the DeviceDexEvents table, with all its rows, if the table exists. OBJECT_ID with type 'U'
 * limits the check to user tables, and Down does not recreate the table.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4739, "#14251. Drop DeviceDexEvents table (events now stored in Azure Blob Storage via IoT Hub routing)")]
    public class Migration4739 : FluentMigrator.Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF OBJECT_ID('dbo.DeviceDexEvents', 'U') IS NOT NULL
BEGIN
    DROP TABLE [dbo].[DeviceDexEvents];
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
