/*
 * Redefines GetSchedulesPaged, which returns a page of schedules for a package, and for its
 * subtree when @Recursive is set, after an actor rights check. The procedure builds a WHERE
 * condition string from the filter arguments and splices it, with the sort column, into dynamic
 * SQL. It runs that SQL through sp_executesql, passing the filter value and paging numbers as
 * parameters. The batch returns two result sets: the total count of matching schedules, then the
 * requested page with task, package, owner, latest scheduler audit result and notification group
 * names.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4606, "[#13439] Fix GetSchedulesPaged - compound identifier S.ScheduleID binding error")]
    public class Migration4606 : Migration
    {
        /// <summary>
        /// The condition starts as '1 = 1' so that each filter can just append ' AND ...'. A column
        /// plus a value filters that column alone. A value with no column searches name, user,
        /// e-mail and groups, and compares ScheduleTypeID against the value with its spaces
        /// removed. EnabledFilter 0 or 1 adds an Enabled test, and any other value adds none. Any
        /// LastResultFilter other than -1 is compared with the newest SCHEDULER audit severity,
        /// which counts as 0 when none exists.
        /// </summary>
        public override void Up()
        {
            // Matching rows are numbered by ROW_NUMBER over @SortColumn, which falls back to
            // S.ScheduleName ASC. The page keeps RowNumber from @StartRow to @StartRow +
            // @MaximumRows - 1, so numbering is 1-based: StartRow 11 with MaximumRows 10 returns
            // rows 11 to 20. Both CTEs are read under the alias S, so S.Enabled and S.ScheduleID
            // in the condition bind to the CTE columns. STUFF(..., 1, 2, '') drops the leading
            // separator from the FOR XML PATH list, so ', A, B' becomes 'A, B'.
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
    SELECT S.ScheduleId, S.NotificationGroups, ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') FROM FilteredData AS S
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

        public override void Down()
        {
        }
    }
}
