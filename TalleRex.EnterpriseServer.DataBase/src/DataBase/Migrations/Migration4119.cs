/*
 * Registers the scheduled task SCHEDULE_TASK_ORPHANED_AD_USERS_REPORT with its task type and
 * RoleID 1, together with two parameters in order: an e-mail address to notify and an organization
 * item id.
 */
using System;
using System.ComponentModel;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4119, "#10361: Orphaned AD Users report")]
    public class Migration4119 : Migration
    {
        /// <summary>
        /// All three inserts sit in one IF NOT EXISTS block keyed on the task row, so a second run
        /// adds nothing. Parameters are never added to a task that already exists.
        /// </summary>
        private const string Sql = @"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_ORPHANED_AD_USERS_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_ORPHANED_AD_USERS_REPORT', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrphanedAdUsersReportTask, TalleRex.EnterpriseServer.Code', 1);
	
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ORPHANED_AD_USERS_REPORT', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ORPHANED_AD_USERS_REPORT', 'ORG_ITEM_ID', 'Integer', 'false', 2);
END
GO
";
        public override void Up()
        {
            this.Execute.Sql(Sql);
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
