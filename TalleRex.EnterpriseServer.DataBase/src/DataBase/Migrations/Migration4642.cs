/*
 * Widens the Platform column of dbo.IntuneSettingsCatalog to NVARCHAR(100); the ALTER has no guard
 * and makes the column nullable whatever it was before.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4642, "Widen IntuneSettingsCatalog.Platform column from NVARCHAR(25) to NVARCHAR(100)")]
    public class Migration4642 : Migration
    {
        public override void Up()
        {
            Execute.Sql("ALTER TABLE [dbo].[IntuneSettingsCatalog]\r\nALTER COLUMN [Platform] NVARCHAR(100) NULL;");
        }

        public override void Down()
        {
        }
    }
}
