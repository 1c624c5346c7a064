/*
 * Adds a nullable RootDefinitionId NVARCHAR(255) column to dbo.IntuneSettingsCatalog when
 * sys.columns shows it is missing. Existing catalog rows get NULL, and a rerun changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4532, "Add RootDefinitionId to IntuneSettingsCatalog for hierarchical settings")]
    public class Migration4532 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE Name = N'RootDefinitionId' AND Object_ID = Object_ID(N'dbo.IntuneSettingsCatalog'))
BEGIN
    ALTER TABLE dbo.IntuneSettingsCatalog ADD RootDefinitionId NVARCHAR(255) NULL;
END
GO
");
        }

        public override void Down()
        {
        }
    }

    
}
