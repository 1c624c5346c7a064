/*
 * Replaces the UpdateSchedule stored procedure with a version that checks the actor's rights on
 * the schedule's package and rejects any change to an existing schedule's TaskID. Only after both
 * checks does it start one transaction, in which it overwrites the schedule's columns, rebuilds
 * the schedule's parameter rows from an XML document and rebuilds its notification-group links
 * from a comma-separated ID list.
 */
using TalleRex.EnterpriseServer.DataBase.Migrations;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[FluentMigrator.Migration(4769, "Harden UpdateSchedule SP to reject in-place TaskID changes (defense-in-depth for #14492)")]
public class Migration4769 : FluentMigrator.Migration
{
	public override void Up()
	{
		base.Execute.Sql(@"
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

DELETE FROM NotificationGroupSchedules WHERE ScheduleId = @ScheduleID

IF @NotificationGroupIds IS NOT NULL AND @NotificationGroupIds <> ''
BEGIN
    INSERT INTO NotificationGroupSchedules (NotificationGroupId, ScheduleId) SELECT value, @ScheduleID FROM STRING_SPLIT(@NotificationGroupIds, ',') WHERE TRY_CAST(value AS INT) IS NOT NULL
END

COMMIT TRAN
RETURN
GO
");
	}

	/// <summary>
	/// Rolling back changes nothing, so the procedure as redefined by Up stays in the database.
	/// </summary>
	public override void Down()
	{

	}
}
