/*
 * Points the SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE scheduled task at the
 * MailboxAccountsMaintenanceTask type by rewriting its TaskType. If that task row does not exist,
 * the update affects nothing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4316, "#12372: Mailbox Account Maintenance")]
    public class Migration4316 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE ScheduleTasks set TaskType = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.MailboxAccountsMaintenanceTask, TalleRex.EnterpriseServer.Code'
WHERE TaskID='SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE'
GO
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }

    }
}
