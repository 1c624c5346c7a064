/*
 * Adds a nullable SettingType NVARCHAR(255) column to dbo.IntuneSettingsCatalog if sys.columns
 * does not list it yet. Existing catalog rows get NULL.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4535, "Add RootDefinitionId to IntuneSettingsCatalog for hierarchical settings")]
    public class Migration4535 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE Name = N'SettingType' AND Object_ID = Object_ID(N'dbo.IntuneSettingsCatalog'))
BEGIN
    ALTER TABLE dbo.IntuneSettingsCatalog ADD SettingType NVARCHAR(255) NULL;
END
GO
");
        }

        public override void Down()
        {
        }
    }

    
}
