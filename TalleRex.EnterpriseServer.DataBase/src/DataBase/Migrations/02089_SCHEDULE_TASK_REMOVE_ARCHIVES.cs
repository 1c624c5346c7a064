#if NETCOREAPP
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // SCHEDULE_TASK_REMOVE_ARCHIVES
    [Migration(2089, "SCHEDULE_TASK_REMOVE_ARCHIVES")]
    public class Migration2089 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_REMOVE_ARCHIVES')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 
	'TalleRex.EnterpriseServer.RemoveUsersArchivesTask, TalleRex.EnterpriseServer.Code', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 'REMOVE_EMPTY_ARCHIVES', 'Boolean', 'false', 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 'REMOVE_ARCHIVES_OLDER_THAN', 'Boolean', 'false', 2);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_REMOVE_ARCHIVES')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 'ASP_NET', 'ASP.NET', 
	'~/DesktopModules/TalleRex/ScheduleTaskControls/RemoveUsersArchivesView.ascx');
END
GO");
        }

        public override void Down()
        {
        }
    }

    // SCHEDULE_TASK_REMOVE_ARCHIVES
    [Migration(2090, "SCHEDULE_TASK_REMOVE_ARCHIVES")]
    public class Migration2090 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_REMOVE_ARCHIVES' and ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_REMOVE_ARCHIVES', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', NULL, 3);
END
GO");
        }

        public override void Down()
        {
        }
    }
}
#endif
