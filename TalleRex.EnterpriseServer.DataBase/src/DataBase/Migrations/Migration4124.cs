/*
 * Redefines the stored procedures that read and delete background tasks, where tasks sharing a
 * Guid form one group. Procedures that join BackgroundTaskStack return only tasks that have a
 * stack entry. Every read uses NOLOCK, so results may include uncommitted rows.
 * GetThreadBackgroundTasks and GetProcessBackgroundTasks also return MinimumRecordSeverityForSave,
 * which the other readers omit.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4124, "#11464. ConnectWise - Domains DKIM signature is not configured.")]
    public class Migration4124 : Migration
    {
        /// <summary>
        /// Every procedure except GetBackgroundTasks is dropped when present and then created.
        /// GetBackgroundTasks is altered, so it must already exist. DeleteBackgroundTasks removes
        /// stack, log and parameter rows, matched by TaskID against the group's task ids, before
        /// the BackgroundTasks rows themselves. GetProcessBackgroundTasks returns unfinished tasks
        /// with the given status and skips the stack join.
        /// </summary>
        public override void Up()
        {
            // GetBackgroundTasks collects @ActorID and every user below it through OwnerID with a
            // recursive query, which is subject to SQL Server's default limit of 100 recursion
            // levels. For each Guid among those users' stacked tasks, it returns the rows starting
            // at that group's earliest StartDate. Tasks started at 10:00 and 10:05 under one Guid
            // yield only the 10:00 row. GetScheduleBackgroundTasks returns the group of the
            // schedule's unfinished task with status 1 or 3. GetBackgroundTopTask returns a
            // group's earliest stacked task, and GetBackgroundTask returns one stacked task with
            // the given TaskID.
            this.Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetThreadBackgroundTasks')
DROP PROCEDURE GetThreadBackgroundTasks
GO

CREATE PROCEDURE [dbo].[GetThreadBackgroundTasks]
(
	@Guid UNIQUEIDENTIFIER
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
	T.Status,
	T.MinimumRecordSeverityForSave
FROM BackgroundTasks AS T with (NOLOCK) 
INNER JOIN BackgroundTaskStack AS TS  with (NOLOCK) 
	ON TS.TaskID = T.ID
WHERE T.Guid = @Guid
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
FROM BackgroundTasks AS T with (NOLOCK) 
WHERE T.Completed = 0 AND T.Status = @Status

GO

ALTER PROCEDURE [dbo].[GetBackgroundTasks]
(
	@ActorID INT
)
AS

 with GetChildUsersId(ID) as (
    select UserID
    from Users
    where UserID = @ActorID
    union all
    select C.UserID
    from GetChildUsersId P
    inner join Users C on P.ID = C.OwnerID
)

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
FROM BackgroundTasks AS T  with (NOLOCK) 
INNER JOIN (SELECT T.Guid, MIN(T.StartDate) AS Date
			FROM BackgroundTasks AS T  with (NOLOCK) 
			INNER JOIN BackgroundTaskStack AS TS  with (NOLOCK) 
				ON TS.TaskID = T.ID
			WHERE T.EffectiveUserID in (select ID from GetChildUsersId)
			GROUP BY T.Guid) AS TT ON TT.Guid = T.Guid AND TT.Date = T.StartDate
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetScheduleBackgroundTasks')
DROP PROCEDURE GetScheduleBackgroundTasks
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
WHERE T.Guid = (
	SELECT Guid FROM BackgroundTasks with (NOLOCK) 
	WHERE ScheduleID = @ScheduleID
		AND Completed = 0 AND Status IN (1, 3))
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetBackgroundTopTask')
DROP PROCEDURE GetBackgroundTopTask
GO

CREATE PROCEDURE [dbo].[GetBackgroundTopTask]
(
	@Guid UNIQUEIDENTIFIER
)
AS

SELECT TOP 1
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
INNER JOIN BackgroundTaskStack AS TS with (NOLOCK) 
	ON TS.TaskID = T.ID
WHERE T.Guid = @Guid
ORDER BY T.StartDate ASC
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteBackgroundTasks')
DROP PROCEDURE DeleteBackgroundTasks
GO

CREATE PROCEDURE [dbo].[DeleteBackgroundTasks]
(
	@Guid UNIQUEIDENTIFIER
)
AS

DELETE FROM BackgroundTaskStack
WHERE TaskID IN (SELECT ID FROM BackgroundTasks with (NOLOCK)  WHERE Guid = @Guid)

DELETE FROM BackgroundTaskLogs
WHERE TaskID IN (SELECT ID FROM BackgroundTasks with (NOLOCK)  WHERE Guid = @Guid)

DELETE FROM BackgroundTaskParameters
WHERE TaskID IN (SELECT ID FROM BackgroundTasks with (NOLOCK) WHERE Guid = @Guid)

DELETE FROM BackgroundTasks
WHERE ID IN (SELECT ID FROM BackgroundTasks with (NOLOCK) WHERE Guid = @Guid)
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetBackgroundTask')
DROP PROCEDURE GetBackgroundTask
GO

CREATE PROCEDURE [dbo].[GetBackgroundTask]
(
	@TaskID NVARCHAR(255)
)
AS

SELECT TOP 1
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
INNER JOIN BackgroundTaskStack AS TS with (NOLOCK) 
	ON TS.TaskID = T.ID
WHERE T.TaskID = @TaskID 
GO");
        }

        /// <summary>
        /// Down throws, so rolling back below version 4124 fails and the previous procedure
        /// definitions are not restored.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
