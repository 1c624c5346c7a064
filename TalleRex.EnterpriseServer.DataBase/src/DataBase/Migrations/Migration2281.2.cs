/*
 * Adds a nullable Expires datetime column to Certificates when it is missing, returns it from both
 * certificate read procedures, and registers a scheduled task with a DAYS_BEFORE parameter
 * defaulting to 30. ALTER PROCEDURE needs GetCertificatesPaged and GetCertificateById to exist
 * already, and it replaces their whole bodies. The three task rows are each inserted only when
 * absent, so a rerun creates no duplicates and existing rows keep their values. Reads of encrypted
 * columns run between EXEC OpenCYNEDEXKey and EXEC CloseCYNEDEXKey. ISNULL returns the stored
 * value whenever CYNEDEXDecryptString yields NULL.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Up runs once for version 2281, and FluentMigrator orders it after 2280.
    /// </summary>
    [Migration(2281, "#1931: Documentation: cert expiration date")]
    public class Migration2281 : Migration
    {
        /// <summary>
        /// GetCertificatesPaged normalises the sort text before quoting it. For 'Description desc',
        /// the text is trimmed and its last five characters match ' DESC' after UPPER. The
        /// direction becomes ' DESC' and the column 'Description', giving [Description] DESC. An
        /// empty or NULL sort becomes [CreatedDate] DESC. Text with neither suffix is quoted whole,
        /// with no direction.
        /// </summary>
        public override void Up()
        {
            // The dynamic SQL returns two result sets: the total count of matching rows, then the
            // requested page. ROW_NUMBER numbers the filtered rows, and rows @StartRow + 1 through
            // @StartRow + @MaximumRows are kept, so StartRow 20 and MaximumRows 10 give rows 21 to
            // 30. Soft-deleted rows appear only when @ShowDeleted is 1. The TaggedItems join and
            // tag conditions are added only when both @TagType and @TagTypeId exceed -1.
            // @FilterValue reaches LIKE as given, so the caller supplies any wildcards. With no
            // filter column, it matches Description.
            Execute.Sql(@"
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND 
	OBJS.name='Certificates' AND COLS.name='Expires')
BEGIN
	ALTER TABLE Certificates ADD [Expires] datetime NULL;
END
GO

ALTER PROCEDURE [dbo].[GetCertificatesPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId int,
	@TagType int,
	@TagTypeId int,
    @ShowDeleted bit
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(270)
SET @condition = '(@UserId = 0 OR N.UserId = @UserId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ISNULL(dbo.CYNEDEXDecryptString(N.' + QUOTENAME(@FilterColumn) + '), N.' + QUOTENAME(@FilterColumn) + ') LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'CreatedDate DESC'

DECLARE @SortDirection nvarchar(5) = ''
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

SET @OrderSortColumn = QUOTENAME(@SortColumn) + @SortDirection

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Certificates N
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

IF @TagType > -1 AND @TagTypeId > -1
BEGIN
	SET @condition = @condition + ' AND TagType = @TagType AND TagTypeId = @TagTypeId'
	SET @fromSql = @fromSql + ' INNER JOIN TaggedItems AS ti ON N.ID = ti.LinkedItemId AND ti.LinkedItemType = 5 AND ti.TagType=@TagType ' 
END

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(N.ID) ' + @fromSql + ' WHERE (@ShowDeleted = 1 OR DeletedAt IS NULL) AND ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY N.' + @OrderSortColumn + ') as Row, N.ID '
	+ @fromSql + ' WHERE (@ShowDeleted  = 1 OR DeletedAt IS NULL) AND ' + @condition + '
)

INSERT INTO @Items
SELECT ID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT 
	N.ID,
	N.UserId,
	ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) as Description,
	N.CreatedDate,
	N.IsPrivate,
	N.UpdatedDate,
	U.Username,
	N.CreatedBy,
	N.UpdatedBy,
    N.DeletedAt,
	N.Expires
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY N.' + @OrderSortColumn

print @sql
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @ShowDeleted bit, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

ALTER PROCEDURE [dbo].[GetCertificateById]	
(
	@Id int
)
AS
BEGIN
	exec dbo.OpenCYNEDEXKey;
 	 SELECT
	 n.ID,
	 n.CreatedDate,
	 n.IsPrivate,
	 ISNULL(dbo.CYNEDEXDecryptString(n.Description), n.Description) as Description,
	 n.UserId,
	 n.UpdatedDate,
	 ti.ID as 'TaggedItemId',
	 ti.LinkedItemId,
	 ti.LinkedItemType as 'LinkedItemTypeInt',
	 ti.TagType as 'TagTypeInt',
	 ti.TagTypeId,
	 ti.TagTypeName,
	 U.username,
	 N.CreatedBy,
	 N.UpdatedBy,
	 ISNULL(dbo.CYNEDEXDecryptString(ObjectName), ObjectName) as ObjectName,
	 n.Expires
	 FROM [dbo].[Certificates] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 WHERE n.ID = @Id
	 exec dbo.CloseCYNEDEXKey;
END
GO


IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION')
BEGIN
INSERT [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES (N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION', N'TalleRex.EnterpriseServer.ExpiringCertificatesNotificationTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskViewConfiguration] WHERE [TaskID] = N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION')
BEGIN
INSERT [dbo].[ScheduleTaskViewConfiguration] ([TaskID], [ConfigurationID], [Environment], [Description]) VALUES (N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION', N'ASP_NET', N'ASP.NET', N'~/DesktopModules/TalleRex/ScheduleTaskControls/ExpiringCertificatesNotificationView.ascx')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION' AND [ParameterID]= N'DAYS_BEFORE' )
BEGIN
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION', N'DAYS_BEFORE', N'Int', 30, 1)
END
GO

");
        }

        /// <summary>
        /// Down always throws NotSupportedException, so this migration cannot be rolled back.
        /// </summary>
        public override void Down()
        {
			throw new NotSupportedException();
        }
	}
}
