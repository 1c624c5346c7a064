/*
 * Adds a Boolean TEST_MODE parameter at order 4, with default 'true', to the
 * SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE task. The insert runs only when that task has no
 * TEST_MODE row yet, and Down leaves the row in place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4028, "#10870. Azure App Expiration task test mode")]
public class Migration4028 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE' AND ParameterID='TEST_MODE')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE', 'TEST_MODE', 'Boolean', 'true', 4);
END
GO");
    }

    public override void Down()
    {
    }
}
