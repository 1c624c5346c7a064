/*
 * Adds an Integer DAY_OF_MONTH parameter with a NULL default at position 3 to the customer
 * snapshot report schedule task. It is inserted only when that task has no such parameter yet.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4113, "Customer Snapshot Report for Enhanced Client Communication")]
public class Migration4113 : Migration
{
	public override void Up()
	{
		Execute.Sql(@"IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_CUSTOMER_SNAPSHOT_REPORT' AND ParameterID='DAY_OF_MONTH')
                BEGIN
	                INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	                VALUES ('SCHEDULE_TASK_CUSTOMER_SNAPSHOT_REPORT', 'DAY_OF_MONTH', 'Integer', NULL, 3);
                END
                GO");
    }

    public override void Down()
    {
    }
}
