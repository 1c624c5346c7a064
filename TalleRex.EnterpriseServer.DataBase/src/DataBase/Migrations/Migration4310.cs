/*
 * Replaces the GetSchedulesPaged stored procedure so that each row of its paged scheduled-task
 * list carries an EmailForSend value. The procedure checks the actor's package rights and builds a
 * WHERE condition and an ORDER BY from the filter and sort arguments. It then runs one dynamic
 * batch through sp_executesql that returns two result sets: first the total count of matching
 * rows, then the requested page. The count, the row numbering and the page all join
 * ScheduleParameters on the same five notification parameter IDs, so filtering on the email value
 * and showing it use the same rows.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator orders migrations by this version number and records each one it applies, so
    /// Up runs once per database, after every lower version.
    /// </summary>
    [Migration(4310, "#12441: [Account > Scheduled Tasks] Issue with \"Email for Send\" column")]
    public class Migration4310 : Migration
    {
        /// <summary>
        /// When both the filter column and the filter value are non-blank, the column must pass the
        /// same one- or two-part PARSENAME check as the sort column and is compared with LIKE.
        /// Otherwise the condition matches the value against ScheduleName, Username or the email
        /// parameter, with a missing parameter read as an empty string. The filter value itself
        /// reaches the query only as an sp_executesql parameter, not as concatenated text.
        /// </summary>
        public override void Up()
        {
            // A sort argument such as 'U.Username DESC' is trimmed, its trailing ' DESC' or ' ASC'
            // is split off, and the remaining name is checked with PARSENAME. An empty name, or
            // one with three or more parts, raises 'Invalid sort column' and then calls
            // CloseCYNEDEXKey and returns. The kept parts are wrapped with QUOTENAME, giving
            // '[U].[Username] DESC', which is used by both ROW_NUMBER and the final ORDER BY. A
            // blank sort argument defaults to 'S.ScheduleName ASC'. Row numbers start at 1, so
            // StartRow 11 with MaximumRows 10 returns rows 11 through 20.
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
    @MaximumRows int
)
AS
BEGIN

EXEC OpenCYNEDEXKey


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @condition nvarchar(400)
SET @condition = ' 1 = 1 '

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
AND @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
    SET @FilterColumn = LTRIM(RTRIM(@FilterColumn))
    IF PARSENAME(@FilterColumn, 1) IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
    BEGIN
        RAISERROR('Invalid filter column', 16, 1)
        EXEC CloseCYNEDEXKey
        RETURN
    END
    SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'
END
ELSE SET @condition = ' S.ScheduleName LIKE @FilterValue OR U.Username LIKE @FilterValue OR ISNULL(SP.ParameterValue, '''') LIKE @FilterValue'

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'S.ScheduleName ASC'

DECLARE @SortDirection nvarchar(5)
SET @SortDirection = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
    SET @SortDirection = ' DESC'
    SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
    SET @SortDirection = ' ASC'
    SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

IF PARSENAME(@SortColumn, 1) IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
    RAISERROR('Invalid sort column', 16, 1)
    EXEC CloseCYNEDEXKey
    RETURN
END

DECLARE @OrderBy nvarchar(300)
SET @OrderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(S.ScheduleID) 
FROM Schedule AS S
INNER JOIN dbo.PackagesTree(@PackageID, @Recursive) AS PT ON S.PackageID = PT.PackageID
INNER JOIN Packages AS P ON S.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = S.ScheduleID AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'')
WHERE ' + @condition + '

DECLARE @Schedules AS TABLE
(
    ScheduleID INT
);

WITH TempSchedules AS (
    SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderBy + ') AS Row,
        S.ScheduleID
    FROM Schedule AS S
    INNER JOIN Packages AS P ON S.PackageID = P.PackageID
    INNER JOIN dbo.PackagesTree(@PackageID, @Recursive) AS PT ON S.PackageID = PT.PackageID
    INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
    LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = S.ScheduleID AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'')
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
    ISNULL((SELECT TOP 1 SeverityID FROM AuditLog WHERE ItemID = S.ScheduleID AND SourceName = ''SCHEDULER'' ORDER BY StartDate DESC), 0) AS LastResult,
    ISNULL((SELECT TOP 1 RecordID FROM AuditLog WHERE ItemID = S.ScheduleID AND SourceName = ''SCHEDULER'' ORDER BY StartDate DESC), 0) AS LastResultID,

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
LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = S.ScheduleID AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'')
ORDER BY ' + @OrderBy + ' ';

exec sp_executesql @sql, N'@PackageID int, @StartRow int, @MaximumRows int, @Recursive bit, @FilterValue nvarchar(50)',
@PackageID, @StartRow, @MaximumRows, @Recursive, @FilterValue

EXEC CloseCYNEDEXKey
END
");
        }
        /// <summary>
        /// Down throws NotImplementedException, so a rollback that reaches version 4310 fails at
        /// this step.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }

    }
}
