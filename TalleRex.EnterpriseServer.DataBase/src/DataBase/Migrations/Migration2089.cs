/*
 * Registers the SCHEDULE_TASK_REMOVE_ARCHIVES scheduled task: its task row and handler type, two
 * Boolean parameters and the ASP.NET control that edits it.
 */
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [FluentMigrator.Migration(2089, "SCHEDULE_TASK_REMOVE_ARCHIVES")]
    public class Migration2089 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The two parameters (orders 1 and 2, both defaulting to false) are inserted only in
            // the same block as the task row, so a database that already holds the task but lacks
            // them is left as it is; the view configuration has its own guard and is added
            // whenever it is missing.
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
GO"
                );
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
