/*
 * Adds an INCLUDE_MFA_REPORT_ALL_USERS Boolean parameter with default 'false' to the
 * SCHEDULE_TASK_USERS_MFA_REPORT task, unless it is already defined.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Security Compliance - New MFA Rules (Part 1)
    /// </summary>
    [Migration(3280, "#7339: Security Compliance - New MFA Rules (Part 1)")]
    public class Migration3280 : Migration
    {
        public override void Up()
        {
            // The five positional values rely on the table's column order because no column list
            // is given. The guard makes a rerun insert nothing.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'INCLUDE_MFA_REPORT_ALL_USERS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'INCLUDE_MFA_REPORT_ALL_USERS', 'Boolean', 'false', 11)
END
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
