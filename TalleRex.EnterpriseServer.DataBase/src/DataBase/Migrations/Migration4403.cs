/*
 * Redefines GetBackgroundTasks to return, for the actor and every user below them in the ownership
 * tree, one row per task Guid. That row is the task with the earliest StartDate among tasks
 * present on BackgroundTaskStack, plus the TaskID of its schedule.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4403, "#12724, Fix review results")]
    public class Migration4403 : Migration
    {
        public override void Up()
        {
            // The recursive CTE starts at @ActorID and follows OwnerID downward, within SQL
            // Server's default limit of 100 recursion levels. Tasks that tie on the earliest
            // StartDate within a Guid are all returned. ScheduleTaskId is NULL when no Schedule
            // row matches, and ALTER needs the procedure to exist already.
            Execute.Sql(@"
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
	T.Status,
	s.TaskID as ScheduleTaskId
FROM BackgroundTasks AS T  with (NOLOCK) 
INNER JOIN (SELECT T.Guid, MIN(T.StartDate) AS Date
			FROM BackgroundTasks AS T  with (NOLOCK) 
			INNER JOIN BackgroundTaskStack AS TS  with (NOLOCK) 
				ON TS.TaskID = T.ID
			WHERE T.EffectiveUserID in (select ID from GetChildUsersId)
			GROUP BY T.Guid) AS TT ON TT.Guid = T.Guid AND TT.Date = T.StartDate
LEFT OUTER JOIN Schedule s on T.ScheduleID = s.ScheduleID
GO
                ");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
