/*
 * Lets several scheduler instances share the Schedule table by recording which instance owns each
 * schedule. SchedulerInstances holds one row per MachineName and ServicePath pair, and Schedule
 * gains a nullable SchedulerInstanceId that points to it. GrabNextSchedule claims a due, enabled,
 * unowned schedule for an instance. GetNextSchedule then reads only the schedules that instance
 * owns, and ReleaseSchedule clears all of its claims. A schedule is therefore visible to
 * GetNextSchedule only after a grab and until a release.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(2023, "#267 - SchedulerInstance")]
	public class Migration2023 : Migration
	{
		public override void Up()
		{
			// The existence checks let the script run again without failing. GrabNextSchedule
			// updates at most one row and has no ORDER BY, so which due schedule it claims is not
			// fixed. GetNextSchedule returns three result sets for the enabled owned schedule with
			// the earliest NextRun: StatusID is fixed at 1, and each parameter falls back to its
			// task default. When nothing matches, all three result sets are empty.
			Execute.Sql(@"IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'SchedulerInstances')
BEGIN
	CREATE TABLE [dbo].[SchedulerInstances](
		[Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[MachineName] nvarchar(128) NOT NULL,
		[ServicePath] nvarchar(512) NOT NULL,
		CONSTRAINT UC_SchedulerInstances UNIQUE (MachineName, ServicePath)
	)
END
GO

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE  TABLE_NAME = 'Schedule' AND COLUMN_NAME = 'SchedulerInstanceId')
BEGIN
	ALTER TABLE [dbo].Schedule ADD SchedulerInstanceId INT NULL;
    ALTER TABLE [dbo].Schedule ADD Constraint FK_Schedule_SchedulerInstances FOREIGN KEY (SchedulerInstanceId) REFERENCES SchedulerInstances (Id)
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetNextSchedule')
DROP PROCEDURE GetNextSchedule
GO

CREATE PROCEDURE [dbo].[GetNextSchedule]
	@instanceId int
AS

-- find next schedule
DECLARE @ScheduleID int
DECLARE @TaskID nvarchar(100)
SELECT TOP 1
	@ScheduleID = ScheduleID,
	@TaskID = TaskID
FROM Schedule AS S
WHERE Enabled = 1 AND SchedulerInstanceId=@instanceId
ORDER BY NextRun ASC

-- select schedule
SELECT TOP 1
	S.ScheduleID,
	S.TaskID,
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
	S.HistoriesNumber,
	S.PriorityID,
	S.MaxExecutionTime,
	S.WeekMonthDay,
	S.MonthDay,
	S.WeekDays,
	1 AS StatusID,
	S.MinimumRecordSeverityForSave
FROM Schedule AS S
WHERE S.ScheduleID = @ScheduleID
ORDER BY NextRun ASC

-- select task
SELECT
	TaskID,
	TaskType,
	RoleID
FROM ScheduleTasks
WHERE TaskID = @TaskID

-- select schedule parameters
SELECT
	S.ScheduleID,
	STP.ParameterID,
	STP.DataTypeID,
	ISNULL(SP.ParameterValue, STP.DefaultValue) AS ParameterValue
FROM Schedule AS S
INNER JOIN ScheduleTaskParameters AS STP ON S.TaskID = STP.TaskID
LEFT OUTER JOIN ScheduleParameters AS SP ON STP.ParameterID = SP.ParameterID AND SP.ScheduleID = S.ScheduleID
WHERE S.ScheduleID = @ScheduleID
RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GrabNextSchedule')
DROP PROCEDURE GrabNextSchedule
GO

CREATE PROCEDURE GrabNextSchedule
	@instanceId int,
	@date datetime
AS
BEGIN
	UPDATE TOP(1) Schedule
	SET SchedulerInstanceId=@instanceId
	WHERE Enabled = 1 AND SchedulerInstanceId IS NULL AND NextRun<=@date
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'ReleaseSchedule')
DROP PROCEDURE ReleaseSchedule
GO

CREATE PROCEDURE ReleaseSchedule
	@instanceId int
AS
BEGIN
	UPDATE Schedule
	SET SchedulerInstanceId=NULL
	WHERE SchedulerInstanceId=@instanceId
END
GO
");
		}

		/// <summary>
		/// Rolling back past version 2023 throws, so the new table, column and procedures stay in
		/// place.
		/// </summary>
		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
