/*
 * Up adds a nullable integer MinimumQuantity column to SkillCertifications. The column is only
 * added when it is absent, and Down does nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4547, "Add MinimumQuantity column to SkillCertifications table")]
    public class Migration4547 : Migration
    {
        public override void Up()
        {
            // The existence check matches on table name alone, in any schema. The new column has
            // no default, so existing rows read NULL.
            Execute.Sql(@"
-- Add MinimumQuantity column to SkillCertifications table
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SkillCertifications' AND COLUMN_NAME = 'MinimumQuantity')
BEGIN
    ALTER TABLE [dbo].[SkillCertifications] ADD [MinimumQuantity] INT NULL
END
GO
");
        }

        public override void Down()
        {
            
        }
    }
}
