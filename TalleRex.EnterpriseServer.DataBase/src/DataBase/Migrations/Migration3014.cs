/*
 * Registers a scheduled task that runs DocumentationRemoveExpiredAccessTask from the Code
 * assembly, plus its ASP.NET view configuration pointing at the empty view control. Each row is
 * inserted only when its TaskID is missing.
 */
using FluentMigrator;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3014, "Feature 2387: Scheduled Task for removing expired access")]
	public class Migration3014 : Migration
	{
		public override void Up()
		{
			// The task row lists no columns, so its three values must follow the ScheduleTasks
			// column order, while the view row names its columns explicitly.
			Execute.Sql(@"
IF NOT EXISTS(SELECT 1 FROM ScheduleTasks WHERE TaskID='SCHEDULE_TASK_DOCUMENTATION_REMOVE_EXPIRED_ACCESS')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_DOCUMENTATION_REMOVE_EXPIRED_ACCESS','TalleRex.EnterpriseServer.DocumentationRemoveExpiredAccessTask, TalleRex.EnterpriseServer.Code',1)
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_DOCUMENTATION_REMOVE_EXPIRED_ACCESS')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) VALUES ('SCHEDULE_TASK_DOCUMENTATION_REMOVE_EXPIRED_ACCESS', 'ASP_NET', 'ASP.NET', 
	'~/DesktopModules/TalleRex/ScheduleTaskControls/EmptyView.ascx');
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
