/*
 * Redefines GetSchedulesPaged, whose default search matches schedule name, username, notification
 * email and schedule type. The procedure validates the column names it splices into text, runs
 * OpenCYNEDEXKey, builds one WHERE condition and ORDER BY, and runs them through sp_executesql.
 * This returns two result sets: the total match count, then one page of schedules joined to task,
 * package, user and email details. CloseCYNEDEXKey runs last, and rollback is refused.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration( 4384, "[#12595] [Account > Scheduled Tasks] Add ability to search by type" )]
public class Migration4384 : Migration
{
	public override void Up()
	{
		// With both filter column and value set, the condition is ' 1 = 1 AND col LIKE
		// @FilterValue'. Otherwise it is an OR over name, username, the email parameter (a missing
		// one compares as '') and ScheduleTypeID matched with spaces stripped from the value, so
		// '%a b%' becomes '%ab%'. An empty sort becomes 'S.ScheduleName ASC'. ROW_NUMBER starts at
		// 1, so @StartRow 11 with @MaximumRows 10 keeps rows 11 to 20. LastResult comes from the
		// newest SCHEDULER audit entry, or is 0 when there is none.
		Execute.Sql( @"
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

IF @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
RAISERROR('Invalid filter column', 16, 1)
RETURN
END

IF @SortColumn LIKE '%[^A-Za-z0-9_., ]%'
BEGIN
RAISERROR('Invalid sort column', 16, 1)
RETURN
END

EXEC OpenCYNEDEXKey


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @condition nvarchar(400)
SET @condition = ' 1 = 1 '

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
AND @FilterValue <> '' AND @FilterValue IS NOT NULL
SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
ELSE SET @condition = ' S.ScheduleName LIKE @FilterValue OR U.Username LIKE @FilterValue OR ISNULL(SP.ParameterValue, '''') LIKE @FilterValue OR S.ScheduleTypeID LIKE REPLACE(@FilterValue, '' '', '''')'

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'S.ScheduleName ASC'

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
    SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') AS Row,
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
ORDER BY ' + @SortColumn + ' ';

exec sp_executesql @sql, N'@PackageID int, @StartRow int, @MaximumRows int, @Recursive bit, @FilterValue nvarchar(50)',
@PackageID, @StartRow, @MaximumRows, @Recursive, @FilterValue

EXEC CloseCYNEDEXKey
END
" );
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
