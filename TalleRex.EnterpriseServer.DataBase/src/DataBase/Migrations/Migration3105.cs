/*
 * Registers the SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS scheduled task with three rows: its
 * implementing type, the ASP.NET control for its settings, and an EMAIL_ADDRESS_TO_NOTIFY string
 * parameter that defaults to empty.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3105L, "#3119: Auto-Enforce MFA on Users.")]
    public class Migration3105 : Migration
    {
        public override void Up()
        {
            // Each insert is guarded by NOT EXISTS on the task id, so a rerun adds no duplicates.
            // The VALUES lists rely on the tables' column order. The second value is an
            // assembly-qualified type name, so renaming the class or assembly requires changing
            // this row.
            this.Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS', 'TalleRex.EnterpriseServer.AutoEnforceMfaOnUsersTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskViewConfiguration WHERE TaskId='SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS')
BEGIN
	INSERT INTO ScheduleTaskViewConfiguration
	VALUES('SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/AutoEnforceMfaOnUsersTaskView.ascx')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS' AND ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1)
END
");
        }

        /// <summary>
        /// No rollback: Down throws NotSupportedException.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
