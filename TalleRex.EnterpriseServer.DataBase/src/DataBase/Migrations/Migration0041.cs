/*
 * Registers the SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT_REPORT schedule task and its ASP.NET view
 * control. Its EMAIL_ADDRESS_TO_NOTIFY parameter is added later by Migration0042.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(41, "Cloud Agreement Report Task")]
    public class Migration0041 : Migration
    {
        public override void Up()
        {
            // Each insert is guarded by TaskID alone, so a rerun leaves existing rows as they are.
            // The task row is inserted before the view row that refers to it by TaskID.
            this.Execute.Sql(
                @"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT_REPORT', 
	'TalleRex.EnterpriseServer.SendCloudAgreementsReportTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) VALUES ('SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT_REPORT', 'ASP_NET', 'ASP.NET', 
	'~/DesktopModules/TalleRex/ScheduleTaskControls/MSCloudAgreementReportView.ascx');
END
GO
");
        }

        public override void Down()
        {
            // The registration is not removed on rollback.
            throw new NotSupportedException();
        }
    }
}
