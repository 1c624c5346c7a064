/*
 * Moves the unprotected domains report scheduled task to RoleID 3 and adds an ORGANIZATION_ID
 * integer parameter with default '0', placed third in the parameter order.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4658, "#13755 [Scheduled tasks] Add Organization selector to Unprotected Domains Report scheduled task")]
    public class Migration4658 : Migration
    {
        /// <summary>
        /// Both statements can rerun without harm. The UPDATE writes the same value each time, and
        /// the parameter INSERT is skipped when the task already has ORGANIZATION_ID, so no
        /// duplicate row appears.
        /// </summary>
        public override void Up()
        {
            // Set the role of the Unprotected Domains Report scheduled task.
            Execute.Sql(@" 
                UPDATE dbo.ScheduleTasks
                SET RoleID = 3
                WHERE TaskID = 'SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT';
            ");

            // Register the Organization filter parameter.
            Execute.Sql(@"
				IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT' and ParameterID = 'ORGANIZATION_ID')
					BEGIN
						INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
						VALUES ('SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT', 'ORGANIZATION_ID', 'Integer', '0', 3);
					END
			");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
