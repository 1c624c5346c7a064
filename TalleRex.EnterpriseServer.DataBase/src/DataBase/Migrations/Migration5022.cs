/*
 * Redefines GetScheduleInternal to return one schedule with its task type and role, including
 * MonthDay, and with StatusID fixed at 1.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5022, "#17240 GetScheduleInternal reads Schedule.MonthDay")]
    public class Migration5022 : Migration
    {
        public override void Up()
        {
            // The inner join gives no row for a schedule whose TaskID has no ScheduleTasks row,
            // and an unknown ScheduleID also gives an empty result. Schedule must already have a
            // MonthDay column for the procedure to be created.
            Execute.Sql(@"CREATE OR ALTER PROCEDURE [dbo].[GetScheduleInternal]
(
	@ScheduleID int
)
AS

-- select schedule
SELECT
	S.ScheduleID,
	S.TaskID,
	ST.TaskType,
	ST.RoleID,
	S.PackageID,
	S.ScheduleName,
	S.ScheduleTypeID,
	S.Interval,
	S.FromTime,
	S.ToTime,
	S.StartTime,
	S.LastRun,
	S.NextRun,
	S.Enabled,
	1 AS StatusID,
	S.PriorityID,
	S.HistoriesNumber,
	S.MaxExecutionTime,
	S.MonthDay
FROM Schedule AS S
INNER JOIN ScheduleTasks AS ST ON S.TaskID = ST.TaskID
WHERE ScheduleID = @ScheduleID
RETURN");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
