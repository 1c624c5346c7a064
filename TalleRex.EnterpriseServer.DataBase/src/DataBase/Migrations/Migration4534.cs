/*
 * Adds a nullable Name column of up to 50 characters to CreateUserRuleSharePointPermissions when
 * information_schema shows it is missing. Rows already in the table get NULL.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4534, "#13312 Active User Creation Rule Builder (Customer-Level Defaults)")]
    public class Migration4534 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleSharePointPermissions' AND COLUMN_NAME='Name')
BEGIN
	ALTER TABLE [dbo].[CreateUserRuleSharePointPermissions] ADD Name nvarchar(50) NULL;
END
GO
");
        }

        public override void Down()
        {
        }
    }

    
}
