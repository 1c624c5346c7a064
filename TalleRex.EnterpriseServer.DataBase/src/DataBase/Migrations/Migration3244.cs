/*
 * Registers a FORCE_RESET_PASSWORD Boolean parameter, default false, at position 7 for the
 * SCHEDULE_TASK_IMPORT_AZURE_AD_USERS task. It is inserted only when that task and parameter pair
 * is absent, so a rerun adds no duplicate.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3244, "#5342: Add new parameter to Import AAD Users task")]
    public class Migration3244 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_IMPORT_AZURE_AD_USERS' AND ParameterID='FORCE_RESET_PASSWORD')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_AZURE_AD_USERS', 'FORCE_RESET_PASSWORD', 'Boolean', 'false', 7);
END
GO

");
        }

        public override void Down()
        {
        }
    }
}
