/*
 * Registers the 'Clean Audit Log Advanced' scheduled task and rebuilds the stored procedure that
 * deletes matching audit log rows. The script first adds the task row, then its ASP.NET view
 * control, then seven parameters, and last drops and recreates DeleteAuditLogRecords. Each insert
 * is guarded by IF NOT EXISTS, so running the script again adds no duplicate rows. A parameter row
 * that already exists has its default value and display order reset instead.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Adds schedule task 'Clean Audit Log Advanced', which allows to remove distinct log data
    /// </summary>
    [Migration(2286L, "Adds ability to schedule removal of distinct types from Audit Log")]
    public class Migration2286 : Migration
    {
        #region Methods

        /// <summary>
        /// Sends the whole script as one Execute.Sql call. The GO lines split it into batches,
        /// which T-SQL needs because CREATE PROCEDURE must be the first statement in its batch.
        /// </summary>
        public override void Up()
        {
			// The parameters get ParameterOrder 1 to 7, with NUMBER_OF_DAYS defaulting to 180 and
			// the three INCLUDE_ flags to true. In the procedure, a failed CheckActorUserRights
			// raises an error and returns before anything is counted or deleted. @IsAdmin becomes
			// 1 only when the actor's RoleID is 1, and only then are rows with a NULL UserID
			// included. The other filters are skipped when their value is empty or 0. For example,
			// @SourceName '' matches every source, while a non-empty name matches only equal
			// SourceName values. ItemName is compared with LIKE, so wildcards such as '%' apply.
			// StartDate BETWEEN includes both ends of the range. The COUNT and the DELETE use the
			// same WHERE clause, so @RecordsCount reports how many rows that filter matched.
			Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED')
BEGIN
INSERT [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'TalleRex.EnterpriseServer.CleanAuditLogAdvTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskViewConfiguration] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED')
BEGIN
INSERT [dbo].[ScheduleTaskViewConfiguration] ([TaskID], [ConfigurationID], [Environment], [Description]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'ASP_NET', N'ASP.NET', N'~/DesktopModules/TalleRex/ScheduleTaskControls/CleanAuditLogAdvanced.ascx')
END
GO


IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'INCLUDE_INFORMATION' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'INCLUDE_INFORMATION', N'Boolean','true' , 1)
END
ELSE
BEGIN
	UPDATE [dbo].[ScheduleTaskParameters]
    SET [DefaultValue] = 'true',[ParameterOrder]=1
	WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'INCLUDE_INFORMATION'
END
GO 
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'INCLUDE_WARNING' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'INCLUDE_WARNING', N'Boolean', 'true', 2)
END
ELSE
BEGIN
	UPDATE [dbo].[ScheduleTaskParameters]
    SET [DefaultValue] = 'true',[ParameterOrder]=2
	WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'INCLUDE_WARNING'
END
GO 
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'INCLUDE_ERROR' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'INCLUDE_ERROR', N'Boolean', 'true', 3)
END
ELSE
BEGIN
	UPDATE [dbo].[ScheduleTaskParameters]
    SET [DefaultValue] = 'true',[ParameterOrder]=3
	WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'INCLUDE_ERROR'
END
GO 
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'NUMBER_OF_DAYS' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'NUMBER_OF_DAYS', N'INT', 180, 4)
END
ELSE
BEGIN
	UPDATE [dbo].[ScheduleTaskParameters]
    SET [DefaultValue] = 180,[ParameterOrder]=4
	WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'NUMBER_OF_DAYS'
END
GO 

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'SOURCE_NAME' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'SOURCE_NAME', N'STRING', '', 5)
END
ELSE
BEGIN
	UPDATE [dbo].[ScheduleTaskParameters]
    SET [DefaultValue] = '',[ParameterOrder]=5
	WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'SOURCE_NAME'
END
GO 

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'TASK_NAME' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'TASK_NAME', N'STRING', '', 6)
END
ELSE
BEGIN
	UPDATE [dbo].[ScheduleTaskParameters]
    SET [DefaultValue] = '',[ParameterOrder]=6
	WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'TASK_NAME'
END
GO 
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'ITEM_NAME' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'ITEM_NAME', N'STRING', '', 7)
END
ELSE
BEGIN
	UPDATE [dbo].[ScheduleTaskParameters]
    SET [DefaultValue] = '',[ParameterOrder]=7
	WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'ITEM_NAME'
END
GO 

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteAuditLogRecords')
DROP PROCEDURE [dbo].[DeleteAuditLogRecords]
GO
CREATE PROCEDURE [dbo].[DeleteAuditLogRecords]
(
	@RecordsCount int output,
	@ActorID int,
	@UserID int,
	@ItemID int,
	@ItemName nvarchar(100),
	@StartDate datetime,
	@EndDate datetime,
	@SeverityID int,
	@SourceName varchar(100),
	@TaskName varchar(100)
)
AS

IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
BEGIN
RAISERROR('You are not allowed to access this account', 16, 1)
RETURN
END

DECLARE @IsAdmin bit
SET @IsAdmin = 0
SET @RecordsCount = 0
IF EXISTS(SELECT UserID FROM Users WHERE UserID = @ActorID AND RoleID = 1)
SET @IsAdmin = 1

SELECT @RecordsCount = COUNT(*) FROM AuditLog
WHERE (dbo.CheckUserParent(@UserID, UserID) = 1 OR (UserID IS NULL AND @IsAdmin = 1))
AND StartDate BETWEEN @StartDate AND @EndDate
AND ((@SourceName = '') OR (@SourceName <> '' AND SourceName = @SourceName))
AND ((@TaskName = '') OR (@TaskName <> '' AND TaskName = @TaskName))
AND ((@ItemID = 0) OR (@ItemID > 0 AND ItemID = @ItemID))
AND ((@ItemName = '') OR (@ItemName <> '' AND ItemName LIKE @ItemName) OR (@itemName='__BLANK' AND ItemName =''))

DELETE FROM AuditLog
WHERE (dbo.CheckUserParent(@UserID, UserID) = 1 OR (UserID IS NULL AND @IsAdmin = 1))
AND StartDate BETWEEN @StartDate AND @EndDate
AND ((@SourceName = '') OR (@SourceName <> '' AND SourceName = @SourceName))
AND ((@TaskName = '') OR (@TaskName <> '' AND TaskName = @TaskName))
AND ((@ItemID = 0) OR (@ItemID > 0 AND ItemID = @ItemID))
AND ((@ItemName = '') OR (@ItemName <> '' AND ItemName LIKE @ItemName)  OR (@itemName='__BLANK' AND ItemName =''))

RETURN
GO
");
		}

		public override void Down()
		{
			throw new NotImplementedException();
		}

        #endregion

    }
}
