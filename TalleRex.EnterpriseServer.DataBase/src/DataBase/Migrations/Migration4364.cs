/*
 * Redefines the password paging procedure, which lists Passwords rows owned by users in the
 * actor's user tree. The list can be narrowed by user, filter text, tags and deleted state. The
 * procedure builds a WHERE text and a FROM text, then one sp_executesql call returns the total
 * count and the requested page. Description and ObjectName are decrypted where decryption returns
 * a value and are returned raw otherwise.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4364, "#12317. Fix ordering in SP GetPasswordsPaged")]
public class Migration4364 : Migration
{
    public override void Up()
    {
        // A peer actor is replaced by its OwnerID before UsersTree is joined, so the tree is
        // evaluated for the owner. UserId 0 means all users. When tags are given, the DISTINCT
        // subquery keeps one row per password even if several tags match, so counts and pages are
        // not inflated. Rows are numbered by the sort column to pick StartRow+1 through
        // StartRow+MaximumRows. The final ORDER BY is repeated because joining @Items does not
        // keep that order.
        base.Execute.Sql(@"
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
SET @SortColumn = 'N.CreatedDate DESC'

SET @OrderSortColumn = @SortColumn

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
	ORDER BY ' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @Tags DocumentationTagsFilter READONLY, @ShowDeleted bit, @FilterValue nvarchar(50)',
@ActorId, @UserId, @StartRow, @MaximumRows, @Tags, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
        ");
    }

    public override void Down()
    {
        throw new System.NotImplementedException();
    }
}
