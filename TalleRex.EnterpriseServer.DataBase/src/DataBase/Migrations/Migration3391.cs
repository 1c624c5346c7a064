/*
 * Drops the GetPackageSettingsRecord stored procedure when sys.objects lists it; the existence
 * check lets the migration succeed on databases where it is already gone.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3391, "#10412: Telrivan - CYNEDEX-side settings + GetAllowedTenants endpoint")]
    public class Migration3391 : Migration
    {

        public override void Up()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageSettingsRecord')
    DROP PROCEDURE [dbo].[GetPackageSettingsRecord]
GO
");
        }

        public override void Down()
        {
        }
    }
}
