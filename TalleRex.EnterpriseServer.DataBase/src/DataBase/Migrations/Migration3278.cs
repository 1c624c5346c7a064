/*
 * Adds a SHOW_EXCLUDED_MFA_USERS Boolean parameter with default 'true' to the
 * SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS task, unless the task already has it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Security Compliance - Auto-Enforce MFA Changes
    /// </summary>
    [Migration(3278, "#7245: Security Compliance - Auto-Enforce MFA Changes")]
    public class Migration3278 : Migration
    {
        public override void Up()
        {
            // The INSERT lists no columns, so its five values must follow the table's column
            // order. The NOT EXISTS guard stops a rerun from adding a duplicate.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS' AND ParameterID = 'SHOW_EXCLUDED_MFA_USERS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS', 'SHOW_EXCLUDED_MFA_USERS', 'Boolean', 'true', 3)
END
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
