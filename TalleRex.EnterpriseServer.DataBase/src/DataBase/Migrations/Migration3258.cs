/*
 * Replaces dbo.GetCertificatesPaged and dbo.GetNotesPaged so that both accept a
 * DocumentationTagsFilter list. That type must already exist, and migration 3257 creates it when
 * absent. Each procedure builds the same shape of dynamic query as the password version: a count
 * of matching rows, then one page of rows numbered by ROW_NUMBER over the requested sort.
 * Certificates also honour @ShowDeleted and return expiry and subject columns. Notes have no
 * deleted filter and decrypt their text with dbo.NewFieldDecrypt.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 3258 runs after 3257, so DocumentationTagsFilter exists when the procedures below
    /// reference it.
    /// </summary>
    [Migration(3258, "GetPasswordsPaged filter by tags")]
    public class Migration3258: Migration
    {
        public override void Up()
        {
            // For certificates, the filter column is compared after dbo.CYNEDEXDecryptString,
            // falling back to the stored value when that returns NULL. An unqualified sort such as
            // 'Expires ASC' becomes ORDER BY N.[Expires] ASC. For notes, filter and sort columns
            // may have two parts, so 'N.CreatedDate DESC' becomes ORDER BY [N].[CreatedDate] DESC
            // with no added prefix. OpenCYNEDEXKey runs before the generated query and
            // CloseCYNEDEXKey after it, around the decryption calls.
            this.Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetCertificatesPaged]	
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
FROM Certificates N
INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

IF EXISTS (SELECT * FROM @Tags)
BEGIN
	SET @fromSql = @fromSql + ' INNER JOIN (SELECT DISTINCT LinkedItemId FROM TaggedItems JOIN @Tags t ON TaggedItems.TagType = t.TagType AND TaggedItems.TagTypeId = t.TagTypeId WHERE LinkedItemType=5) AS ti ON N.ID = ti.LinkedItemId ' 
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
	N.Expires,
	N.Subject,
	N.SubjectAlternativeNames
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY N.' + @OrderSortColumn

print @sql
	
exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @Tags DocumentationTagsFilter READONLY, @ShowDeleted bit, @FilterValue nvarchar(50)',
@ActorId, @UserId, @StartRow, @MaximumRows, @Tags, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

ALTER PROCEDURE [dbo].[GetNotesPaged]	
(
	@ActorId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId int,
	@Tags DocumentationTagsFilter READONLY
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
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(dbo.NewFieldDecrypt(N.Note) LIKE @FilterValue )'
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
FROM Notes N
INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

DECLARE @distinct nvarchar(10)
SET @distinct = ''

IF EXISTS (SELECT * FROM @Tags)
BEGIN
	SET @fromSql = @fromSql + ' INNER JOIN (SELECT DISTINCT LinkedItemId FROM TaggedItems JOIN @Tags t ON TaggedItems.TagType = t.TagType AND TaggedItems.TagTypeId = t.TagTypeId WHERE LinkedItemType=1) AS ti ON N.ID = ti.LinkedItemId ' 
END

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(N.ID) ' + @fromSql + ' WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderSortColumn + ') as Row, N.ID '
	+ @fromSql + ' WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT 
' + @distinct + '
	N.ID,
	N.UserId,
	dbo.NewFieldDecrypt(N.Note) as NoteText,
	N.CreatedDate,
	N.IsPrivate,
	N.UpdatedDate,
	U.Username,
	N.CreatedBy,
	N.UpdatedBy
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @OrderSortColumn

print @sql
	
exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @Tags DocumentationTagsFilter READONLY, @FilterValue nvarchar(50) ',
@ActorId, @UserId, @StartRow, @MaximumRows, @Tags, @FilterValue

EXEC CloseCYNEDEXKey
END
GO
");
        }

        /// <summary>
        /// Down makes no changes, so migrating below 3258 keeps the tag-aware versions of both
        /// procedures.
        /// </summary>
        public override void Down()
        {
        }
    }
}
