/*
 * Registers the SCHEDULE_TASK_CHECK_WEBSITE_POINTERS scheduled task with its view control and two
 * parameters. Each insert is guarded by an existence check, so repeated runs add nothing twice.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3061, "Feature 2646: Sheduled task Hosted Websites")]
	public class Migration3061: Migration
    {
		/// <summary>
		/// Down is empty, so rolling back leaves the task rows in place.
		/// </summary>
		public override void Down() { }

		public override void Up()
		{
			// The task row is inserted before the view configuration and parameter rows that share
			// its TaskID. ParameterOrder puts USER_ID (default 0) first and MAIL_TO (empty
			// default) second, even though MAIL_TO is inserted first.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_CHECK_WEBSITE_POINTERS')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
    VALUES ('SCHEDULE_TASK_CHECK_WEBSITE_POINTERS', 'TalleRex.EnterpriseServer.CheckWebSitePointersTask, TalleRex.EnterpriseServer.Code', 3);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_CHECK_WEBSITE_POINTERS')
BEGIN
    INSERT INTO dbo.ScheduleTaskViewConfiguration ([TaskID], [ConfigurationID], [Environment], [Description])
    VALUES ('SCHEDULE_TASK_CHECK_WEBSITE_POINTERS', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/CheckWebSitePointers.ascx');
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CHECK_WEBSITE_POINTERS' and ParameterID='MAIL_TO')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHECK_WEBSITE_POINTERS', 'MAIL_TO', 'String', '', 2);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CHECK_WEBSITE_POINTERS' and ParameterID='USER_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHECK_WEBSITE_POINTERS', 'USER_ID', 'Int', '0', 1);
END
GO
");
		}
	}
}
