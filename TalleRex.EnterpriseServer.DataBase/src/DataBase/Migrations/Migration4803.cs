/*
 * Recreates the UpdateSchedule procedure, which rewrites a schedule row and its parameters inside
 * one transaction after two checks. The actor must hold rights on the schedule's package, and the
 * schedule's TaskID may not change. Either failure raises an error and returns before the
 * transaction begins, so nothing is written. Parameters are always replaced as a whole from the
 * XML, while notification-group links change only when @NotificationGroupIds is passed.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Up drops any existing UpdateSchedule before creating it, so rerunning gives the same
    /// procedure.
    /// </summary>
    [Migration(4803, "Stop UpdateSchedule from wiping NotificationGroupSchedules when @NotificationGroupIds is NULL (#14184)")]
    public class Migration4803 : Migration
    {
        public override void Up()
        {
            // Parameters come from the attributes of /parameters/parameter elements, so a
            // parameter with id A and value 1 becomes the row (ScheduleID, A, 1), and XML with no
            // such elements leaves the schedule with no parameters. If no Schedule row matches,
            // @ExistingTaskID stays NULL and the TaskID check lets the call through. For
            // @NotificationGroupIds, NULL leaves links as they are, an empty string removes them
            // all, and '3,x,7' links groups 3 and 7, since TRY_CAST drops x. Each CREATE PROCEDURE
            // must start its own batch, hence the GO lines.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateSchedule')
    DROP PROCEDURE [dbo].[UpdateSchedule]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[UpdateSchedule]
(
    @ActorID int,
    @ScheduleID int,
    @TaskID nvarchar(100),
    @ScheduleName nvarchar(100),
    @ScheduleTypeID nvarchar(50),
    @Interval int,
    @FromTime datetimeoffset,
    @ToTime datetimeoffset,
    @StartTime datetimeoffset,
    @LastRun datetimeoffset,
    @NextRun datetimeoffset,
    @Enabled bit,
    @PriorityID nvarchar(50),
    @HistoriesNumber int,
    @MaxExecutionTime int,
    @MonthDay int,
    @XmlParameters ntext,
    @WeekDays int,
    @MinimumRecordSeverityForSave int,
    @NotificationGroupIds NVARCHAR(250) = NULL
)
AS

-- check rights
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM Schedule
WHERE ScheduleID = @ScheduleID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END

-- Defensive guard for Bug #14492 class. Changing TaskID of an existing
-- Schedule row in place produces a corrupted record: the parameter schema
-- for the new TaskID won't match the row's ScheduleParameters. The correct
-- shape for ""convert this schedule to a different task"" is DELETE +
-- AddSchedule (new ScheduleID, forces caller to supply correct
-- parameters). Reject any in-place TaskID change.
DECLARE @ExistingTaskID nvarchar(100)
SELECT @ExistingTaskID = TaskID FROM Schedule WHERE ScheduleID = @ScheduleID

IF @ExistingTaskID IS NOT NULL AND @ExistingTaskID <> @TaskID
BEGIN
    RAISERROR(
        'UpdateSchedule refused to change TaskID for ScheduleID=%d (existing=%s, requested=%s). Delete and re-create the schedule instead. See Bug #14492.',
        16, 1, @ScheduleID, @ExistingTaskID, @TaskID)
    RETURN
END

BEGIN TRAN

UPDATE Schedule
SET
    TaskID = @TaskID,
    ScheduleName = @ScheduleName,
    ScheduleTypeID = @ScheduleTypeID,
    Interval = @Interval,
    FromTime = @FromTime,
    ToTime = @ToTime,
    StartTime = @StartTime,
    LastRun = @LastRun,
    NextRun = @NextRun,
    Enabled = @Enabled,
    PriorityID = @PriorityID,
    HistoriesNumber = @HistoriesNumber,
    MaxExecutionTime = @MaxExecutionTime,
    MonthDay = @MonthDay,
    WeekDays = @WeekDays,
    MinimumRecordSeverityForSave = @MinimumRecordSeverityForSave
WHERE
    ScheduleID = @ScheduleID

DECLARE @idoc int
--Create an internal representation of the Xml document.
EXEC sp_xml_preparedocument @idoc OUTPUT, @XmlParameters

-- Execute a SELECT statement that uses the OPENXML rowset provider.
DELETE FROM ScheduleParameters
WHERE ScheduleID = @ScheduleID

INSERT INTO ScheduleParameters
(
    ScheduleID,
    ParameterID,
    ParameterValue
)
SELECT
    @ScheduleID,
    ParameterID,
    ParameterValue
FROM OPENXML(@idoc, '/parameters/parameter',1) WITH
(
    ParameterID nvarchar(50) '@id',
    ParameterValue nvarchar(MAX) '@value'
) as PV

-- remove document
exec sp_xml_removedocument @idoc

-- Notification-group links are normally managed via EF
-- (SchedulerController.SetScheduleNotificationGroups). Only touch them here when
-- the caller explicitly supplies @NotificationGroupIds; a NULL value means
-- ""leave the existing links untouched"". Previously this DELETE ran
-- unconditionally, so every UpdateSchedule (which never passes the parameter)
-- silently wiped the schedule's notification groups (#14184).
IF @NotificationGroupIds IS NOT NULL
BEGIN
    DELETE FROM NotificationGroupSchedules WHERE ScheduleId = @ScheduleID

    IF @NotificationGroupIds <> ''
    BEGIN
        INSERT INTO NotificationGroupSchedules (NotificationGroupId, ScheduleId) SELECT value, @ScheduleID FROM STRING_SPLIT(@NotificationGroupIds, ',') WHERE TRY_CAST(value AS INT) IS NOT NULL
    END
END

COMMIT TRAN
RETURN
GO
");
        }
        /// <summary>
        /// Empty, so rollback leaves this UpdateSchedule in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
