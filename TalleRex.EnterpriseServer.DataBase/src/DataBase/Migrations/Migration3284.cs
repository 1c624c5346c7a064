/*
 * Replaces the GetChildBackgroundTasks procedure with a version that groups background tasks by
 * their Guid.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3284, "#7501: Replace obsolete TaskManager using with new one")]

    public class Migration3284 : Migration
    {
        public override void Up()
        {
// The procedure reads the Guid of the task with the given TaskId, then returns every task sharing
// that Guid with ScheduleID 0, which can include the task itself. An unknown taskId leaves @guid
// NULL, so the equality matches nothing and the result is empty.
Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetChildBackgroundTasks')
DROP PROCEDURE GetChildBackgroundTasks
GO
CREATE PROCEDURE [dbo].[GetChildBackgroundTasks]
(	
	@taskId uniqueidentifier
)
AS

DECLARE @guid uniqueidentifier;
SELECT @guid = Guid FROM BackgroundTasks WHERE TaskId=@taskId;
SELECT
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
WHERE T.ScheduleID = 0 AND T.Guid = @guid

GO");
        }
        public override void Down()
        {
        }
    }
}
