/*
 * Redefines GetSchedulesPaged so each schedule row also carries the severity and record ID of its
 * latest scheduler audit entry. It also rebuilds an AuditLog index that serves those lookups.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3204, "#4458 Sheduled Task - link to Audit log")]
	public class Migration3204 : Migration
	{
		/// <summary>
		/// The procedure builds dynamic SQL that returns two result sets: first the total count of
		/// matching schedules, then one page of schedule rows joined to their package and owner.
		/// </summary>
		public override void Up()
		{
			// Filter and sort column names are spliced into the SQL text, so any character outside
			// letters, digits, underscore, dot, comma and space is refused up front. FilterValue
			// is passed to sp_executesql as a parameter instead. The filter applies only when both
			// column and value are non-empty, and the sort defaults to S.ScheduleName ASC. Rows
			// numbered StartRow through StartRow + MaximumRows - 1 are kept, so StartRow 11 with
			// MaximumRows 10 yields rows 11–20. A schedule with no SCHEDULER audit entry gets 0
			// for LastResult and LastResultID. Quotes are doubled inside the dynamic string.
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

IF @FilterColumn LIKE '%[^a-zA-Z0-9_., ]%' OR @SortColumn LIKE '%[^a-zA-Z0-9_., ]%'
BEGIN
	RAISERROR('Invalid filter or sort column', 16, 1)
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

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'S.ScheduleName ASC'

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(S.ScheduleID) FROM Schedule AS S
INNER JOIN PackagesTree(@PackageID, @Recursive) AS PT ON S.PackageID = PT.PackageID
INNER JOIN Packages AS P ON S.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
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
	S.WeekMonthDay,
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
	U.Email
FROM @Schedules AS STEMP
INNER JOIN Schedule AS S ON STEMP.ScheduleID = S.ScheduleID
INNER JOIN ScheduleTasks AS ST ON S.TaskID = ST.TaskID
INNER JOIN Packages AS P ON S.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID'

exec sp_executesql @sql, N'@PackageID int, @StartRow int, @MaximumRows int, @Recursive bit, @FilterValue nvarchar(50)',
@PackageID, @StartRow, @MaximumRows, @Recursive, @FilterValue

EXEC CloseCYNEDEXKey
END
RETURN

GO

IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_AuditLog_ScheduledTaskSeverity') 
    DROP INDEX IX_AuditLog_ScheduledTaskSeverity ON [dbo].[AuditLog];   
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_AuditLog_ScheduledTaskSeverity')
BEGIN
	CREATE NONCLUSTERED INDEX IX_AuditLog_ScheduledTaskSeverity
	ON [dbo].[AuditLog] ([ItemID],[SourceName])
	INCLUDE ([SeverityID],[StartDate],[RecordID])
END
");
		}
		/// <summary>
		/// Down is empty, so rolling back keeps the new procedure body and the index.
		/// </summary>
		public override void Down()
		{
		}
	}
}
