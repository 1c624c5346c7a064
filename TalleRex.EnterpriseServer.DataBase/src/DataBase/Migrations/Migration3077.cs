/*
 * Replaces GetNotesPaged and alters GetCertificatesPaged, GetPasswordsPaged, GetPasswordById,
 * GetCertificateById and GetNoteById. Each first swaps a peer actor (Users.IsPeer = 1) for its
 * OwnerID, then keeps only rows whose UserId is in dbo.UsersTree for that actor. The three paged
 * procedures share one flow. They check the sort and filter column names, build FROM and WHERE
 * text, and run it through sp_executesql, which returns a total count and then one page of rows.
 * The by-id procedures left-join TaggedItems, so they return one row per tag, or a single row with
 * NULL tag columns when the item has no tags.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending order of this version number and records each
    /// applied version. This script therefore runs once per database, after every migration with a
    /// lower number. Changing the number would make databases that recorded the old one run it
    /// again.
    /// </summary>
    [Migration(3077, "#3036: Documentation: Notes/Passwords/Certificates - filter by Actor - fix1")]
    public class Migration3077 : Migration
    {
        public override void Up()
        {

            // A sort such as 'N.CreatedDate DESC' (18 characters) matches '% DESC', so LEFT(...,
            // 13) leaves 'N.CreatedDate' for the character check. Any character outside letters,
            // digits, underscore and dot, in that name or in @FilterColumn, calls CloseCYNEDEXKey,
            // raises severity 16 and returns before any SQL runs. Filter and paging values are
            // passed as sp_executesql parameters, while column names are spliced into the text.
            // With @StartRow 20 and @MaximumRows 10, rows 21 to 30 in ROW_NUMBER order go into
            // @Items and are joined back for the page. Certificates and passwords skip rows with a
            // DeletedAt value unless @ShowDeleted is 1.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetNotesPaged')
DROP PROCEDURE GetNotesPaged
GO
CREATE PROCEDURE [dbo].[GetNotesPaged]	
(
	@ActorId int,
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

SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId;

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(50)
SET @condition = '(@UserId = 0 OR N.UserId = @UserId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(dbo.NewFieldDecrypt(N.Note) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortName nvarchar(50)
SET @SortName = @SortColumn
IF UPPER(@SortName) LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
ELSE IF UPPER(@SortName) LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))

IF @SortName LIKE '%[^a-zA-Z0-9_.]%' OR @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Invalid sort or filter column.', 16, 1)
	RETURN
END

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Notes N
INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

DECLARE @distinct nvarchar(10)
SET @distinct = ''
IF @TagType > -1 AND @TagTypeId > -1
BEGIN
	SET @condition = @condition + ' AND TagType = @TagType AND TagTypeId = @TagTypeId'
	SET @fromSql = @fromSql + ' INNER JOIN TaggedItems AS ti ON N.ID = ti.LinkedItemId AND ti.LinkedItemType = 1' --LinkedItemType - enum Notes
	SET @distinct = ' DISTINCT '
	
	IF @SortColumn = 'Note'
	SET @SortColumn = 'NoteText'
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
	ORDER BY ' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @FilterValue nvarchar(50)',
@ActorId, @UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

ALTER PROCEDURE [dbo].[GetCertificatesPaged]	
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
		SET @condition = @condition + ' AND ISNULL(dbo.CYNEDEXDecryptString(N.' + @FilterColumn + '), N.' + @FilterColumn + ') LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortName nvarchar(50)
SET @SortName = @SortColumn
IF UPPER(@SortName) LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
ELSE IF UPPER(@SortName) LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))

IF @SortName LIKE '%[^a-zA-Z0-9_.]%' OR @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Invalid sort or filter column.', 16, 1)
	RETURN
END

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Certificates N
INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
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
	N.Expires,
	N.Subject,
	N.SubjectAlternativeNames
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY N.' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @ShowDeleted bit, @FilterValue nvarchar(50)',
@ActorId, @UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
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
		SET @condition = @condition + ' AND ISNULL(dbo.CYNEDEXDecryptString(N.' + @FilterColumn + '), N.' + @FilterColumn + ') LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortName nvarchar(50)
SET @SortName = @SortColumn
IF UPPER(@SortName) LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
ELSE IF UPPER(@SortName) LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))

IF @SortName LIKE '%[^a-zA-Z0-9_.]%' OR @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Invalid sort or filter column.', 16, 1)
	RETURN
END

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
GO

ALTER PROCEDURE [dbo].[GetPasswordById]	
(
	@ActorId int,
	@Id int
)
AS
BEGIN
	exec dbo.OpenCYNEDEXKey;

	SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId;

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
	 ISNULL(dbo.CYNEDEXDecryptString(Version), Version) as Version
	 FROM [dbo].[Passwords] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=2
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
	 WHERE n.ID = @Id
	 exec dbo.CloseCYNEDEXKey;
END
GO

ALTER PROCEDURE [dbo].[GetCertificateById]	
(
	@ActorId int,
	@Id int
)
AS
BEGIN
	exec dbo.OpenCYNEDEXKey;

	SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId;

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
	 ISNULL(dbo.CYNEDEXDecryptString(PasswordName), PasswordName) as PasswordName,
	 n.Expires,
	 N.Subject,
	 N.SubjectAlternativeNames
	 FROM [dbo].[Certificates] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=5
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
	 WHERE n.ID = @Id
	 exec dbo.CloseCYNEDEXKey;
END
GO

ALTER PROCEDURE [dbo].[GetNoteById]	
(
	@ActorId int,
	@Id int
)
AS
BEGIN
	SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId;

 	 SELECT
	 n.ID,
	 n.CreatedDate,
	 n.IsPrivate,
	 n.Note,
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
	 N.UpdatedBy
	 FROM [dbo].[Notes] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=1
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
	 WHERE n.ID = @Id
END
GO
");
        }

        /// <summary>
        /// Rolling back this version runs an empty method, so all six procedures keep the
        /// definitions that Up gave them.
        /// </summary>
        public override void Down()
        {
        }
    }
}
