/*
 * Adds a nullable NVARCHAR(100) DefaultValue column to dbo.IntuneSettingsCatalog only when
 * sys.columns shows none there, so rerunning Up changes nothing; existing rows get NULL, and Down
 * refuses any rollback.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4655, "Add DefaultValue column to IntuneSettingsCatalog")]
    public class Migration4655 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE Name = N'DefaultValue' AND Object_ID = Object_ID(N'dbo.IntuneSettingsCatalog'))
BEGIN
    ALTER TABLE dbo.IntuneSettingsCatalog ADD DefaultValue NVARCHAR(100) NULL;
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
