using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Replaces GetPasswordsPaged. The first result set is the total count and the second is one
    /// page of rows, Row numbers StartRow+1 through StartRow+MaximumRows. For example, StartRow 20
    /// and MaximumRows 10 return rows 21 to 30.
    /// </summary>
    [Migration(3159, "Fix bug when delete All User's passwords")]
    public class Migration3159 : Migration
    {
        /// <summary>
        /// A peer actor is swapped for its owner before UsersTree scopes the rows. Filter and sort
        /// names can't be bound as parameters, so they are spliced into dynamic SQL: the filter
        /// column goes through QUOTENAME, and a sort value with any character other than letters,
        /// digits, underscore or space falls back to CreatedDate DESC. Values go to sp_executesql
        /// as parameters. A UserId of 0 means all users, and a TagType or TagTypeId of -1 disables
        /// the tag join. OpenCYNEDEXKey must run before the decrypt calls, and CloseCYNEDEXKey runs at
        /// the end.
        /// </summary>
        public override void Up()
        {
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetPasswordsPaged]	
(
	@ActorId int,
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

IF @SortColumn IS NULL OR @SortColumn = '' OR @SortColumn LIKE '%[^a-zA-Z0-9_ ]%'
SET @SortColumn = 'CreatedDate DESC'

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Passwords N
INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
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
	ORDER BY N.' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @ShowDeleted bit, @FilterValue nvarchar(50)',
@ActorId, @UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
");
        }

        /// <summary>
        /// Rollback is not supported.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
