/*
 * Replaces the stored procedure that returns one page of scheduled tasks for a package, optionally
 * with its sub-packages, plus the total match count. It validates the filter and sort column
 * names, builds a WHERE condition, and runs dynamic SQL through sp_executesql. That SQL returns
 * two result sets: the count of matching schedules, then the page rows with owner, package,
 * notification email and a comma-joined list of notification group names. Row numbers are held in
 * a table variable so the page is cut from one fixed ordering.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The version number places this after the earlier migrations. FluentMigrator applies versions
    /// in ascending order and records each one, so Up runs once per database.
    /// </summary>
    [Migration(4600, "#13437, [Account > Scheduled Task] Add Notification Groups to Scheduled Tasks Grid and Fix Email for Send Sorting")]

    public class Migration4600 : Migration
    {
        /// <summary>
        /// Before validation, the procedure splits a trailing ASC or DESC off the sort column. For
        /// example, 'S.ScheduleName desc' yields field 'S.ScheduleName' and direction ' DESC',
        /// passes the check for letters, digits, underscore and dot, and is rebuilt as
        /// 'S.ScheduleName DESC'. A value like 'Name, Id' fails on the comma and raises 'Invalid
        /// sort column'. An empty sort falls back to 'S.ScheduleName ASC'. A LastResultFilter other
        /// than -1 matches the severity of the newest SCHEDULER audit entry, or 0 when there is
        /// none.
        /// </summary>
        public override void Up()
        {
            // Both early RETURNs happen before OpenCYNEDEXKey, so no close is needed on those
            // paths. The filter column is checked before NotificationGroups is rewritten to an
            // ISNULL expression, whose parentheses and comma would otherwise fail the check. Only
            // column names are concatenated into @sql; @FilterValue is passed as a parameter.
            // Paging uses ROW_NUMBER's 1-based numbers: StartRow 11 with MaximumRows 10 selects
            // rows 11 to 20. STUFF strips the leading ', ' from the FOR XML PATH list, so groups A
            // and B become 'A, B', and no groups gives NULL.
            Execute.Sql(@"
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

    -- Column names must be plain (optionally qualified) identifiers
    IF @FilterColumn IS NOT NULL AND PATINDEX('%[^a-zA-Z0-9_.]%', @FilterColumn) > 0
    BEGIN
        RAISERROR('Invalid filter column', 16, 1)
        RETURN
    END

    DECLARE @SortField nvarchar(50), @SortDir nvarchar(5)
    SET @SortField = LTRIM(RTRIM(ISNULL(@SortColumn, '')))
    SET @SortDir = ''
    IF UPPER(RIGHT(@SortField, 5)) = ' DESC'
    BEGIN
        SET @SortDir = ' DESC'
        SET @SortField = RTRIM(LEFT(@SortField, LEN(@SortField) - 5))
    END
    ELSE IF UPPER(RIGHT(@SortField, 4)) = ' ASC'
    BEGIN
        SET @SortDir = ' ASC'
        SET @SortField = RTRIM(LEFT(@SortField, LEN(@SortField) - 4))
    END
    IF PATINDEX('%[^a-zA-Z0-9_.]%', @SortField) > 0
    BEGIN
        RAISERROR('Invalid sort column', 16, 1)
        RETURN
    END
    IF @SortField <> ''
        SET @SortColumn = @SortField + @SortDir

    EXEC OpenCYNEDEXKey

    IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
        RAISERROR('You are not allowed to access this package', 16, 1)

    DECLARE @condition nvarchar(MAX)
    SET @condition = '1 = 1'

    -- FilterColumn specific
    IF @FilterColumn = 'NotificationGroups'
        SET @FilterColumn = 'ISNULL(NotificationGroups, '''')'
    IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
        AND @FilterValue <> '' AND @FilterValue IS NOT NULL
        SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
    ELSE IF @FilterValue <> '' AND @FilterValue IS NOT NULL
        SET @condition = @condition + ' AND (ScheduleName LIKE @FilterValue OR Username LIKE @FilterValue OR ISNULL(EmailForSend, '''') LIKE @FilterValue OR ISNULL(NotificationGroups, '''') LIKE @FilterValue OR ScheduleTypeID LIKE REPLACE(@FilterValue, '' '', ''''))'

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

    DECLARE @sql nvarchar(max)    
    SET @sql = '
    WITH CountData AS (
    SELECT S.*, U.UserName, SP.ParameterValue AS EmailForSend, P.PackageName,
    STUFF((
        SELECT '', '' + NG.Name
            FROM NotificationGroups AS NG
            INNER JOIN NotificationGroupSchedules NGS ON NGS.NotificationGroupId = NG.Id
            WHERE NGS.ScheduleId = S.ScheduleID
            FOR XML PATH('''')
        ), 1, 2, '''') AS NotificationGroups
        FROM Schedule AS S
        INNER JOIN dbo.PackagesTree(@PackageID, @Recursive) AS PT ON S.PackageID = PT.PackageID
        INNER JOIN Packages AS P ON S.PackageID = P.PackageID
        INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
        LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = S.ScheduleID 
        AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'', ''EMAIL_ADDRESSES_TO_NOTIFY'')    
    )
    SELECT COUNT(S.ScheduleID)
    FROM CountData AS S    
    WHERE ' + @condition + '   
    
    DECLARE @Schedules AS TABLE (ScheduleID INT, NotificationGroups NVARCHAR(MAX), RowNumber INT);

    WITH FilteredData AS (
    SELECT S.*, U.UserName, SP.ParameterValue AS EmailForSend, P.PackageName,
    STUFF((
        SELECT '', '' + NG.Name
            FROM NotificationGroups AS NG
            INNER JOIN NotificationGroupSchedules NGS ON NGS.NotificationGroupId = NG.Id
            WHERE NGS.ScheduleId = S.ScheduleID
            FOR XML PATH('''')
        ), 1, 2, '''') AS NotificationGroups
        FROM Schedule AS S
        INNER JOIN dbo.PackagesTree(@PackageID, @Recursive) AS PT ON S.PackageID = PT.PackageID
        INNER JOIN Packages AS P ON S.PackageID = P.PackageID
        INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
        LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = S.ScheduleID 
        AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'', ''EMAIL_ADDRESSES_TO_NOTIFY'')    
    )     
    INSERT INTO @Schedules
    SELECT ScheduleId, NotificationGroups, ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') FROM FilteredData
    WHERE ' + @condition + '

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
        SP.ParameterValue AS EmailForSend,
        STEMP.NotificationGroups
    FROM @Schedules AS STEMP
    INNER JOIN Schedule AS S ON STEMP.ScheduleID = S.ScheduleID
    INNER JOIN ScheduleTasks AS ST ON S.TaskID = ST.TaskID
    INNER JOIN Packages AS P ON S.PackageID = P.PackageID
    INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID   
    LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = S.ScheduleID 
        AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'', ''EMAIL_ADDRESSES_TO_NOTIFY'')    
    WHERE RowNumber BETWEEN @StartRow AND @StartRow + @MaximumRows - 1
    ORDER BY ' + @SortColumn + '
    '    
    exec sp_executesql @sql, N'@PackageID int, @StartRow int, @MaximumRows int, @Recursive bit, @LastResultFilter int, @FilterValue nvarchar(50)',
    @PackageID, @StartRow, @MaximumRows, @Recursive, @LastResultFilter, @FilterValue

    EXEC CloseCYNEDEXKey
END
GO
");
        }
        /// <summary>
        /// FluentMigrator calls Down when migrating below this version. Throwing
        /// NotSupportedException stops that rollback, because this migration keeps no copy of the
        /// earlier procedure text to restore.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
