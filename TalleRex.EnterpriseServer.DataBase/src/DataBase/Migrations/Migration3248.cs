/*
 * Adds two Boolean report switches, both false by default, at orders 9 and 10 to the
 * SCHEDULE_TASK_USERS_MFA_REPORT task. Each has its own existence check, so one can be added while
 * the other already exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3248, "#5485: EMS Scheduler - Security Recommendations")]
    public class Migration3248 : Migration
    {
        public override void Up()
        {
            // The INSERT lists no columns, so its five values fill the table's columns in their
            // defined order and must match that order.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'INCLUDE_SECURITY_RECOMMENDATIONS_REPORT')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'INCLUDE_SECURITY_RECOMMENDATIONS_REPORT', 'Boolean', 'false', 9)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'INCLUDE_INCIDENTS_REPORT')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'INCLUDE_INCIDENTS_REPORT', 'Boolean', 'false', 10)
END
GO


");
        }

        public override void Down()
        {
        }
    }
}
