/*
 * Adds an IsUserMailbox flag to ExchangeAccounts and registers the scheduled task that syncs
 * Exchange Online user mailboxes.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3367, "#10847: Exchange online user mailboxes sync")]
public class Migration3367 : Migration
{
	public override void Up()
	{
		// NOT NULL DEFAULT(0) fills every existing account with 0, so no row is left NULL.
		// TaskType is an assembly-qualified name in the form "type, assembly", which must match
		// the task class for the scheduler to load it. Each step checks for existing data first,
		// so reruns are harmless.
		Execute.Sql(
			"""

			IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'IsUserMailbox' AND [object_id] = OBJECT_ID(N'ExchangeAccounts'))
			BEGIN
			    ALTER TABLE [dbo].[ExchangeAccounts] ADD [IsUserMailbox] BIT NOT NULL DEFAULT(0);
			END
			GO

			IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_EXCHANGEONLINE_USERMAILBOXES_SYNC')
			BEGIN
			    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
			    VALUES ('SCHEDULE_TASK_EXCHANGEONLINE_USERMAILBOXES_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.ExchangeOnlineUserMailboxesSyncTask, TalleRex.EnterpriseServer.Code', 1);
			    
			END
			GO

			""");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
