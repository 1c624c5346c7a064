/*
 * Extends SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED with three Boolean INCLUDE_ parameters and an
 * ITEM_NAME filter, and recreates DeleteAuditLogRecords with source, task and item filters. The
 * task and view rows use the same guarded inserts as 2283, so they change nothing once 2283 has
 * run. Every parameter is upserted with both DefaultValue and ParameterOrder, fixing the order 1
 * to 7 as INCLUDE_INFORMATION, INCLUDE_WARNING, INCLUDE_ERROR, NUMBER_OF_DAYS, SOURCE_NAME,
 * TASK_NAME and ITEM_NAME.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// The description matches that of 2283, but FluentMigrator tells the two apart by version number,
/// so both run, 2283 first.
/// </summary>
[Migration(2286, "Adds ability to schedule removal of distinct types from Audit Log")]
public class Migration2286 : Migration
{
    /// <summary>
    /// DROP and CREATE of DeleteAuditLogRecords sit in separate batches because CREATE PROCEDURE
    /// must be the first statement of its batch. Dropping first lets CREATE succeed whether or not
    /// the procedure existed.
    /// </summary>
    public override void Up()
    {
        // Upsert trace after 2283: NUMBER_OF_DAYS exists at order 1, so the ELSE branch keeps its
        // default at 180 and sets its order to 4. SOURCE_NAME and TASK_NAME move from 2 and 3 to 5
        // and 6. The three INCLUDE_ rows and ITEM_NAME are new and take orders 1, 2, 3 and 7.
        // Boolean defaults are stored as the text 'true'.
        Execute.Sql("""

        IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED')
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

        """);
    }

    /// <summary>
    /// Down runs no statements, so a rollback keeps the parameter rows and the recreated procedure.
    /// </summary>
    public override void Down()
    {
    }
}
