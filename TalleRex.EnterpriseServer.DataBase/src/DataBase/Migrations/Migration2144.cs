/*
 * Adds a USE_ADDITIONAL_SUBSCRIPTIONS Boolean parameter, defaulting to false, to the Azure
 * utilization collection schedule task.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
  [Migration(2144, "Collect Additional Azure Subscriptions")]
  public class Migration2144 : Migration
  {
    public override void Up() {
        // The IF NOT EXISTS guard skips the insert when the pair already exists, so a repeated run
        // adds no duplicate parameter row.
        Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_AZURE_UTILIZATION_RECORDS_COLLECT' AND ParameterID='USE_ADDITIONAL_SUBSCRIPTIONS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AZURE_UTILIZATION_RECORDS_COLLECT', 'USE_ADDITIONAL_SUBSCRIPTIONS', 'Boolean', 'false', 4);
END
GO

");
    }

    public override void Down()
    {
    }
  }
}
