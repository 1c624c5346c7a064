/*
 * Alters GetPasswordsPaged and GetCertificatesPaged, two procedures whose bodies differ only in
 * the source table. Each builds a filtered, sorted, paged listing as dynamic SQL: it assembles the
 * WHERE condition, the FROM clause and the ORDER BY as strings, then runs them through
 * sp_executesql. The caller's values are passed as parameters rather than pasted into the text.
 * Each call returns two result sets, first the total count of matching rows and then the requested
 * page with the decrypted description and the owner's username. The CYNEDEX key is opened before
 * and closed after.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 2248 orders this after the Exchange statistics migrations.
    /// </summary>
    [Migration(2248, "Documentation: grid search fix")]
    public class Migration2248 : Migration
    {
        public override void Up()
        {
            // An empty sort becomes 'CreatedDate DESC'. A trailing ASC or DESC is split off so
            // that only the column name is bracketed: 'Description desc' gives ' DESC' and
            // 'Description', which becomes ORDER BY N.[Description] DESC. ROW_NUMBER numbers
            // matches in that order, and rows StartRow+1 to StartRow+MaximumRows are kept, so
            // StartRow 20 and MaximumRows 10 give rows 21 to 30. Their IDs go into @Items and are
            // joined back, and the final ORDER BY repeats the sort. The tag join is added only
            // when TagType and TagTypeId both exceed -1, and deleted rows appear only with
            // @ShowDeleted 1.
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
DECLARE @OrderSortColumn nvarchar(50)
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

SET @SortColumn = QUOTENAME(@SortColumn) + @SortDirection

SET @OrderSortColumn = @SortColumn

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
	ORDER BY N.' + @SortColumn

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
DECLARE @OrderSortColumn nvarchar(50)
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

SET @SortColumn = QUOTENAME(@SortColumn) + @SortDirection

SET @OrderSortColumn = @SortColumn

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
	ORDER BY N.' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @ShowDeleted bit, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

");
        }

        /// <summary>
        /// Down throws, so this migration cannot be rolled back.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
