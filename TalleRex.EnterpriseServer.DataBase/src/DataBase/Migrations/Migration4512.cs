/*
 * Redefines the GetSchedulesPaged procedure, which returns one page of scheduled tasks for a
 * package, and adds a filter on each schedule's last result. After a package-rights check, it
 * builds a WHERE condition and an ORDER BY clause as strings and splices both into a dynamic
 * query. That query runs through sp_executesql with the user values passed as parameters. It
 * returns two result sets: the total count of matching rows, then the requested page with package,
 * owner and notification address columns.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4512, "[#13372] Update GetSchedulesPaged procedure to support LastResult filter")]
    public class Migration4512 : Migration
    {
        public override void Up()
        {
            // Sorting defaults to S.ScheduleName ASC. A trailing ASC or DESC is cut off and
            // reattached after quoting, so 'U.Username DESC' becomes [U].[Username] DESC. Rows are
            // numbered from 1, and the page runs from StartRow to StartRow + MaximumRows - 1, so
            // StartRow 11 with MaximumRows 10 yields rows 11 to 20. Doubled quotes inside the
            // string become single quotes in the dynamic SQL.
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

    DECLARE @condition nvarchar(1000)
    SET @condition = '1 = 1'

    -- FilterColumn specific
    IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
        AND @FilterValue <> '' AND @FilterValue IS NOT NULL
    BEGIN
        DECLARE @FilterColumnName nvarchar(300)
        SET @FilterColumnName = QUOTENAME(PARSENAME(@FilterColumn, 1))
        IF PARSENAME(@FilterColumn, 2) IS NOT NULL
            SET @FilterColumnName = QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.' + @FilterColumnName
        SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FilterValue'
    END
    ELSE IF @FilterValue <> '' AND @FilterValue IS NOT NULL
        SET @condition = @condition + ' AND (S.ScheduleName LIKE @FilterValue OR U.Username LIKE @FilterValue OR ISNULL(SP.ParameterValue, '''') LIKE @FilterValue OR S.ScheduleTypeID LIKE REPLACE(@FilterValue, '' '', ''''))'

    -- Enabled filter
    IF @EnabledFilter = 0
        SET @condition = @condition + ' AND S.Enabled = 0'
    ELSE IF @EnabledFilter = 1
        SET @condition = @condition + ' AND S.Enabled = 1'

    -- LastResult filter
    IF @LastResultFilter != -1
        SET @condition = @condition + ' AND ISNULL((SELECT TOP 1 SeverityID FROM AuditLog WHERE ItemID = S.ScheduleID AND SourceName = ''SCHEDULER'' ORDER BY StartDate DESC), 0) = @LastResultFilter'

    -- Sort fallback
    IF @SortColumn IS NULL OR @SortColumn = ''
        SET @SortColumn = 'S.ScheduleName ASC'

    DECLARE @SortDirection nvarchar(5)
    DECLARE @OrderBy nvarchar(300)
    SET @SortColumn = LTRIM(RTRIM(@SortColumn))
    SET @SortDirection = ' ASC'
    IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
    BEGIN
        SET @SortDirection = ' DESC'
        SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
    END
    ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
        SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))

    SET @OrderBy = QUOTENAME(PARSENAME(@SortColumn, 1))
    IF PARSENAME(@SortColumn, 2) IS NOT NULL
        SET @OrderBy = QUOTENAME(PARSENAME(@SortColumn, 2)) + '.' + @OrderBy
    SET @OrderBy = @OrderBy + @SortDirection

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
        SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderBy + ') AS Row,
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
        ISNULL((SELECT TOP 1 SeverityID FROM AuditLog 
                WHERE ItemID = S.ScheduleID AND SourceName = ''SCHEDULER'' 
                ORDER BY StartDate DESC), 0) AS LastResult,
        ISNULL((SELECT TOP 1 RecordID FROM AuditLog 
                WHERE ItemID = S.ScheduleID AND SourceName = ''SCHEDULER'' 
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
    ORDER BY ' + @OrderBy + '
    '

	exec sp_executesql @sql, N'@PackageID int, @StartRow int, @MaximumRows int, @Recursive bit, @LastResultFilter int, @FilterValue nvarchar(50)',
	@PackageID, @StartRow, @MaximumRows, @Recursive, @LastResultFilter, @FilterValue

    EXEC CloseCYNEDEXKey
END
");
        }

        public override void Down()
        {
        }
    }
}
