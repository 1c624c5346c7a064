/*
 * Redefines GetBackgroundTasks so an actor sees the background tasks run for their own user and
 * for every user below them in the owner tree.
 */
using FluentMigrator;

using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2108, "Change GetBackgroundTasks procedure")]
    public class Migration2108 : Migration
    {
        public override void Up()
        {
            // The recursive CTE starts at @ActorID and keeps adding users whose OwnerID is already
            // in the set. The inner query keeps only tasks that have a BackgroundTaskStack entry
            // and takes the earliest StartDate for each Guid. Joining back on Guid and that date
            // returns one row per Guid, or several rows if they share the earliest StartDate.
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
	T.Status
FROM BackgroundTasks AS T
INNER JOIN (SELECT T.Guid, MIN(T.StartDate) AS Date
			FROM BackgroundTasks AS T
			INNER JOIN BackgroundTaskStack AS TS
				ON TS.TaskID = T.ID
			WHERE T.EffectiveUserID in (select ID from GetChildUsersId)
			GROUP BY T.Guid) AS TT ON TT.Guid = T.Guid AND TT.Date = T.StartDate
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
