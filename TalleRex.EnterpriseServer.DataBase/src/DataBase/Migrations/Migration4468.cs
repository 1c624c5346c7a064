/*
 * Adds a link table between notification groups and schedules, and rewrites the three schedule
 * procedures so these links are written and read along with a schedule. Up creates the table
 * first. It then replaces AddSchedule and UpdateSchedule by dropping and recreating them, and
 * changes GetSchedule in place with ALTER, so GetSchedule must already exist. Notification groups
 * go into the database as one comma-separated string of ids and come back as an extra result set
 * of ids. Each SQL text is run as separate batches split at its GO lines, because CREATE PROCEDURE
 * has to start its own batch.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4468, "#[Notification Groups] Step 2. Implementing notification groups for scheduled tasks (Devices report scheduled task)")]
    public class Migration4468 : Migration
    {
        public override void Up()
        {
            // The link table comes first because both procedure inserts and GetSchedule's last
            // query use it, so it has to exist before any of them is called.
            CreateNotificationGroupSchedulesTable();

            AlterAddSchedule();
            AlterUpdateSchedule();
            AlterGetSchedule();
        }

        private void CreateNotificationGroupSchedulesTable()
        {
            // A name lookup in information_schema guards the creation, so a rerun leaves an
            // existing table alone. The composite key allows each group-schedule pair only once.
            // Both foreign keys cascade, so deleting a notification group or a schedule also
            // removes its link rows.
            Execute.Sql($@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'NotificationGroupSchedules')
BEGIN
    CREATE TABLE [dbo].[NotificationGroupSchedules] (
        [NotificationGroupId] INT NOT NULL,
        [ScheduleId] INT NOT NULL,
        CONSTRAINT [PK_NotificationGroupSchedules] PRIMARY KEY CLUSTERED 
	    (
		    [NotificationGroupId] ASC,
		    [ScheduleId] ASC
	    ),
        FOREIGN KEY([NotificationGroupId]) REFERENCES [dbo].[NotificationGroups] ([Id]) ON DELETE CASCADE,
        FOREIGN KEY([ScheduleId]) REFERENCES [dbo].[Schedule] ([ScheduleID]) ON DELETE CASCADE
    );
END
");
        }

        private void AlterAddSchedule() {
            // Rights on the target package are checked before anything is written; if the check
            // fails, the procedure raises an error and returns without inserting. The new id comes
            // from SCOPE_IDENTITY and goes back through the OUTPUT parameter. Parameters arrive as
            // attribute-centric XML (OPENXML flag 1), with one parameter element per row carrying
            // id and value attributes. Notification ids are split on commas, and TRY_CAST drops
            // items that are not integers, so '3,x,,7' links groups 3 and 7. This insert runs
            // after COMMIT, and a repeated id such as '3,3' breaks the composite primary key.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddSchedule')
    DROP PROCEDURE [dbo].[AddSchedule]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[AddSchedule]
(
    @ActorID int,
    @ScheduleID int OUTPUT,
    @TaskID nvarchar(100),
    @PackageID int,
    @ScheduleName nvarchar(100),
    @ScheduleTypeID nvarchar(50),
    @Interval int,
    @FromTime datetimeoffset,
    @ToTime datetimeoffset,
    @StartTime datetimeoffset,
    @NextRun datetimeoffset,
    @Enabled bit,
    @PriorityID nvarchar(50),
    @HistoriesNumber int,
    @MaxExecutionTime int,
    @MonthDay int,
    @XmlParameters ntext,
    @WeekDays int,
    @MinimumRecordSeverityForSave INT,
    @NotificationGroupIds NVARCHAR(250) = NULL
)
AS

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END

BEGIN TRAN
INSERT INTO Schedule
(
    TaskID,
    PackageID,
    ScheduleName,
    ScheduleTypeID,
    Interval,
    FromTime,
    ToTime,
    StartTime,
    NextRun,
    Enabled,
    PriorityID,
    HistoriesNumber,
    MaxExecutionTime,
    MonthDay,
    WeekDays,
    MinimumRecordSeverityForSave
)
VALUES
(
    @TaskID,
    @PackageID,
    @ScheduleName,
    @ScheduleTypeID,
    @Interval,
    @FromTime,
    @ToTime,
    @StartTime,
    @NextRun,
    @Enabled,
    @PriorityID,
    @HistoriesNumber,
    @MaxExecutionTime,
    @MonthDay,
    @WeekDays,
    @MinimumRecordSeverityForSave
)

SET @ScheduleID = SCOPE_IDENTITY()

DECLARE @idoc int

EXEC sp_xml_preparedocument @idoc OUTPUT, @XmlParameters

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
    ParameterValue ntext '@value'
) as PV

exec sp_xml_removedocument @idoc

COMMIT TRAN

IF @NotificationGroupIds IS NOT NULL AND @NotificationGroupIds <> ''
BEGIN
    INSERT INTO NotificationGroupSchedules (NotificationGroupId, ScheduleId) SELECT value, @ScheduleID FROM STRING_SPLIT(@NotificationGroupIds, ',') WHERE TRY_CAST(value AS INT) IS NOT NULL;
END

RETURN
GO
");
        }

        private void AlterGetSchedule() {
            // Returns four result sets in this order: the schedule row, its task, its parameters,
            // then the linked notification group ids. The first three return rows only when the
            // actor has rights to the schedule's package. Every task parameter is returned even
            // when the schedule stores no value for it. In that case the LEFT JOIN leaves
            // SP.ParameterValue null, and ISNULL falls back to the task's default. StatusID is
            // always the constant 1.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetSchedule]
(
    @ActorID int,
    @ScheduleID int
)
AS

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
    S.MonthDay,
    S.WeekDays,
    S.MinimumRecordSeverityForSave,
    1 AS StatusID
FROM Schedule AS S
WHERE
    S.ScheduleID = @ScheduleID
    AND dbo.CheckActorPackageRights(@ActorID, S.PackageID) = 1

-- select task
SELECT
    ST.TaskID,
    ST.TaskType,
    ST.RoleID
FROM Schedule AS S
INNER JOIN ScheduleTasks AS ST ON S.TaskID = ST.TaskID
WHERE
    S.ScheduleID = @ScheduleID
    AND dbo.CheckActorPackageRights(@ActorID, S.PackageID) = 1

-- select schedule parameters
SELECT
    S.ScheduleID,
    STP.ParameterID,
    STP.DataTypeID,
    ISNULL(SP.ParameterValue, STP.DefaultValue) AS ParameterValue
FROM Schedule AS S
INNER JOIN ScheduleTaskParameters AS STP ON S.TaskID = STP.TaskID
LEFT OUTER JOIN ScheduleParameters AS SP ON STP.ParameterID = SP.ParameterID AND SP.ScheduleID = S.ScheduleID
WHERE
    S.ScheduleID = @ScheduleID
    AND dbo.CheckActorPackageRights(@ActorID, S.PackageID) = 1

-- select notification groups
SELECT NotificationGroupId 
FROM dbo.NotificationGroupSchedules 
WHERE ScheduleId = @ScheduleId

RETURN
GO
");
        }

        private void AlterUpdateSchedule()
        {
            // The package to check is read from the stored schedule rather than passed in, and
            // PackageID is never updated here, so a schedule stays in its package. The schedule
            // row, its parameters and its notification links are all replaced inside one
            // transaction: the old parameter and link rows are deleted first, then rebuilt from
            // the XML and the id list. A NULL or empty list therefore clears every link, while
            // '5,9' leaves exactly groups 5 and 9.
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
GO");
        }

        public override void Down()
        {
        }
    }
}
