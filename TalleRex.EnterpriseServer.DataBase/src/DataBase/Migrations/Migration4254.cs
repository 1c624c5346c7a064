/*
 * Registers two parameters for the SCHEDULE_TASK_USERS_MFA_REPORT task: an integer ORGANIZATION_ID
 * defaulting to '0', and a boolean REMOVE_SCHEDULE_AFTER_EXECUTION defaulting to 'false'.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4254, "#11932. Security Compliance Report - One Time Schedule Tasks ")]
	public class Migration4254 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Each insert runs only when its task and parameter pair is absent. The inserts name
            // no columns, so their five values must follow the table's column order.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'ORGANIZATION_ID')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'ORGANIZATION_ID', 'Integer', '0', 13)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'REMOVE_SCHEDULE_AFTER_EXECUTION')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'REMOVE_SCHEDULE_AFTER_EXECUTION', 'Boolean', 'false', 14)
END
GO");
		}

        public override void Down()
        {
            throw new NotSupportedException();
        }
	}
}
