/*
 * Recreates the DeletePassword procedure and alters GetPasswordsPaged so that soft-deleted rows
 * can be included or left out. DeletePassword removes rows tied to one Id from TaggedItems,
 * AccessItems, PasswordsLog and PasswordsHistory before it removes the Passwords row itself.
 * GetPasswordsPaged builds its query as text and runs it through sp_executesql. Filter values and
 * paging values go in as parameters, and column names are wrapped with QUOTENAME. The ALTER needs
 * GetPasswordsPaged to exist already.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
  [Migration(2166, "#1409 AzureKeyValult")]
  public class Migration2166 : Migration
  {
    public override void Up() {
        // GO splits the script into batches, and CREATE PROCEDURE has to start its own batch. With
        // @ShowDeleted = 0, only rows whose DeletedAt is NULL are counted and paged. A named
        // filter column matches N.[column] with LIKE. With no column, the filter matches the
        // decrypted Description, or the raw Description where decryption gives NULL. The default
        // sort 'CreatedDate DESC' is split and rebuilt as [CreatedDate] DESC. StartRow 0 with
        // MaximumRows 10 returns rows 1 to 10. The total count comes back first and the page
        // second, both between OpenCYNEDEXKey and CloseCYNEDEXKey.
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'DeletePassword')
DROP PROCEDURE dbo.DeletePassword
GO
CREATE PROCEDURE [dbo].[DeletePassword]	
(
	@Id int
)
AS
BEGIN
 	 DELETE FROM [dbo].[TaggedItems]
	 WHERE LinkedItemId = @Id
	 AND LinkedItemType = 2 

	 DELETE FROM [dbo].[AccessItems]
	 WHERE LinkedItemId = @Id
	 AND LinkedItemType = 2 

	 DELETE FROM [dbo].[PasswordsLog]
	 WHERE PasswordId = @Id

	 DELETE FROM [dbo].[PasswordsHistory]
	 WHERE PasswordId = @Id
	 
	 DELETE FROM [dbo].[Passwords]
	 WHERE ID = @Id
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
	@TagTypeId int,
    @ShowDeleted bit
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(300)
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

DECLARE @SortDirection nvarchar(5)
SET @SortDirection = ''
IF RIGHT(@SortColumn, 5) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF RIGHT(@SortColumn, 4) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

SET @OrderSortColumn = QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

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
");
    }

    /// <summary>
    /// Down is empty, so rolling back past 2166 leaves both procedures as Up defined them.
    /// </summary>
    public override void Down()
    {
    }
  }
}
