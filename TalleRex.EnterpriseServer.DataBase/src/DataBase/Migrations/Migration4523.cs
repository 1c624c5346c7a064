/*
 * Replaces the UpdateSchedule stored procedure. The new procedure checks the actor's rights on the
 * schedule's package, then updates the Schedule row and rewrites the schedule's parameters from an
 * XML document inside one transaction.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4523, "Alter UpdateSchedule stored procedure to fix saving schedule parameters")]
    public class Migration4523 : Migration
    {
        public override void Up()
        {
            AlterUpdateSchedule();
        }

        public override void Down()
        {
        }

        private void AlterUpdateSchedule()
        {
            // Dropping the procedure before creating it lets the script run again. CREATE
            // PROCEDURE must open its own batch, hence the GO lines before it. ANSI_NULLS and
            // QUOTED_IDENTIFIER are stored with the procedure when it is created, so the values
            // set here govern how its body runs.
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
    @MinimumRecordSeverityForSave int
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

COMMIT TRAN
RETURN
GO");
        }
    }
}
