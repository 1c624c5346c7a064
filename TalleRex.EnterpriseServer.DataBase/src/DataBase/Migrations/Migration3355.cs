/*
 * Renames the int data type to Integer on every schedule task parameter. It also adds PACKAGE_ID
 * and USER_ID integer parameters to the database backup task when they are absent. Down is not
 * supported.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3355, "#10042: Schedule Task - From Int to Ingeger Parameters, Repair Backup database")]
	public class Migration3355 : Migration
	{
		public override void Up()
		{
			// The inserts give no column list, so their five values follow the table's column
			// order. Each IF NOT EXISTS keeps a rerun from adding the same parameter twice.
			Execute.Sql(@"
UPDATE [dbo].[ScheduleTaskParameters]
SET DataTypeID = 'Integer'
WHERE DataTypeID = 'int'

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = 'SCHEDULE_TASK_BACKUP_DATABASE' AND [ParameterID] = 'PACKAGE_ID' )
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
    VALUES ('SCHEDULE_TASK_BACKUP_DATABASE', 'PACKAGE_ID', 'Integer', '', 6);
END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = 'SCHEDULE_TASK_BACKUP_DATABASE' AND [ParameterID] = 'USER_ID' )
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
    VALUES ('SCHEDULE_TASK_BACKUP_DATABASE', 'USER_ID', 'Integer', '', 7);
END
            ");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
