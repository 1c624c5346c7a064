/*
 * Adds a fifth Boolean switch, defaulting to false, to the EMS compliance task's parameters, and
 * skips the insert when it already exists.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3012, "#2393. EMS Compliance Monitoring Report. Add ability to generate Devices not Joined To azure AD Report.")]
	public class Migration3012 : Migration
	{
		public override void Up()
		{
			// Order value 5 follows the values 2 to 4 set by migration 3011, and the row stays
			// under the original MFA task ID.
			Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'INCLUDE_NOT_JOINED_OF_AZURE_AD_REPORT')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'INCLUDE_NOT_JOINED_OF_AZURE_AD_REPORT', 'Boolean', 'false', 5)
END
GO");
		}

		public override void Down()
		{
		}
	}
}
