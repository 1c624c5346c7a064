/*
 * Recreates DeletePassword so that removing a password also removes its tag links, access entries,
 * log rows and history rows. It also redefines GetPasswordsPaged so each returned row carries its
 * DeletedAt value.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2166, "#1409 AzureKeyValult")]
    public class Migration2166 : Migration
    {
        /// <summary>
        /// DeletePassword is dropped when present, so CREATE PROCEDURE works whether or not the
        /// procedure existed. The GO separators keep CREATE and ALTER each at the start of its own
        /// batch.
        /// </summary>
        public override void Up()
        {
            // DeletePassword removes dependent rows before the Passwords row. PasswordsHistory
            // holds a foreign key to Passwords, so deleting the password first would fail while
            // history rows remain. Tag and access rows are matched on LinkedItemId together with
            // LinkedItemType = 2, the same type value GetPasswordsPaged uses in its TaggedItems
            // join. GetPasswordsPaged keeps its @ShowDeleted filter, sort parsing and paging, and
            // adds N.DeletedAt to the final select. The page result set therefore has one more
            // column, while the count result set is unchanged.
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

        public override void Down()
        {
        }
    }
}
