/*
 * Redefines GetSchedulesPaged, which returns a total count and one page of the scheduled tasks in
 * a package, optionally including its sub-packages. It adds an EmailForSend column taken from the
 * schedule's e-mail-type parameters. The query is built as a string and run with sp_executesql,
 * with the filter value, package and paging passed in as parameters.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4266, "#11749, [Account > Scheduled Tasks] Add a new column with emails: Email for send")]
    public class Migration4266 : Migration
    {
        public override void Up()
        {
            // CloseCYNEDEXKey also runs on the rights-failure path, so every return after
            // OpenCYNEDEXKey has a matching close. The dynamic batch returns the total count first
            // and the page second. ROW_NUMBER numbers the matches in sort order, and rows StartRow
            // through StartRow + MaximumRows - 1 are kept; StartRow 11 with MaximumRows 10 gives
            // rows 11 to 20. All three queries use the same left join on five ParameterIDs, and a
            // schedule with none of them gets a null EmailForSend. LastResult and LastResultID
            // come from the newest SCHEDULER audit record, or are 0 when there is none.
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

IF PATINDEX('%[^a-zA-Z0-9_.]%', @FilterColumn) > 0
BEGIN
	RAISERROR('Invalid filter column', 16, 1)
	RETURN
END

IF PATINDEX('%[^a-zA-Z0-9_., ]%', @SortColumn) > 0
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

DECLARE @condition nvarchar(400)
SET @condition = ' 1 = 1 '

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
AND @FilterValue <> '' AND @FilterValue IS NOT NULL
SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
ELSE SET @condition = ' S.ScheduleName LIKE @FilterValue OR U.Username LIKE @FilterValue OR ISNULL(SP.ParameterValue, '''') LIKE @FilterValue'


IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'S.ScheduleName ASC'

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(S.ScheduleID) FROM Schedule AS S
INNER JOIN PackagesTree(@PackageID, @Recursive) AS PT ON S.PackageID = PT.PackageID
INNER JOIN Packages AS P ON S.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = s.ScheduleID AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'')
WHERE ' + @condition + '

DECLARE @Schedules AS TABLE
(
    ScheduleID int
);

WITH TempSchedules AS (
    SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
        S.ScheduleID
    FROM Schedule AS S
    INNER JOIN Packages AS P ON S.PackageID = P.PackageID
    INNER JOIN PackagesTree(@PackageID, @Recursive) AS PT ON S.PackageID = PT.PackageID
    INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
	LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = s.ScheduleID AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'')
    WHERE ' + @condition + '
)

INSERT INTO @Schedules
SELECT ScheduleID FROM TempSchedules
WHERE TempSchedules.Row BETWEEN @StartRow and @StartRow + @MaximumRows - 1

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
LEFT JOIN ScheduleParameters SP ON SP.ScheduleID = s.ScheduleID AND SP.ParameterID IN (''EMAIL'', ''ADMIN_EMAIL_ADDRESSES_TO_NOTIFY'', ''RECIPIENTS'', ''NOTIFY_EMAIL'', ''EMAIL_ADDRESS_TO_NOTIFY'')'

exec sp_executesql @sql, N'@PackageID int, @StartRow int, @MaximumRows int, @Recursive bit, @FilterValue nvarchar(50)',
@PackageID, @StartRow, @MaximumRows, @Recursive, @FilterValue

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
