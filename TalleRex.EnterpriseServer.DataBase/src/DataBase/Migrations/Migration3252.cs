/*
 * Adds red, orange and yellow severity threshold parameters, at orders 11 to 13, to the
 * SCHEDULE_TASK_USERS_MFA_REPORT task, each inserted only when absent.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3252, "#5767. Security Compliance Scheduler - Security Recommendations Severity.")]
    public class Migration3252 : Migration
    {
        public override void Up()
        {
            // Each threshold is stored with data type 'string' and default '0'. The INSERT names
            // no columns, so its values follow the TaskID, ParameterID, DataTypeID, DefaultValue,
            // ParameterOrder order used by the inserts that list columns, and the table's columns
            // must be defined in that order.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'SECURITY_RECOMMENDATIONS_SEVERITY_RED_THRESHOLD')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'SECURITY_RECOMMENDATIONS_SEVERITY_RED_THRESHOLD', 'string', '0', 11)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'SECURITY_RECOMMENDATIONS_SEVERITY_ORANGE_THRESHOLD')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'SECURITY_RECOMMENDATIONS_SEVERITY_ORANGE_THRESHOLD', 'string', '0', 12)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'SECURITY_RECOMMENDATIONS_SEVERITY_YELLOW_THRESHOLD')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'SECURITY_RECOMMENDATIONS_SEVERITY_YELLOW_THRESHOLD', 'string', '0', 13)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
