/*
 * Adds the Boolean INCLUDE_AI_SECURITY_ANALYSIS parameter, default false at order 15, to the
 * SCHEDULE_TASK_USERS_MFA_REPORT task unless that pair already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(5013, "#14436 Security Compliance Report task: Include AI Security Analysis parameter")]
public class Migration5013 : Migration
{
	public override void Up()
	{
		// The INSERT lists no columns, so its five values must follow the table's column order.
		Execute.Sql("IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'INCLUDE_AI_SECURITY_ANALYSIS')\r\n" +
			"BEGIN\r\n" +
			"\tINSERT INTO [dbo].[ScheduleTaskParameters]\r\n" +
			"\tVALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'INCLUDE_AI_SECURITY_ANALYSIS', 'Boolean', 'false', 15)\r\n" +
			"END\r\n" +
			"GO");
	}

	public override void Down() => throw new System.NotSupportedException();
}
