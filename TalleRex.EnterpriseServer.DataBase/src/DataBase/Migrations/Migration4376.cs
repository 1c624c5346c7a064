/*
 * Adds a nullable display-name column of up to 64 characters to the eligible groups table.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

// ReSharper disable once IdentifierTypo
[Migration(4376, "#12596: [Documentation > Privileged Access] Optimize the speed")]
public class Migration4376 : Migration
{
    public override void Up()
    {
        // The information_schema check makes the step skip a column that already exists, and
        // existing rows get NULL.
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PimEligibleEntraGroups' and COLUMN_NAME = 'GroupDisplayName')
BEGIN
	ALTER TABLE [dbo].[PimEligibleEntraGroups] ADD GroupDisplayName nvarchar(64) NULL
END
GO
                    ");
    }

    public override void Down()
    {
    }
}
