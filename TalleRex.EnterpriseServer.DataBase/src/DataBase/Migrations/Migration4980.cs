/*
 * Replaces two paged listing procedures, GetCertificatesPaged and GetPasswordsPaged, using CREATE
 * OR ALTER, so the script works whether or not they already exist. Each procedure first maps peer
 * accounts to their owner. It then builds a WHERE condition and a FROM clause as text and runs one
 * dynamic statement through sp_executesql, which returns a count and then a page of rows. The two
 * scripts differ in the table they read, the tag link type and the columns they return. The
 * passwords version adds a decrypted ObjectName and ContainsMfaSecretKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// The version number places this migration among the others. FluentMigrator runs Up once per
	/// database and records the version, so editing this script later has no effect on a database
	/// that already has 4980 recorded.
	/// </summary>
	[Migration(4980, "Fix the empty-sort default of GetCertificatesPaged and GetPasswordsPaged ('N.N.CreatedDate' -> Invalid column name 'N')")]
	public class Migration4980 : Migration
	{
		public override void Up()
		{
            // The SQL Server runner splits this script on the GO lines, so SET ANSI_NULLS and SET
            // QUOTED_IDENTIFIER run as separate batches before the procedure is created. CREATE
            // PROCEDURE must be alone in its batch, and the procedure keeps the ANSI_NULLS and
            // QUOTED_IDENTIFIER settings in force when it is created. Inside the procedure, the
            // empty-sort default 'CreatedDate DESC' carries no alias, because the ROW_NUMBER and
            // final ORDER BY text prepend 'N.' themselves. That yields 'N.CreatedDate DESC'.
            // Column and sort names pass through SqlSafeColumn and SqlSafeSort before they are
            // concatenated. The filter value stays a parameter of sp_executesql, so it is never
            // spliced into the statement text. Paging keeps rows numbered StartRow+1 through
            // StartRow+MaximumRows: StartRow 20 with MaximumRows 10 returns rows 21 to 30. The
            // first result set is the total count, and the second is the page. OpenCYNEDEXKey is
            // opened before any CYNEDEXDecryptString call and closed after the dynamic statement
            // runs.
            Execute.Sql(@"SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE OR ALTER PROCEDURE [dbo].[GetCertificatesPaged]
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
-- Epic 16970 group 4: only real, non-secret columns of the tables this procedure reads reach the dynamic statement
SET @FilterColumn = dbo.SqlSafeColumn(@FilterColumn, N'Users,Certificates,UsersDecrypted,TaggedItems', N'BEGIN,UsersTree,U,ti,Description')
SET @SortColumn = dbo.SqlSafeSort(@SortColumn, N'Users,Certificates,UsersDecrypted,TaggedItems', N'BEGIN,UsersTree,U,ti,Description')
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
SET @SortColumn = 'CreatedDate DESC'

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
@ActorId, @UserId, @StartRow, @MaximumRows, @Tags, @ShowDeleted, @FilterValue = @FilterValue

EXEC CloseCYNEDEXKey
END
GO
");

            // GetPasswordsPaged follows the certificate script but reads Passwords and links tags
            // with LinkedItemType 2 instead of 5. It also lists ObjectName among the names passed
            // to SqlSafeColumn and SqlSafeSort. In both scripts, a non-empty @Tags adds a join
            // that keeps items tagged with any listed TagType and TagTypeId pair. DISTINCT stops
            // an item with several matching tags from being counted or numbered twice. The page
            // IDs go into the @Items table variable first, and the detail SELECT joins back to it,
            // so the decrypting ISNULL calls in its column list run only for rows on the page.
            Execute.Sql(@"SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE OR ALTER PROCEDURE [dbo].[GetPasswordsPaged]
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
-- Epic 16970 group 4: only real, non-secret columns of the tables this procedure reads reach the dynamic statement
SET @FilterColumn = dbo.SqlSafeColumn(@FilterColumn, N'Users,Passwords,UsersDecrypted,TaggedItems', N'BEGIN,UsersTree,U,ti,Description,ObjectName')
SET @SortColumn = dbo.SqlSafeSort(@SortColumn, N'Users,Passwords,UsersDecrypted,TaggedItems', N'BEGIN,UsersTree,U,ti,Description,ObjectName')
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
SET @SortColumn = 'CreatedDate DESC'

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
@ActorId, @UserId, @StartRow, @MaximumRows, @Tags, @ShowDeleted, @FilterValue = @FilterValue

EXEC CloseCYNEDEXKey
END
GO
");
		}

        /// <summary>
        /// Rolling back past this version is not supported. Down throws NotSupportedException, so a
        /// downgrade run stops at this migration and leaves the procedures as Up created them.
        /// </summary>
        public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
