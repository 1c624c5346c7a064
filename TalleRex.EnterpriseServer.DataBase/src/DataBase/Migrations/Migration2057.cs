/*
 * Changes GrabNextSchedule to claim one due, enabled, unclaimed schedule. Rows are numbered by
 * NextRun, and only row 1, the earliest, gets the caller's instance ID. If none are due, nothing
 * is updated.
 */
using System;
using Migration = FluentMigrator.Migration;
namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[FluentMigrator.Migration(2057L, "Scheduler Grab Task fix")]
public class Migration2057 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"
ALTER PROCEDURE [dbo].[GrabNextSchedule]
	@instanceId int,
	@date datetime
AS
BEGIN
	With cte As
	(
		SELECT *, ROW_NUMBER() OVER (ORDER BY NextRun) AS RowNumber
		FROM Schedule
		WHERE Enabled = 1 AND SchedulerInstanceId IS NULL AND NextRun<=@date
	)
	UPDATE cte SET SchedulerInstanceId=@instanceId Where RowNumber=1
END
");
    }

    public override void Down()
    {
        throw new NotImplementedException();
    }
}
