/*
 * Creates three stored procedures for tagged items. One renames the tag type on matching
 * TaggedItems rows; the other two return a page of passwords or notes related to a tag or a linked
 * item. Both paged procedures follow one path: open the CYNEDEX key, map a peer actor to its
 * owner, build a WHERE condition and sort from the inputs, then run a dynamic batch through
 * sp_executesql. That batch numbers the matching IDs in sort order and returns the total count,
 * then the requested page; the key is closed afterwards.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Each procedure is dropped if it exists and then created, and GO puts every CREATE PROCEDURE
    /// at the start of its own batch.
    /// </summary>
    [Migration(3091, "#3039. Password Manager - new features. New SPs")]
    public class Migration3091 : Migration
    {
        public override void Up()
        {
			// Sort example: 'UpdatedDate desc ' is trimmed, and its last five characters match '
			// DESC', so @SortDirection becomes ' DESC' and @SortColumn becomes 'UpdatedDate'; an
			// empty sort becomes CreatedDate DESC. The TaggedItems join can match an item more
			// than once, so SELECT DISTINCT N.* keeps one row per item before the IDENTITY column
			// numbers them in sort order. With @StartRow 20 and @MaximumRows 10, the page is
			// positions 21 to 30. Passwords with DeletedAt set are hidden unless @ShowDeleted is
			// 1; notes have no such check and return NoteText from NewFieldDecrypt.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateTaggedItemsNameByTagTypeAndTagTypeId')
DROP PROCEDURE [dbo].[UpdateTaggedItemsNameByTagTypeAndTagTypeId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[UpdateTaggedItemsNameByTagTypeAndTagTypeId]
(
	@TagType int,
	@TagTypeId int,
	@LinkedItemType int,
	@TagTypeName nvarchar(100)
)
AS
BEGIN
    UPDATE [dbo].[TaggedItems]
	SET TagTypeName = @TagTypeName
	WHERE [TagType] = @TagType
		AND [TagTypeId] = @TagTypeId
		AND [LinkedItemType] = @LinkedItemType
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetRelatedPasswordsByTagsPaged')
DROP PROCEDURE [dbo].[GetRelatedPasswordsByTagsPaged]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetRelatedPasswordsByTagsPaged]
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

	DECLARE @condition nvarchar(700) = '(@UserId = 0 OR N.UserId = @UserId) AND ((TagType = @TagType AND TagTypeId = @TagTypeId) OR (LinkedItemType = @LinkedItemType AND LinkedItemId = @LinkedItemId)) '

	IF @FilterValue <> '' AND @FilterValue IS NOT NULL
	BEGIN
		IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
			SET @condition = @condition + ' AND ISNULL(dbo.CYNEDEXDecryptString(N.' + QUOTENAME(@FilterColumn) + '), N.' + QUOTENAME(@FilterColumn) + ') LIKE @FilterValue'
		ELSE
			SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
	END

	IF @SortColumn IS NULL OR @SortColumn = ''
	SET @SortColumn = 'CreatedDate DESC'

	DECLARE @SortDirection nvarchar(5) = ''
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
	ORDER BY N.' + QUOTENAME(@SortColumn) + @SortDirection + '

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


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetRelatedNotesByTagsPaged')
DROP PROCEDURE [dbo].[GetRelatedNotesByTagsPaged]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetRelatedNotesByTagsPaged]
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

	DECLARE @condition nvarchar(700) = '(@UserId = 0 OR N.UserId = @UserId) AND ((TagType = @TagType AND TagTypeId = @TagTypeId) OR (LinkedItemType = @LinkedItemType AND LinkedItemId = @LinkedItemId)) '

	IF @FilterValue <> '' AND @FilterValue IS NOT NULL
	BEGIN
		IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
			SET @condition = @condition + ' AND ISNULL(dbo.CYNEDEXDecryptString(N.' + QUOTENAME(@FilterColumn) + '), N.' + QUOTENAME(@FilterColumn) + ') LIKE @FilterValue'
		ELSE
			SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Note), N.Note) LIKE @FilterValue )'
	END

	IF @SortColumn IS NULL OR @SortColumn = ''
	SET @SortColumn = 'CreatedDate DESC'

	DECLARE @SortDirection nvarchar(5) = ''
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
	ORDER BY N.' + QUOTENAME(@SortColumn) + @SortDirection + '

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
GO");
        }

		public override void Down()
		{
		}
	}
}
