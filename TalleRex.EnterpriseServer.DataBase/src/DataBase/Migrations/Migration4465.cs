/*
 * Recreates the stored procedure GetScheduleBackgroundTasks, which takes a schedule ID and returns
 * the BackgroundTasks rows whose Guid belongs to any task of that schedule with Completed = 0 and
 * Status 1 or 3.
 */
using FluentMigrator;
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4465, "#13187. [Scheduled Tasks - ConnectWise Sync]  Error When Cancelling Defender Incident Sync Task")]
    public class Migration4465 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // CREATE PROCEDURE must open its own batch, which the GO after the drop provides.
            // Because the filter sits in the Guid subquery, every row sharing a qualifying Guid is
            // returned, even a completed one or one from another schedule.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetScheduleBackgroundTasks')
DROP PROCEDURE [dbo].[GetScheduleBackgroundTasks]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetScheduleBackgroundTasks]
(
	@ScheduleID INT
)
AS

SELECT
	T.ID,
	T.Guid,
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
	T.Status
FROM BackgroundTasks AS T with (NOLOCK) 
WHERE T.Guid IN (
	SELECT Guid FROM BackgroundTasks with (NOLOCK) 
	WHERE ScheduleID = @ScheduleID
		AND Completed = 0 AND Status IN (1, 3))
GO");
        }

        public override void Down()
        {
        }
    }
}
