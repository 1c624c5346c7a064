/*
 * Registers the SCHEDULE_TASK_O365SUBSCRIPTIONS_EXPIRATION_REPORT scheduled task with RoleID 1 and
 * a TaskType naming a type and its assembly. It also seeds four ScheduleTaskParameters rows,
 * ordered 1 to 4: EMAIL_ADDRESS_TO_NOTIFY, DAYS_BEFORE_EXPIRATION_NOTIFY, TEST_MODE and ITEM_ID.
 * This block runs only when no task with that ID exists, so the parameters are added together with
 * the task or not at all. Outside that guard, the script rewrites the TaskType of
 * SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING, which changes nothing when that task row is
 * absent.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4313, "#12514: Office 365 Licenses expiring report")]
    public class Migration4313 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_O365SUBSCRIPTIONS_EXPIRATION_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_O365SUBSCRIPTIONS_EXPIRATION_REPORT', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.O365SubscriptionsExpirationReportTask, TalleRex.EnterpriseServer.Code', 1);
	
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_O365SUBSCRIPTIONS_EXPIRATION_REPORT', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_O365SUBSCRIPTIONS_EXPIRATION_REPORT', 'DAYS_BEFORE_EXPIRATION_NOTIFY', 'Integer', 'false', 2);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_O365SUBSCRIPTIONS_EXPIRATION_REPORT', 'TEST_MODE', 'Boolean', 'true', 3);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_O365SUBSCRIPTIONS_EXPIRATION_REPORT', 'ITEM_ID', 'Integer', '0', 4);
END
GO


UPDATE ScheduleTasks set TaskType = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.GdapAdminRelationshipsCheckingTask, TalleRex.EnterpriseServer.Code'
WHERE TaskID='SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING'
GO
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }

    }
}
