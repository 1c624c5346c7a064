/*
 * Moves the five ecommerce scheduler tasks into the Ecommerce sub-namespace by rewriting their
 * stored type names.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3198, "Fix issue with Ecommerce scheduled tasks")]
public class Migration3198 : Migration
{
	public override void Up()
	{
		// The guard skips the whole update if any of the five tasks already carries the Ecommerce
		// prefix, so the REPLACE cannot run twice and produce a doubled segment. For example,
		// SchedulerTasks.Foo becomes SchedulerTasks.Ecommerce.Foo.
		base.Execute.Sql(@"
If NOT EXISTS 
	(SELECT * FROM ScheduleTasks where TaskID in 
		('SCHEDULE_TASK_ECOMMERCE_CHARGE','SCHEDULE_TASK_ECOMMERCE_CREDIT_LIMIT_NOTIFICATION','SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION','SCHEDULE_TASK_ECOMMERCE_SUSPEND','SCHEDULE_TASK_ECOMMERCE_CHECK_ACH_PAYMENTS_STATUS')
		AND TaskType like 'TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce.%'
	)

BEGIN
update ScheduleTasks set TaskType = REPLACE(TaskType,'TalleRex.EnterpriseServer.Code.SchedulerTasks.','TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce.')
where TaskID in 
('SCHEDULE_TASK_ECOMMERCE_CHARGE','SCHEDULE_TASK_ECOMMERCE_CREDIT_LIMIT_NOTIFICATION','SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION','SCHEDULE_TASK_ECOMMERCE_SUSPEND','SCHEDULE_TASK_ECOMMERCE_CHECK_ACH_PAYMENTS_STATUS')
END
GO
");
	}

    public override void Down()
    {
    }
}
