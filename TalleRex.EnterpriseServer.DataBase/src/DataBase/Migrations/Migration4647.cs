/*
 * Registers the SCHEDULE_TASK_ORG_USER_DEFERRED_ON_OFF scheduled task, naming its .NET type as
 * "Type, Assembly", with ACCOUNT_ID, ACTIVATE and DATA parameters. It then widens
 * ScheduleParameters.ParameterValue to NVARCHAR(MAX). Down is empty, so neither change is undone.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Migration 4647
    /// </summary>
    [Migration(4647, "#13509: Register OrgUserDeferredOnOffTask scheduler task")]
    public class Migration4647 : Migration
    {
        /// <summary>
        /// Migrate Up
        /// </summary>
        public override void Up()
        {
            // The three parameter rows sit inside the same IF NOT EXISTS as the task row, so they
            // are added only when the task itself is new; an already registered task gets none of
            // them. Parameter orders run 1 to 3, and DATA has a null default. The ALTER COLUMN has
            // no guard and runs on every execution.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_ORG_USER_DEFERRED_ON_OFF')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
	VALUES ('SCHEDULE_TASK_ORG_USER_DEFERRED_ON_OFF', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks.OrgUserDeferredOnOffTask, TalleRex.EnterpriseServer.Code', 0);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_ORG_USER_DEFERRED_ON_OFF', 'ACCOUNT_ID', 'Integer', '0', 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_ORG_USER_DEFERRED_ON_OFF', 'ACTIVATE', 'Boolean', 'True', 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_ORG_USER_DEFERRED_ON_OFF', 'DATA', 'String', null, 3);
END
GO

-- Increase ScheduleParameters.ParameterValue size to support large serialized data (e.g. CreateUserTaskExecuteDataModel)
ALTER TABLE [dbo].[ScheduleParameters]
ALTER COLUMN [ParameterValue] NVARCHAR(MAX) NULL
GO
");
        }

        /// <summary>
        /// Migrate Down
        /// </summary>
        public override void Down()
        {
        }
    }
}
