/*
 * Adds a sixth Boolean switch, INCLUDE_EMS_COMPLIANCE_REPORT, defaulting to false, under the
 * original MFA report task ID when that parameter is absent.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3015, "#2347. EMS Compliance Report. Add new scheduler parameter.")]
    public class Migration3015 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'INCLUDE_EMS_COMPLIANCE_REPORT')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'INCLUDE_EMS_COMPLIANCE_REPORT', 'Boolean', 'false', 6)
END
GO
");
        }

        /// <summary>
        /// Down does nothing, so the parameter row stays after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
