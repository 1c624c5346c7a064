/*
 * Redefines GetPasswordsPaged and GetCertificatesPaged, which differ only in the table they read,
 * to serve a paged, filtered and sorted grid. Each procedure builds a dynamic query from a filter
 * condition, a FROM clause and an ORDER BY term. It then runs that query through sp_executesql,
 * passing the user, paging, tag, deleted and filter values as parameters rather than as text. The
 * query returns two result sets: first the total count of matching rows, then the requested page
 * of rows with decrypted descriptions, in the requested order. Both procedures run between
 * OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2248L, "Documentation: grid search fix")]
	public class Migration2248 : Migration
	{
		public override void Up()
		{
            // The filter compares ISNULL(dbo.CYNEDEXDecryptString(column), column) using LIKE. A
            // row whose decrypt yields NULL is therefore matched on its stored value, and the
            // caller must supply any % wildcards. With no filter column, the search runs on
            // Description. The sort text is trimmed and any trailing direction is split off before
            // the column name is bracketed: 'CreatedDate desc' becomes [CreatedDate] DESC, and an
            // empty sort also becomes [CreatedDate] DESC. ROW_NUMBER over that order keeps rows
            // @StartRow+1 through @StartRow+@MaximumRows, so StartRow 20 with MaximumRows 10
            // returns rows 21 to 30.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetPasswordsPaged]	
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

SET @OrderSortColumn = QUOTENAME(@SortColumn) + @SortDirection

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Passwords N
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

IF @TagType > -1 AND @TagTypeId > -1
BEGIN
	SET @condition = @condition + ' AND TagType = @TagType AND TagTypeId = @TagTypeId'
	SET @fromSql = @fromSql + ' INNER JOIN TaggedItems AS ti ON N.ID = ti.LinkedItemId AND ti.LinkedItemType = 2 AND ti.TagType=@TagType ' 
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
    N.DeletedAt
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY N.' + @OrderSortColumn

print @sql
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @ShowDeleted bit, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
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

SET @OrderSortColumn = QUOTENAME(@SortColumn) + @SortDirection

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Certificates N
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

IF @TagType > -1 AND @TagTypeId > -1
BEGIN
	SET @condition = @condition + ' AND TagType = @TagType AND TagTypeId = @TagTypeId'
	SET @fromSql = @fromSql + ' INNER JOIN TaggedItems AS ti ON N.ID = ti.LinkedItemId AND ti.LinkedItemType = 2 AND ti.TagType=@TagType ' 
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
    N.DeletedAt
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY N.' + @OrderSortColumn

print @sql
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @ShowDeleted bit, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

");
		}

        /// <summary>
        /// Down makes no change, so both procedures keep the definitions from Up when migrating
        /// below 2248.
        /// </summary>
        public override void Down()
		{
		}
	}
}
