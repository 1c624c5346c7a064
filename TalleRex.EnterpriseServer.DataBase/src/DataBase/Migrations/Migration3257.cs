/*
 * Replaces dbo.GetPasswordsPaged with a version that can limit the paged password list to tagged
 * items. It first creates the DocumentationTagsFilter table type that the procedure needs, if the
 * database lacks it. The procedure builds one dynamic query that returns two result sets: the
 * count of matching rows, then one page of rows. It runs that query through sp_executesql, passing
 * the filter, paging and tag values as parameters.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies this class once per database, in version order, and records 3257 so
    /// it is not run again.
    /// </summary>
    [Migration(3257, "GetPasswordsPaged filter by tags")]
    public class Migration3257: Migration
    {
        public override void Up()
        {
            // The GO splits the script into batches because ALTER PROCEDURE must open its own
            // batch. Sort example: 'Description ASC' sets the direction to ' ASC' and
            // @OrderSortColumn to '[Description] ASC', giving ORDER BY N.[Description] ASC. Paging
            // example: @StartRow 20 with @MaximumRows 10 keeps rows 21 to 30. DISTINCT stops a
            // password carrying several listed tags from being counted twice. An actor whose Users
            // row has IsPeer = 1 is replaced by its OwnerID.
            this.Execute.Sql(@"
IF TYPE_ID(N'DocumentationTagsFilter') IS NULL
BEGIN
	CREATE TYPE DocumentationTagsFilter 
	   AS TABLE (TagType int, TagTypeId int);
END
GO

ALTER PROCEDURE [dbo].[GetPasswordsPaged]	
(
	@ActorId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId int,
	@Tags DocumentationTagsFilter READONLY,
    @ShowDeleted bit
)
AS
BEGIN
EXEC OpenCYNEDEXKey

SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId;

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(300)
SET @condition = '(@UserId = 0 OR N.UserId = @UserId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ISNULL(dbo.CYNEDEXDecryptString(N.' + QUOTENAME(@FilterColumn) + '), N.' + QUOTENAME(@FilterColumn) + ') LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortDirection nvarchar(5)
SET @SortDirection = ''
IF RIGHT(@SortColumn, 5) = ' DESC'
	SELECT @SortDirection = ' DESC', @SortColumn = RTRIM(LTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5)))
ELSE IF RIGHT(@SortColumn, 4) = ' ASC'
	SELECT @SortDirection = ' ASC', @SortColumn = RTRIM(LTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4)))

SET @OrderSortColumn = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Passwords N
INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

IF EXISTS (SELECT * FROM @Tags)
BEGIN
	SET @fromSql = @fromSql + ' INNER JOIN (SELECT DISTINCT LinkedItemId FROM TaggedItems JOIN @Tags t ON TaggedItems.TagType = t.TagType AND TaggedItems.TagTypeId = t.TagTypeId WHERE LinkedItemType=2) AS ti ON N.ID = ti.LinkedItemId ' 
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
	ISNULL(dbo.CYNEDEXDecryptString(N.ObjectName), N.ObjectName) as ObjectName,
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
	
exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @Tags DocumentationTagsFilter READONLY, @ShowDeleted bit, @FilterValue nvarchar(50)',
@ActorId, @UserId, @StartRow, @MaximumRows, @Tags, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
");
        }

        /// <summary>
        /// Down makes no changes, so rolling back past 3257 leaves the altered procedure and the
        /// table type in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
