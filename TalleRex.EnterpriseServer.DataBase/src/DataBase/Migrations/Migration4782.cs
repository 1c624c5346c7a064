/*
 * Re-creates five paged list procedures (passwords, related passwords by tags, notes, related
 * notes by tags, certificates) so that each one first swaps a peer user for its OwnerID. The swap
 * applies to @ActorId and, when it is not zero, to @UserId, so the UsersTree visibility set and
 * the per-user filter are both keyed on the owner. Every procedure follows the same steps: call
 * OpenCYNEDEXKey, build a dynamic SQL string from the filter, sort and tag inputs, run it through
 * sp_executesql with the values bound as parameters, then call CloseCYNEDEXKey. The parameter
 * lists are unchanged, so existing callers keep working.
 */
using System;
using TalleRex.EnterpriseServer.Code;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// One-shot: re-create the 5 paged SPs so that they gain the @UserId
    /// peer→owner remap (and trees are keyed on the resolved owner so a
    /// customer-owned peer sees the customer's rows).
    ///
    /// Source bodies are copied VERBATIM from the latest existing migration
    /// for each SP (no extra logic beyond the remap + tree-keying changes);
    /// SP signatures are unchanged so C# callers don't need updating.
    ///
    /// Affected SPs:
    ///   * GetPasswordsPaged                 (latest: Migration4555)
    ///   * GetRelatedPasswordsByTagsPaged    (latest: Migration3091)
    ///   * GetNotesPaged                     (latest: Migration4704)
    ///   * GetRelatedNotesByTagsPaged        (latest: Migration3091)
    ///   * GetCertificatesPaged              (latest: Migration3258)
    /// </summary>
    [MigrationAttribute(4782, "(Service Ticket# 712604) Mirror peer→owner remap onto @UserId in paged Documentation SPs (GetPasswordsPaged, GetRelatedPasswordsByTagsPaged, GetNotesPaged, GetRelatedNotesByTagsPaged, GetCertificatesPaged) so customer-owned peers with top-level roles see their customer's rows.")]
    public class Migration4782 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The SET options come before each ALTER because SQL Server stores ANSI_NULLS and
            // QUOTED_IDENTIFIER with the procedure, and GO ends each batch because ALTER PROCEDURE
            // must open its batch. Every procedure returns two result sets: a total count, then
            // one page. In the plain paged procedures, the page IDs come from ROW_NUMBER over the
            // sorted rows and are joined back for the final SELECT. In the related-by-tags
            // procedures, a row counts if it matches the tag or the linked item. SELECT DISTINCT
            // collapses duplicate rows from the TaggedItems join, and the IDENTITY column of
            // @Items records each row's sorted position. The code adds no wildcards to
            // @FilterValue, so the caller's LIKE pattern is used as given.
            this.Execute.Sql(@"
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

-- ===== GetPasswordsPaged (verbatim from Migration4555, + @UserId remap) =====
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
IF @UserId <> 0
    SELECT @UserId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @UserId END FROM Users WHERE UserID = @UserId;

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
    N.DeletedAt,
    N.ContainsMfaSecretKey
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @SortColumn

print @sql

exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @Tags DocumentationTagsFilter READONLY, @ShowDeleted bit, @FilterValue nvarchar(50)',
@ActorId, @UserId, @StartRow, @MaximumRows, @Tags, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
GO


-- ===== GetRelatedPasswordsByTagsPaged (verbatim from Migration3091, + @UserId remap) =====
ALTER PROCEDURE [dbo].[GetRelatedPasswordsByTagsPaged]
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
	@LinkedItemId int,
	@LinkedItemType int,
    @ShowDeleted bit
)
AS
BEGIN
    EXEC OpenCYNEDEXKey

	SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId;
	IF @UserId <> 0
		SELECT @UserId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @UserId END FROM Users WHERE UserID = @UserId;

	DECLARE @condition nvarchar(700) = '(@UserId = 0 OR N.UserId = @UserId) AND ((TagType = @TagType AND TagTypeId = @TagTypeId) OR (LinkedItemType = @LinkedItemType AND LinkedItemId = @LinkedItemId)) '

	IF @FilterValue <> '' AND @FilterValue IS NOT NULL
	BEGIN
		IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
			SET @condition = @condition + ' AND ISNULL(dbo.CYNEDEXDecryptString(N.' + @FilterColumn + '), N.' + @FilterColumn + ') LIKE @FilterValue'
		ELSE
			SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
	END

	IF @SortColumn IS NULL OR @SortColumn = ''
	SET @SortColumn = 'CreatedDate DESC'

	DECLARE @fromSql nvarchar(700)
	SET @fromSql = '
	FROM Passwords N
	INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
	INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId
	INNER JOIN TaggedItems AS ti ON ((N.ID = ti.LinkedItemId AND LinkedItemType = 2) OR (N.ID = ti.TagTypeID AND TagType = 7)) '

	DECLARE @sql nvarchar(3500)

	set @sql = '
	DECLARE @Items AS TABLE
	(
		ItemPosition int IDENTITY(1,1),
		ID int
	);

	INSERT INTO @Items
	SELECT N.ID FROM
	(
		SELECT DISTINCT N.* '
		+ @fromSql + ' WHERE (@ShowDeleted  = 1 OR DeletedAt IS NULL) AND ' + @condition + '
	) N
	ORDER BY N.' + @SortColumn + '

	SELECT COUNT(ID) FROM @Items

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
	FROM Passwords N
	INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId
	INNER JOIN @Items I ON I.ID = N.ID
	WHERE ItemPosition BETWEEN @StartRow + 1 and @StartRow + @MaximumRows'

	exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @LinkedItemId int,@LinkedItemType int, @ShowDeleted bit, @FilterValue nvarchar(50)',
	@ActorId, @UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @LinkedItemId, @LinkedItemType, @ShowDeleted, @FilterValue

	EXEC CloseCYNEDEXKey
END
GO


-- ===== GetNotesPaged (verbatim from Migration4704, + @UserId remap) =====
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
IF @UserId <> 0
    SELECT @UserId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @UserId END FROM Users WHERE UserID = @UserId;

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

SET @OrderSortColumn = @SortColumn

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
	N.UseInAIDecisionMaking,
	U.Username,
	N.CreatedBy,
	N.UpdatedBy
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @SortColumn

EXEC sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @Tags DocumentationTagsFilter READONLY, @FilterValue nvarchar(50)',
	@ActorId, @UserId, @StartRow, @MaximumRows, @Tags, @FilterValue

EXEC CloseCYNEDEXKey
END
GO


-- ===== GetRelatedNotesByTagsPaged (verbatim from Migration3091, + @UserId remap) =====
ALTER PROCEDURE [dbo].[GetRelatedNotesByTagsPaged]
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
	@LinkedItemId int,
	@LinkedItemType int
)
AS
BEGIN
    EXEC OpenCYNEDEXKey

	SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId;
	IF @UserId <> 0
		SELECT @UserId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @UserId END FROM Users WHERE UserID = @UserId;

	DECLARE @condition nvarchar(700) = '(@UserId = 0 OR N.UserId = @UserId) AND ((TagType = @TagType AND TagTypeId = @TagTypeId) OR (LinkedItemType = @LinkedItemType AND LinkedItemId = @LinkedItemId)) '

	IF @FilterValue <> '' AND @FilterValue IS NOT NULL
	BEGIN
		IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
			SET @condition = @condition + ' AND ISNULL(dbo.CYNEDEXDecryptString(N.' + @FilterColumn + '), N.' + @FilterColumn + ') LIKE @FilterValue'
		ELSE
			SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Note), N.Note) LIKE @FilterValue )'
	END

	IF @SortColumn IS NULL OR @SortColumn = ''
	SET @SortColumn = 'CreatedDate DESC'

	DECLARE @fromSql nvarchar(700)
	SET @fromSql = '
	FROM Notes N
	INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
	INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId
	INNER JOIN TaggedItems AS ti ON ((N.ID = ti.LinkedItemId AND LinkedItemType = 1) OR (N.ID = ti.TagTypeID AND TagType = 6))  '

	DECLARE @sql nvarchar(3500)

	set @sql = '
	DECLARE @Items AS TABLE
	(
		ItemPosition int IDENTITY(1,1),
		ID int
	);

	INSERT INTO @Items
	SELECT N.ID FROM
	(
		SELECT DISTINCT N.* '
		+ @fromSql + ' WHERE 1=1 AND ' + @condition + '
	) N
	ORDER BY N.' + @SortColumn + '

	SELECT COUNT(ID) FROM @Items

	SELECT
		N.ID,
		N.UserId,
		dbo.NewFieldDecrypt(N.Note) as NoteText,
		N.CreatedDate,
		N.IsPrivate,
		N.UpdatedDate,
		U.Username,
		N.CreatedBy,
		N.UpdatedBy
	FROM Notes N
	INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId
	INNER JOIN @Items I ON I.ID = N.ID
	WHERE ItemPosition BETWEEN @StartRow + 1 and @StartRow + @MaximumRows'

	exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @LinkedItemId int,@LinkedItemType int, @FilterValue nvarchar(50)',
	@ActorId, @UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @LinkedItemId, @LinkedItemType, @FilterValue

	EXEC CloseCYNEDEXKey
END
GO


-- ===== GetCertificatesPaged (verbatim from Migration3258, + @UserId remap) =====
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
IF @UserId <> 0
    SELECT @UserId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @UserId END FROM Users WHERE UserID = @UserId;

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

SET @OrderSortColumn = @SortColumn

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
	ORDER BY N.' + @SortColumn

print @sql

exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @Tags DocumentationTagsFilter READONLY, @ShowDeleted bit, @FilterValue nvarchar(50)',
@ActorId, @UserId, @StartRow, @MaximumRows, @Tags, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
GO
");
        }

        /// <summary>
        /// Has no rollback: the previous procedure bodies are not kept here, so moving the schema
        /// below this version has to be done by hand.
        /// </summary>
        public override void Down()
        {
            // Throwing makes a migrate-down run stop at this version instead of removing its
            // version row while the altered procedures stay in the database.
            throw new System.NotSupportedException();
        }
    }
}
