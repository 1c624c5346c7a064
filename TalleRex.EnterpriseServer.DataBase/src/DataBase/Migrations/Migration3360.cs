/*
 * Sets RoleID to 2 on the schedule task that calculates package disk space. No other task rows
 * change, and Down is not supported.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3360, "#10646: Reseller Role Cannot Access Calculate Spaces Disk Space Task in CP")]
	public class Migration3360 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"UPDATE ScheduleTasks
SET RoleID = 2
WHERE TaskID = 'SCHEDULE_TASK_CALCULATE_PACKAGES_DISKSPACE'");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
