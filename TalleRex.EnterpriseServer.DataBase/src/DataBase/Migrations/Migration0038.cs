/*
 * Adds an INITIATOR_EMAIL string parameter, with no default and order 6, to the task that imports
 * Azure AD users, unless that task already has it, so a rerun inserts nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(38, "New parameter for Import AAD Users task")]
public class Migration0038 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_IMPORT_AZURE_AD_USERS' AND ParameterID='INITIATOR_EMAIL')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_AZURE_AD_USERS', 'INITIATOR_EMAIL', 'String', null, 6);
END
GO
                ");
    }

    public override void Down()
    {
    }
}
