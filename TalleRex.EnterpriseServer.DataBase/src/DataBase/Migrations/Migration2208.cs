/*
 * Registers the RDS local admins report as a scheduled task: a task row naming its handler by
 * assembly-qualified type name, EMAIL and SUBJECT parameters, and the ASP.NET control path for its
 * view configuration. Each insert block runs only when the task has no matching rows yet.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;

    [Migration(2208, "RDS Local Admins Report Scheduled Task")]
    public class Migration2208 : Migration
    {
        public override void Up()
        {
            // The parameter check looks at the task as a whole, so if any parameter already exists
            // for it, neither EMAIL nor SUBJECT is added. EMAIL gets a NULL default and SUBJECT an
            // empty one.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_RDS_LOCAL_ADMINS_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_RDS_LOCAL_ADMINS_REPORT', 'TalleRex.EnterpriseServer.RDSLocalAdminsReportTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_RDS_LOCAL_ADMINS_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_RDS_LOCAL_ADMINS_REPORT', 'EMAIL', 'String', NULL, 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_RDS_LOCAL_ADMINS_REPORT', 'SUBJECT', 'String', '', 2);
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_RDS_LOCAL_ADMINS_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) 
	VALUES ('SCHEDULE_TASK_RDS_LOCAL_ADMINS_REPORT', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/RDSLocalAdminsReport.ascx');
END
GO
");
        }

		public override void Down()
		{
		}
	}
}
