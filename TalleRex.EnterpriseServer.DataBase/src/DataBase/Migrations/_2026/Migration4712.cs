/*
 * Adds a nullable integer RenvedorObjectId column to PbxTenants only when sys.columns shows the
 * table lacks it, so existing rows get NULL, a rerun changes nothing, and Down removes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4712, "Add RenvedorObjectId column to PbxTenants")]
    public class Migration4712 : Migration
    {
        public override void Up()
        {
            const string script = @"
IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE object_id = OBJECT_ID(N'[dbo].[PbxTenants]')
      AND name = N'RenvedorObjectId')
BEGIN
    ALTER TABLE [dbo].[PbxTenants]
    ADD [RenvedorObjectId] INT NULL
END
";
            Execute.Sql(script);
        }

        public override void Down()
        {
        }
    }
}
