/*
 * Renames setting rows from IncludeInEmployeeReport to ShowOnEmployeeSLAReports. A row that
 * matches on either its SettingsName or its PropertyName gets both columns set to the new name.
 */
using FluentMigrator;
using FluentMigrator.Expressions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4268, "#11439: Update user settings. Rename setting 'IncludeInEmployeeReport' to 'ShowOnEmployeeSLAReports'")]
    public class Migration4268 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE [dbo].[UserSettings]
SET SettingsName = 'ShowOnEmployeeSLAReports', PropertyName = 'ShowOnEmployeeSLAReports'
WHERE SettingsName = 'IncludeInEmployeeReport' OR PropertyName = 'IncludeInEmployeeReport'
");
        }

        public override void Down()
        {
        }
    }
}
