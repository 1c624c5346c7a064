/*
 * Adds a nullable DeletedAt column to Passwords if it is not already there, and redefines
 * GetPasswordsPaged so rows with a DeletedAt value are left out of both its count and its page.
 * The procedure builds one dynamic SQL string from the filter, the sort column and an optional tag
 * join. It then runs that string through sp_executesql, which returns a total count followed by
 * one page of rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2162, "#1409 Password deletion fix")]
    public class Migration2162 : Migration
    {
        /// <summary>
        /// The column check lets the first batch run harmlessly when DeletedAt already exists. The
        /// GO before ALTER PROCEDURE is required because SQL Server accepts that statement only at
        /// the start of a batch.
        /// </summary>
        public override void Up()
        {
            // A sort value such as 'UpdatedDate desc' is trimmed and its ' DESC' suffix is split
            // off. The rest is bracketed by QUOTENAME, giving N.[UpdatedDate] DESC, and an empty
            // value falls back to CreatedDate DESC. With @StartRow 20 and @MaximumRows 10, the
            // ROW_NUMBER window keeps rows 21 to 30. Their IDs go into @Items and are joined back
            // for the final select, which sorts again by the same column. Where the decrypt
            // function yields NULL, ISNULL falls back to the stored Description.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'DeletedAt' AND [object_id] = OBJECT_ID(N'Passwords'))
	BEGIN
		ALTER TABLE [dbo].[Passwords] ADD DeletedAt datetime NULL;
	END
GO

ALTER PROCEDURE [dbo].[GetPasswordsPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId int,
	@TagType int,
	@TagTypeId int
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(128)
DECLARE @SortDirection nvarchar(5)
SET @condition = '(@UserId = 0 OR N.UserId = @UserId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND N.' + QUOTENAME(@FilterColumn) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'CreatedDate DESC'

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
SELECT COUNT(N.ID) ' + @fromSql + ' WHERE DeletedAt IS NULL AND ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY N.' + @OrderSortColumn + ') as Row, N.ID '
	+ @fromSql + ' WHERE DeletedAt IS NULL AND ' + @condition + '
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
	N.UpdatedBy
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY N.' + @OrderSortColumn

print @sql
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @FilterValue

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
