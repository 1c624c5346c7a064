/*
 * Registers the SCHEDULE_TASK_PARTNER_INVOICES_RECONCILIATION_SYNC scheduled task with RoleID 1
 * and an Integer DAYS_BEFORE parameter that defaults to '90', unless the task already exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4405, "#12947, Microsoft Partner Invoice Line Item Recon Sync")]
    public class Migration4405 : Migration
    {
        public override void Up()
        {
            // Both inserts share the guard on the task row, so the parameter is added only with a
            // new task. TaskType names the task class and, after the comma, its assembly.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_PARTNER_INVOICES_RECONCILIATION_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_PARTNER_INVOICES_RECONCILIATION_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.PartnerInvoicesReconciliationSyncTask, TalleRex.EnterpriseServer.Code', 1);
	
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_PARTNER_INVOICES_RECONCILIATION_SYNC', 'DAYS_BEFORE', 'Integer', '90', 1);
END
GO
                ");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
