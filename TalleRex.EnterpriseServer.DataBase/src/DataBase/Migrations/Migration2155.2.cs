/*
 * Registers ACCOUNT_ID as an Int parameter of the SCHEDULE_TASK_CREATE_ORGANIZATION_USER task and
 * recreates the AddSchedule procedure so that it also stores MinimumRecordSeverityForSave. The
 * script first adds the parameter row, then drops any existing AddSchedule, then creates it again.
 * AddSchedule writes the Schedule row and reads the new id through SCOPE_IDENTITY. It uses that id
 * to store the parameters parsed from the XML argument, and returns the id through the ScheduleID
 * output.
 */
using System;
using FluentMigrator;
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator orders migrations by the number in this attribute, so 2155 runs after lower
    /// versions and before higher ones; the text is a description.
    /// </summary>
    [Migration(2155, "#1224. Added AccountId Param. Extended the scheduler parameter lenght.")]
    public class Migration2155 : Migration
    {
        /// <summary>
        /// The parameter row is inserted only when missing, so a rerun adds no duplicate.
        /// AddSchedule inserts the schedule and its XML parameters in one transaction, and clears
        /// any rows for the new id before the insert. The rights check raises an error and
        /// returns, so no insert follows it.
        /// </summary>
        public override void Up()
        {
            // GO ends each batch, which is required because CREATE PROCEDURE must be the first
            // statement of its batch. The parameter insert gives no column list, so its five
            // values follow the column order of ScheduleTaskParameters. OPENXML with flag 1 maps
            // attributes, so a parameters element holding one parameter with id ACCOUNT_ID and
            // value 5 becomes one ScheduleParameters row with those two values.
            // sp_xml_removedocument then frees the parsed document handle.
            Execute.Sql(@"	--default paramters
	DECLARE 
		@TaskId nvarchar(100) = 'SCHEDULE_TASK_CREATE_ORGANIZATION_USER',
		@TaskParameter_AccountIdParamer nvarchar(100) = 'ACCOUNT_ID'

	--insert new task parameters
	IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_AccountIdParamer)
	BEGIN
		INSERT INTO [dbo].[ScheduleTaskParameters]
		VALUES(@TaskId, @TaskParameter_AccountIdParamer, 'Int', '', 2)
	END
	
	IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'AddSchedule')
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
 @FromTime datetime,
 @ToTime datetime,
 @StartTime datetime,
 @NextRun datetime,
 @Enabled bit,
 @PriorityID nvarchar(50),
 @HistoriesNumber int,
 @MaxExecutionTime int,
 @WeekMonthDay int,
 @XmlParameters ntext,
 @MinimumRecordSeverityForSave INT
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
 WeekMonthDay,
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
 @WeekMonthDay,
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

RETURN
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
