/*
 * Moves the existing audit log aside as an archive and rebuilds it as a new table, then reworks
 * the stored procedures, scheduler tasks, encryption helpers and view that use it. The whole
 * change is one SQL Server script held in a constant, and Up hands it to FluentMigrator in a
 * single Execute.Sql call. The script renames AuditLog to AuditLogArchive and creates a fresh
 * AuditLog with an encrypted ExecutionLog column and covering indexes. It then points the archive
 * procedures at the renamed table and schedule paging at the new one, and registers two archive
 * cleanup tasks with default parameters. Most steps first check sys.objects or the task tables, so
 * a rerun skips work already done.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 4581 sets this migration's place in FluentMigrator's ascending run order; once Up
    /// succeeds the version is recorded, so the migration is not applied again to that database.
    /// </summary>
    [Migration(4581, "#6387 Audit Log - refactor db to dedicate Execution log")]
    public class Migration4581 : Migration
    {
        /// <summary>
        /// GO lines split the script into batches, since CREATE PROCEDURE, FUNCTION and VIEW must
        /// each open one. The rename has to come before the new CREATE TABLE because both use the
        /// name AuditLog, and the AuditLogArchive check stops a rerun from renaming the new table.
        /// The four nonclustered indexes key on StartDate and FinishDate, alone or after ItemId
        /// plus SourceName, UserId or PackageId, and include every other column except
        /// ExecutionLog. ExecutionLog is varbinary: CYNEDEXEncryptBigStringToBinary turns NVARCHAR
        /// text into bytes and encrypts them with CYNEDEXEncryptBigData, and AuditLogDecrypted
        /// converts stored values back to NVARCHAR(MAX), leaving NULL as NULL.
        /// </summary>
        const string Sql = @"SET QUOTED_IDENTIFIER ON
SET ARITHABORT ON
SET NUMERIC_ROUNDABORT OFF
SET CONCAT_NULL_YIELDS_NULL ON
SET ANSI_NULLS ON
SET ANSI_PADDING ON
SET ANSI_WARNINGS ON
GO

-- Rename the existing AuditLog table
IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'AuditLogArchive')
BEGIN
    EXECUTE sp_rename N'dbo.AuditLog', N'AuditLogArchive', 'OBJECT'
    ALTER TABLE dbo.AuditLogArchive SET (LOCK_ESCALATION = TABLE)
END

-- Create the new AuditLog table
IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'AuditLog')
BEGIN
    CREATE TABLE [dbo].[AuditLog](
        [Id] [bigint] IDENTITY(1,1) NOT NULL,
        [UserId] [int] NOT NULL,
        [Username] [nvarchar](50) COLLATE Latin1_General_CI_AS NULL,
        [ItemId] [int] NOT NULL,
        [SeverityId] [int] NOT NULL,
        [StartDate] [datetimeoffset](7) NOT NULL,
        [FinishDate] [datetimeoffset](7) NOT NULL,
        [SourceName] [varchar](50) COLLATE Latin1_General_CI_AS NULL,
        [TaskName] [varchar](50) COLLATE Latin1_General_CI_AS NULL,
        [ItemName] [nvarchar](100) COLLATE Latin1_General_CI_AS NULL,
        [PackageId] [int] NOT NULL,
        [ExecutionLog] [varbinary](max) NULL,
     CONSTRAINT [PK_AuditLog] PRIMARY KEY CLUSTERED 
    (
        [Id] ASC
    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY]
    
    -- Primary index for date range queries (most common query pattern)
    CREATE NONCLUSTERED INDEX [IX_AuditLog_StartFinishDate_Covering] ON [dbo].[AuditLog]
    (
        [StartDate] ASC,
        [FinishDate] ASC
    )
    INCLUDE([ItemId], [SourceName], [SeverityId], [UserId], [PackageId], [TaskName], [ItemName], [Username], [Id]) 
    WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY];
    
    -- Index for ItemId + SourceName filtering
    CREATE NONCLUSTERED INDEX [IX_AuditLog_ItemId_SourceName_StartFinishDate] ON [dbo].[AuditLog]
    (
        [ItemId] ASC,
        [SourceName] ASC,
        [StartDate] ASC,
        [FinishDate] ASC
    )
    INCLUDE([SeverityId], [UserId], [PackageId], [TaskName], [ItemName], [Username], [Id])
    WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY];
    
    -- Index for UserId queries (for non-admin users)
    CREATE NONCLUSTERED INDEX [IX_AuditLog_UserId_StartFinishDate] ON [dbo].[AuditLog]
    (
        [UserId] ASC,
        [StartDate] ASC,
        [FinishDate] ASC
    )
    INCLUDE([ItemId], [SourceName], [SeverityId], [PackageId], [TaskName], [ItemName], [Username], [Id]) 
    WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY];
    
    -- Index for PackageId queries
    CREATE NONCLUSTERED INDEX [IX_AuditLog_PackageId_StartFinishDate] ON [dbo].[AuditLog]
    (
        [PackageId] ASC,
        [StartDate] ASC,
        [FinishDate] ASC
    )
    INCLUDE([ItemId], [SourceName], [SeverityId], [UserId], [TaskName], [ItemName], [Username], [Id]) 
    WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY];

END


-- Delete unused Stored Procedure
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddAuditLogRecord')
DROP PROCEDURE [dbo].[AddAuditLogRecord]
GO

/****** Alter Stored Procedure ******/
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteAuditLogRecords')
DROP PROCEDURE [dbo].[DeleteAuditLogRecords]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE[dbo].[DeleteAuditLogRecords]
(
    @RecordsCount int output,
    @ActorId int,
    @UserId int,
    @ItemId int,
    @ItemName nvarchar(100),
    @StartDate [datetimeoffset](7),
    @EndDate [datetimeoffset](7),
    @SeverityId int,
    @SourceName varchar(100),
    @TaskName varchar(100)
)
AS

IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

DECLARE @IsAdmin bit
SET @IsAdmin = 0
SET @RecordsCount = 0
IF EXISTS(SELECT UserId FROM Users WHERE UserId = @ActorId AND RoleId = 1)
SET @IsAdmin = 1

SET @RecordsCount = 0;
DECLARE @count int;
WHILE (1=1)
BEGIN
    DELETE TOP(1000) FROM AuditLog
    WHERE(dbo.CheckUserParent(@UserId, UserId) = 1 OR ((UserId IS NULL OR NOT EXISTS(SELECT U.UserID FROM Users AS U WHERE U.UserID = AuditLog.UserId)) AND @IsAdmin = 1))
    AND StartDate BETWEEN @StartDate AND @EndDate
    AND((@SourceName = '') OR (@SourceName <> '' AND SourceName = @SourceName))
    AND((@TaskName = '') OR (@TaskName <> '' AND TaskName = @TaskName))
    AND((@ItemId = 0) OR (@ItemId > 0 AND ItemId = @ItemId))
    AND((@ItemName = '') OR (@ItemName <> '' AND ItemName LIKE @ItemName) OR (@itemName = '__BLANK' AND ItemName = ''))
    AND((@SeverityId < 0) OR (@SeverityId >= 0 AND @SeverityId = SeverityId))

    SET @count = @@rowcount;
    SET @RecordsCount = @RecordsCount + @count;
    IF @count < 1000
        BREAK;
    WAITFOR DELAY '00:00:01';
END;

RETURN
GO

/****** Create with the new name AuditLogArchive ******/
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteAuditLogArchiveRecords')
DROP PROCEDURE [dbo].[DeleteAuditLogArchiveRecords]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[DeleteAuditLogArchiveRecords]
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

SET @RecordsCount = 0;
DECLARE @count int;
WHILE (1=1)
BEGIN
    DELETE TOP(1000) FROM AuditLogArchive
    WHERE(dbo.CheckUserParent(@UserID, UserID) = 1 OR ((UserID IS NULL OR NOT EXISTS(SELECT U.UserID FROM Users AS U WHERE U.UserID = AuditLogArchive.UserID)) AND @IsAdmin = 1))
    AND StartDate BETWEEN @StartDate AND @EndDate
    AND((@SourceName = '') OR (@SourceName <> '' AND SourceName = @SourceName))
    AND((@TaskName = '') OR (@TaskName <> '' AND TaskName = @TaskName))
    AND((@ItemID = 0) OR (@ItemID > 0 AND ItemID = @ItemID))
    AND((@ItemName = '') OR (@ItemName <> '' AND ItemName LIKE @ItemName) OR (@itemName = '__BLANK' AND ItemName = ''))
    AND((@SeverityID < 0) OR (@SeverityID >= 0 AND @SeverityID = SeverityID))

    SET @count = @@rowcount;
    SET @RecordsCount = @RecordsCount + @count;
    IF @count < 1000
        BREAK;
    WAITFOR DELAY '00:00:01';
END;

RETURN;
GO


/****** Alter Stored Procedure ******/
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAuditLogRecord')
DROP PROCEDURE [dbo].[GetAuditLogRecord]
GO

/****** Create with new name AuditLogArchive ******/
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAuditLogArchiveRecord')
DROP PROCEDURE [dbo].[GetAuditLogArchiveRecord]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetAuditLogArchiveRecord]
(
    @RecordID varchar(32)
)
AS
EXEC OpenCYNEDEXKey

SELECT
    L.RecordID,
    L.SeverityID,
    L.StartDate,
    L.FinishDate,
    L.ItemID,
    L.SourceName,
    L.TaskName,
    L.ItemName,
    ExecutionLog = dbo.NewBigFieldDecrypt(L.ExecutionLog),

    ISNULL(L.UserID, 0) AS UserID,
    L.Username,
    U.FirstName,
    U.LastName,
    U.FullName,
    ISNULL(U.RoleID, 0) AS RoleID,
    U.Email
FROM AuditLogArchive AS L
LEFT OUTER JOIN UsersDecrypted AS U ON L.UserID = U.UserID
WHERE RecordID = @RecordID

EXEC CloseCYNEDEXKey
RETURN
GO


/****** Alter Stored Procedure ******/
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAuditLogRecordsPaged')
DROP PROCEDURE [dbo].[GetAuditLogRecordsPaged]
GO

/****** Create with new name AuditLogArchive ******/
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAuditLogArchiveRecordsPaged')
DROP PROCEDURE [dbo].[GetAuditLogArchiveRecordsPaged]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetAuditLogArchiveRecordsPaged]
(
    @ActorID int,
    @UserID int,
    @PackageID int,
    @ItemID int,
    @ItemName nvarchar(100),
    @StartDate datetime,
    @EndDate datetime,
    @SourceName varchar(100),
    @TaskName varchar(100),
    @CustomerID int,
    @CustomerOrganizationID int,
    @SortColumn nvarchar(50),
    @StartRow int,
    @MaximumRows int,
    @IsInformation bit,
    @IsWarning bit,
    @IsError bit,
    @WithExecutionLog bit
)
AS
EXEC OpenCYNEDEXKey


IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
BEGIN
RAISERROR('You are not allowed to access this account', 16, 1)
EXEC CloseCYNEDEXKey
RETURN
END

DECLARE @OrganizationItemTypeID int
SELECT @OrganizationItemTypeID = ISNULL(ItemTypeID, -1) FROM ServiceItemTypes WHERE DisplayName = 'Organization'

IF @SourceName IS NULL SET @SourceName = ''
IF @TaskName IS NULL SET @TaskName = ''
IF @ItemName IS NULL SET @ItemName = ''
IF @CustomerID IS NULL SET @CustomerID = 0
IF @CustomerOrganizationID IS NULL SET @CustomerOrganizationID = 0

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'L.StartDate DESC'

IF @SortColumn LIKE '%[^A-Za-z0-9_., ]%'
BEGIN
    RAISERROR('Invalid sort column', 16, 1)
    EXEC CloseCYNEDEXKey
    RETURN
END


DECLARE @sql nvarchar(4000)

DECLARE @IsAdmin bit
SET @IsAdmin = 0
IF EXISTS(SELECT UserID FROM UsersDecrypted WHERE UserID = @ActorID AND RoleID = 1)
SET @IsAdmin = 1

SET @sql = '
DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows
DECLARE @Records TABLE
(
    ItemPosition int IDENTITY(1,1),
    RecordID varchar(32),
    UsernameCustomerOrganization varchar(max)
)
INSERT INTO @Records (RecordID, UsernameCustomerOrganization)
SELECT
    L.RecordID,
    CASE ISNULL(SI.ItemName, '''')
        WHEN '''' THEN 
            CASE ISNULL(U.FullName, '''')
                WHEN '''' THEN ISNULL(U.UserName, '''')
                ELSE ISNULL(U.UserName, '''') + '' / '' + U.FullName
            END
        ELSE
            CASE ISNULL(U.FullName, '''')
                WHEN '''' THEN ISNULL(U.UserName, '''') + '' / / '' + SI.ItemName
                ELSE ISNULL(U.UserName, '''') + '' / '' + U.FullName + '' / '' + SI.ItemName
            END
    END UsernameCustomerOrganization
FROM AuditLogArchive AS L
LEFT OUTER JOIN UsersDecrypted AS U ON L.UserID = U.UserID
LEFT OUTER JOIN ServiceItems AS SI ON L.ItemID = SI.ItemID AND SI.ItemTypeID = ' + CAST(@OrganizationItemTypeID AS varchar(max)) + '
LEFT OUTER JOIN Packages P ON P.PackageID = L.PackageId
LEFT OUTER JOIN Packages SIP ON SIP.PackageID = SI.PackageID
WHERE L.StartDate BETWEEN @StartDate AND @EndDate
AND ((@SourceName = '''') OR (@SourceName <> '''' AND L.SourceName = @SourceName))
AND ((@TaskName = '''') OR (@TaskName <> '''' AND L.TaskName = @TaskName))
AND ((@ItemID = 0) OR (@ItemID > 0 AND L.ItemID = @ItemID))
AND ((@ItemName = '''') OR (@ItemName <> '''' AND L.ItemName LIKE @ItemName))
AND ((@CustomerID = 0) OR (@CustomerID > 0 AND (U.UserID = @CustomerID OR P.UserID=@CustomerID OR SIP.UserID=@CustomerID)))
AND ((@CustomerOrganizationID = 0) OR (@CustomerOrganizationID > 0 AND L.ItemID = @CustomerOrganizationID)) '

IF @IsAdmin = 0
    SET @sql = @sql + ' AND (dbo.CheckUserParent(@UserID, L.UserID) = 1) '

IF @PackageID > 0
    SET @sql = @sql + ' AND (L.PackageID = @PackageID) '

IF @IsInformation = 1 OR @IsWarning = 1 OR @IsError = 1
    SET @sql = @sql + ' AND ( L.SeverityID IN (-1 '

IF @IsInformation = 1
    SET @sql = @sql + ' ,0 '

IF @IsWarning = 1
    SET @sql = @sql + ' ,1 '

IF @IsError = 1
    SET @sql = @sql + ' ,2 '

IF @IsInformation = 1 OR @IsWarning = 1 OR @IsError = 1
    SET @sql = @sql + ' ))'


IF @SortColumn <> '' AND @SortColumn IS NOT NULL
SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

SET @sql = @sql + ' SELECT COUNT(RecordID) FROM @Records;
SELECT
    TL.RecordID,
    L.SeverityID,
    L.StartDate,
    L.FinishDate,
    L.ItemID,
    L.SourceName,
    L.TaskName,
    L.ItemName,
    ExecutionLog = CASE WHEN @WithExecutionLog = 1 THEN dbo.NewBigFieldDecrypt(L.ExecutionLog) ELSE '''' END,
    ISNULL(L.UserID, 0) AS UserID,
    L.Username,
    U.FirstName,
    U.LastName,
    U.FullName,
    TL.UsernameCustomerOrganization,
    ISNULL(U.RoleID, 0) AS RoleID,
    U.Email,
    CASE U.IsPeer
        WHEN 1 THEN U.OwnerID
        ELSE U.UserID
    END EffectiveUserID
FROM @Records AS TL
INNER JOIN AuditLogArchive AS L ON TL.RecordID COLLATE Latin1_General_CI_AS = L.RecordID
LEFT OUTER JOIN UsersDecrypted AS U ON L.UserID = U.UserID
WHERE TL.ItemPosition BETWEEN @StartRow + 1 AND @EndRow'

exec sp_executesql @sql, N'@TaskName varchar(100), @SourceName varchar(100), @PackageID int, @ItemID int, @ItemName nvarchar(100), @StartDate datetime,
@EndDate datetime, @CustomerID int, @CustomerOrganizationID int, @StartRow int, @MaximumRows int, @UserID int, @ActorID int, @IsInformation bit, 
@IsWarning bit, @IsError bit, @IsAdmin bit, @WithExecutionLog bit',
@TaskName, @SourceName, @PackageID, @ItemID, @ItemName, @StartDate, @EndDate, @CustomerID, @CustomerOrganizationID, @StartRow, @MaximumRows, @UserID, @ActorID,
@IsInformation, @IsWarning, @IsError, @IsAdmin, @WithExecutionLog

EXEC CloseCYNEDEXKey
RETURN
GO

/****** Alter Stored Procedure ******/
SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

ALTER PROCEDURE [dbo].[GetSchedulesPaged]
(
    @ActorID int,
    @PackageID int,
    @Recursive bit,
    @FilterColumn nvarchar(50) = '',
    @FilterValue nvarchar(50) = '',
    @SortColumn nvarchar(50),
    @StartRow int,
    @MaximumRows int,
    @EnabledFilter int = -1,
    @LastResultFilter int = -1
)
AS
BEGIN

    EXEC OpenCYNEDEXKey

    IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
        RAISERROR('You are not allowed to access this package', 16, 1)

    DECLARE @condition nvarchar(1000)
    SET @condition = '1 = 1'

    -- FilterColumn specific
    IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
        AND @FilterValue <> '' AND @FilterValue IS NOT NULL
        SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
    ELSE IF @FilterValue <> '' AND @FilterValue IS NOT NULL
        SET @condition = @condition + ' AND (S.ScheduleName LIKE @FilterValue OR U.Username LIKE @FilterValue OR ISNULL(SP.ParameterValue, '''') LIKE @FilterValue OR S.ScheduleTypeID LIKE REPLACE(@FilterValue, '' '', ''''))'

    -- Enabled filter
    IF @EnabledFilter = 0
        SET @condition = @condition + ' AND S.Enabled = 0'
    ELSE IF @EnabledFilter = 1
        SET @condition = @condition + ' AND S.Enabled = 1'

    -- LastResult filter
    IF @LastResultFilter != -1
        SET @condition = @condition + ' AND ISNULL((SELECT TOP 1 SeverityId FROM AuditLog WHERE ItemId = S.ScheduleID AND SourceName = ''SCHEDULER'' ORDER BY StartDate DESC), 0) = @LastResultFilter'

    -- Sort fallback
    IF @SortColumn IS NULL OR @SortColumn = ''
        SET @SortColumn = 'S.ScheduleName ASC'

    IF @SortColumn LIKE '%[^A-Za-z0-9_., ]%'
        OR ISNULL(@FilterColumn, '') LIKE '%[^A-Za-z0-9_.]%'
    BEGIN
        RAISERROR('Invalid sort or filter column', 16, 1)
        EXEC CloseCYNEDEXKey
        RETURN
    END

    DECLARE @sql nvarchar(max)

    SET @sql = '
    SELECT COUNT(S.ScheduleID)
    FROM Schedule AS S
    INNER JOIN dbo.PackagesTree(@PackageID, @Recursive) AS PT ON S.PackageID = PT.PackageID
    INNER JOIN Packages AS P ON S.PackageID = P.PackageID
    INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
    LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = S.ScheduleID 
        AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'', ''EMAIL_ADDRESSES_TO_NOTIFY'')
    WHERE ' + @condition + '

    DECLARE @Schedules AS TABLE (ScheduleID INT);

    WITH TempSchedules AS (
        SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') AS Row,
               S.ScheduleID
        FROM Schedule AS S
        INNER JOIN Packages AS P ON S.PackageID = P.PackageID
        INNER JOIN dbo.PackagesTree(@PackageID, @Recursive) AS PT ON S.PackageID = PT.PackageID
        INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
        LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = S.ScheduleID 
            AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'', ''EMAIL_ADDRESSES_TO_NOTIFY'')
        WHERE ' + @condition + '
    )

    INSERT INTO @Schedules
    SELECT ScheduleID
    FROM TempSchedules
    WHERE TempSchedules.Row BETWEEN @StartRow AND @StartRow + @MaximumRows - 1

    SELECT
        S.ScheduleID,
        S.TaskID,
        ST.TaskType,
        ST.RoleID,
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
        S.MaxExecutionTime,
        S.MonthDay,
        S.WeekDays,
        ISNULL((SELECT TOP 1 SeverityId FROM AuditLog 
                WHERE ItemId = S.ScheduleID AND SourceName = ''SCHEDULER''
                ORDER BY StartDate DESC), 0) AS LastResult,
        ISNULL((SELECT TOP 1 Id FROM AuditLog
                WHERE ItemId = S.ScheduleID AND SourceName = ''SCHEDULER''
                ORDER BY StartDate DESC), 0) AS LastResultID,

        -- packages
        P.PackageID,
        P.PackageName,

        -- user
        P.UserID,
        U.Username,
        U.FirstName,
        U.LastName,
        U.FullName,
        U.RoleID,
        U.Email,
        SP.ParameterValue AS EmailForSend
    FROM @Schedules AS STEMP
    INNER JOIN Schedule AS S ON STEMP.ScheduleID = S.ScheduleID
    INNER JOIN ScheduleTasks AS ST ON S.TaskID = ST.TaskID
    INNER JOIN Packages AS P ON S.PackageID = P.PackageID
    INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
    LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = S.ScheduleID 
        AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'', ''EMAIL_ADDRESSES_TO_NOTIFY'')
    ORDER BY ' + @SortColumn + '
    '

    exec sp_executesql @sql, N'@PackageID int, @StartRow int, @MaximumRows int, @Recursive bit, @LastResultFilter int, @FilterValue nvarchar(50)',
    @PackageID, @StartRow, @MaximumRows, @Recursive, @LastResultFilter, @FilterValue

    EXEC CloseCYNEDEXKey
END
GO


-- Clean Audit Log Archive

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE')
BEGIN
    INSERT [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.CleanAuditLogArchiveTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE' AND [ParameterID]= N'NUMBER_OF_DAYS' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE', N'NUMBER_OF_DAYS', N'Integer', 180, 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED')
BEGIN
    INSERT [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.CleanAuditLogArchiveAdvTask, TalleRex.EnterpriseServer.Code', 1)
END
GO


IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED' AND [ParameterID]= N'INCLUDE_INFORMATION' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED', N'INCLUDE_INFORMATION', N'Boolean','true' , 1)
END
GO
 
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED' AND [ParameterID]= N'INCLUDE_WARNING' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED', N'INCLUDE_WARNING', N'Boolean', 'true', 2)
END
GO
 
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED' AND [ParameterID]= N'INCLUDE_ERROR' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED', N'INCLUDE_ERROR', N'Boolean', 'true', 3)
END
GO
 
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED' AND [ParameterID]= N'NUMBER_OF_DAYS' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED', N'NUMBER_OF_DAYS', N'Integer', 180, 4)
END
GO 

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED' AND [ParameterID]= N'SOURCE_NAME' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED', N'SOURCE_NAME', N'STRING', '', 5)
END
GO 

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED' AND [ParameterID]= N'TASK_NAME' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED', N'TASK_NAME', N'STRING', '', 6)
END
GO
 
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED' AND [ParameterID]= N'ITEM_NAME' )
BEGIN
	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ARCHIVE_ADVANCED', N'ITEM_NAME', N'STRING', '', 7)
END
GO 


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CYNEDEXEncryptBigStringToBinary')
DROP FUNCTION [dbo].[CYNEDEXEncryptBigStringToBinary]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE FUNCTION [dbo].[CYNEDEXEncryptBigStringToBinary](@Str NVARCHAR(MAX))
RETURNS VARBINARY(MAX)
AS
BEGIN
	DECLARE @encryptedBytes VARBINARY(MAX)
    DECLARE @StrBytes VARBINARY(MAX) = convert(varbinary(max), @Str)
	SET @encryptedBytes = dbo.CYNEDEXEncryptBigData(KEY_GUID('CYNEDEXSymmetricKey'), @StrBytes)
	RETURN @encryptedBytes
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'CYNEDEXDecryptBigBinary')
DROP PROCEDURE [dbo].[CYNEDEXDecryptBigBinary]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[CYNEDEXDecryptBigBinary]
(
	@Result NVARCHAR(MAX) OUTPUT,
	@Binary VARBINARY(MAX)
)
AS
	OPEN SYMMETRIC KEY CYNEDEXSymmetricKey DECRYPTION BY CERTIFICATE CYNEDEXEncryptCert
	SET @Result = dbo.CYNEDEXDecryptBigData(@Binary)
	CLOSE SYMMETRIC KEY CYNEDEXSymmetricKey
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'AuditLogDecrypted')
    DROP VIEW AuditLogDecrypted
GO

CREATE VIEW [dbo].[AuditLogDecrypted] AS
SELECT
    L.Id,
    L.UserId,
    L.SeverityId,
    L.StartDate,
    L.FinishDate,
    L.ItemId,
    L.SourceName,
    L.TaskName,
    L.ItemName,
    L.Username,
    CASE ISNULL(SI.ItemName, '')
        WHEN '' THEN
            CASE ISNULL(U.FullName, '')
                WHEN '' THEN ISNULL(U.UserName, '')
                ELSE ISNULL(U.UserName, '') + ' / ' + U.FullName
            END
        ELSE
            CASE ISNULL(U.FullName, '')
                WHEN '' THEN ISNULL(U.UserName, '') + ' / / ' + SI.ItemName
                ELSE ISNULL(U.UserName, '') + ' / ' + U.FullName + ' / ' + SI.ItemName
            END
    END AS UsernameCustomerOrganization,
    CASE
        WHEN L.ExecutionLog IS NOT NULL THEN CONVERT(NVARCHAR(MAX), dbo.CYNEDEXDecryptBigData(L.ExecutionLog))
        ELSE NULL
    END AS ExecutionLog,
    L.PackageId,
    P.UserID AS LogPackageUserId,
    SIP.UserID AS ServiceItemPackageUserId
FROM AuditLog AS L
LEFT OUTER JOIN UsersDecrypted AS U
    ON L.UserId = U.UserID
LEFT OUTER JOIN ServiceItems AS SI
    ON L.ItemId = SI.ItemID
    AND SI.ItemTypeID = (
        SELECT TOP 1 ItemTypeID
        FROM ServiceItemTypes
        WHERE DisplayName = 'Organization'
    )
LEFT OUTER JOIN Packages P
    ON P.PackageID = L.PackageId
LEFT OUTER JOIN Packages SIP
    ON SIP.PackageID = SI.PackageID;
GO";
        public override void Up()
        {
            // GetAuditLogArchiveRecordsPaged returns a count and then one page. Matching RecordIDs
            // go into a table variable in sort order with a 1-based ItemPosition, and positions
            // StartRow+1 to StartRow+MaximumRows come back, so StartRow 20 and MaximumRows 10
            // yield positions 21 to 30. The severity list is seeded with -1 so each flag can
            // append ',0', ',1' or ',2': Information plus Error gives IN (-1, 0, 2), and with no
            // flag set there is no severity filter. GetSchedulesPaged uses a 1-based StartRow, so
            // 1 and 10 give rows 1 to 10. It takes LastResult from the newest SCHEDULER row in the
            // new AuditLog, or 0 when there is none.
            Execute.Sql(Sql);
        }

        /// <summary>
        /// Down has no script. The rename, the new AuditLog table and the replaced procedures,
        /// tasks, functions and view stay in place, so a rollback below version 4581 cannot pass
        /// this migration.
        /// </summary>
        public override void Down()
        {
            // The exception stops the rollback with an error, so version 4581 stays recorded as
            // applied and nothing in the database is undone.
            throw new System.NotSupportedException();
        }
    }
}
