/*
 * Redefines GetSchedulesPaged again with the same checks, paging, sorting and EmailForSend output.
 * Only the test on a caller-named filter column changes: the column is wrapped in ISNULL(column,
 * '') before the LIKE @FilterValue comparison. Down is empty, so this body stays after a rollback.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Callers read two result sets: the count of matching rows first, then the selected page of
    /// schedules.
    /// </summary>
    [Migration(4242, "#11749, [Account > Scheduled Tasks] Add a new column with emails: Email for send")]
    public class Migration4242 : Migration
    {
        /// <summary>
        /// The CYNEDEX key is opened at the start and closed both on the invalid-column exits and
        /// after the dynamic SQL.
        /// </summary>
        public override void Up()
        {
            // With filter column 'SP.ParameterValue' and value '%', the condition becomes ' 1 = 1
            // AND ISNULL([SP].[ParameterValue], '') LIKE @FilterValue'. A schedule with no email
            // parameter has NULL there, which no LIKE matches, but '' LIKE '%' is true, so that
            // schedule is now kept. Sort text loses a trailing ASC or DESC before PARSENAME checks
            // it, and names with three parts are rejected. Rows numbered @StartRow to @StartRow +
            // @MaximumRows - 1 make up the page.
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
	IF PARSENAME(@FilterColumn, 1) IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
	BEGIN
		EXEC CloseCYNEDEXKey
		RAISERROR('Invalid filter column', 16, 1)
		RETURN
	END
	SET @condition = @condition + ' AND ISNULL(' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ', '''') LIKE @FilterValue'
END
ELSE SET @condition = ' S.ScheduleName LIKE @FilterValue OR U.Username LIKE @FilterValue'


IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'S.ScheduleName ASC'

DECLARE @SortColumnName nvarchar(300), @SortDirection nvarchar(5)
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
	EXEC CloseCYNEDEXKey
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END
SET @SortColumnName = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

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
    SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumnName + ') as Row,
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
