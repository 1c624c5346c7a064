/*
 * Drops GetChildBackgroundTasks, which the previous migration created, and recreates
 * GetProcessBackgroundTasks to list unfinished background tasks by status.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3285, "#7501: Replace obsolete TaskManager using with new one - fix1")]

    public class Migration3285 : Migration
    {
        public override void Up()
        {
// Dropping before creating lets this run whether or not either procedure exists. The new procedure
// returns rows whose Completed is 0 and whose Status equals @Status, and it includes the Guid
// column in the result.
Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetChildBackgroundTasks')
DROP PROCEDURE GetChildBackgroundTasks
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetProcessBackgroundTasks')
DROP PROCEDURE GetProcessBackgroundTasks
GO

CREATE PROCEDURE [dbo].[GetProcessBackgroundTasks]
(	
	@Status INT
)
AS

SELECT
	T.Guid,
	T.ID,
	T.TaskID,
	T.ScheduleID,
	T.PackageID,
	T.UserID,
	T.EffectiveUserID,
	T.TaskName,
	T.ItemID,
	T.ItemName,
	T.StartDate,
	T.FinishDate,
	T.IndicatorCurrent,
	T.IndicatorMaximum,
	T.MaximumExecutionTime,
	T.Source,
	T.Severity,
	T.Completed,
	T.NotifyOnComplete,
	T.Status,
	T.MinimumRecordSeverityForSave
FROM BackgroundTasks AS T
WHERE T.Completed = 0 AND T.Status = @Status

GO");
        }
        public override void Down()
        {
        }
    }
}
