/*
 * Redefines dbo.GetServiceItemsPaged, which pages service items of one type for a package, or with
 * @Recursive set for packages where dbo.CheckPackageParent returns 1, and returns three result
 * sets: a total count, the page's rows with package, server and user details, and the properties
 * of those items. Filter and sort columns arrive as text, are split with PARSENAME, bracketed with
 * QUOTENAME and pasted into dynamic SQL, while every value reaches sp_executesql as a parameter.
 * When a filter value is given without a filter column, the filter falls back to SI.ItemName.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4820, "#14981 Fix service-item list search: default the filter to ItemName when the search column selector is left on \"All\"")]
    public class Migration4820 : Migration
    {
        public override void Up()
        {
			// ALTER PROCEDURE needs the procedure to exist already and must open its batch. A
			// column name must have one or two dot-separated parts: 'SI.ItemName' becomes
			// [SI].[ItemName] LIKE @FilterValue, 'ItemName' becomes [ItemName], and 'a.b.c' raises
			// 'Invalid filter column'. @FilterValue is used as the LIKE pattern unchanged, so any
			// wildcards come from the caller, and an empty or NULL value adds no filter. Inside
			// the dynamic text each '''' becomes '', so missing server names and comments come
			// back as empty strings.
			Execute.Sql(@"ALTER PROCEDURE [dbo].[GetServiceItemsPaged]
(
    @ActorID int,
    @PackageID int,
    @ItemTypeName nvarchar(200),
    @GroupName nvarchar(100) = NULL,
    @ServerID int,
    @ServiceID int = 0,
    @Recursive bit,
    @FilterColumn nvarchar(50) = '',
    @FilterValue nvarchar(50) = '',
    @SortColumn nvarchar(50),
    @StartRow int,
    @MaximumRows int
)
AS

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

-- start
DECLARE @GroupID int
SELECT @GroupID = GroupID FROM ResourceGroups
WHERE GroupName = @GroupName

DECLARE @ItemTypeID int
SELECT @ItemTypeID = ItemTypeID FROM ServiceItemTypes
WHERE TypeName = @ItemTypeName
AND ((@GroupID IS NULL) OR (@GroupID IS NOT NULL AND GroupID = @GroupID))

DECLARE @condition nvarchar(800)
SET @condition = 'SI.ItemTypeID = @ItemTypeID
AND ((@Recursive = 0 AND P.PackageID = @PackageID)
        OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageID, P.PackageID) = 1))
AND ((@GroupID IS NULL) OR (@GroupID IS NOT NULL AND IT.GroupID = @GroupID))
AND (@ServerID = 0 OR (@ServerID > 0 AND S.ServerID = @ServerID))
AND (@ServiceID = 0 OR SI.ServiceID = @ServiceID)
'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
    -- When no specific column is chosen (search box left on 'All'), default to the
    -- item name so the default search filters as expected. See bug #14981.
    IF @FilterColumn IS NULL OR @FilterColumn = ''
    SET @FilterColumn = 'SI.ItemName'

    IF PARSENAME(@FilterColumn, 1) IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
    BEGIN
        RAISERROR('Invalid filter column', 16, 1)
        RETURN
    END

    SET @condition = @condition + ' AND '
        + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '')
        + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'SI.ItemName ASC'

DECLARE @SortDirection nvarchar(5)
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

IF PARSENAME(@SortColumn, 1) IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
    RAISERROR('Invalid sort column', 16, 1)
    RETURN
END

DECLARE @SortExpression nvarchar(300)
SET @SortExpression = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '')
    + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(SI.ItemID) FROM Packages AS P
INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
INNER JOIN UsersDetailed AS U ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
INNER JOIN Services AS S ON SI.ServiceID = S.ServiceID
WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
    ItemID int
);

WITH TempItems AS (
    SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
        SI.ItemID
    FROM Packages AS P
    INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
    INNER JOIN UsersDetailed AS U ON P.UserID = U.UserID
    INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
    INNER JOIN Services AS S ON SI.ServiceID = S.ServiceID
    INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
    WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ItemID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
    SI.ItemID,
    SI.ItemName,
    SI.ItemTypeID,
    IT.TypeName,
    SI.ServiceID,
    SI.PackageID,
    SI.CreatedDate,
    RG.GroupName,

    -- packages
    P.PackageName,

    -- server
    ISNULL(SRV.ServerID, 0) AS ServerID,
    ISNULL(SRV.ServerName, '''') AS ServerName,
    ISNULL(SRV.Comments, '''') AS ServerComments,
    ISNULL(SRV.VirtualServer, 0) AS VirtualServer,

    -- user
    P.UserID,
    U.Username,
    U.FirstName,
    U.LastName,
    U.FullName,
    U.RoleID,
    U.Email
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN UsersDetailed AS U ON P.UserID = U.UserID
INNER JOIN Services AS S ON SI.ServiceID = S.ServiceID
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
INNER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID


SELECT
    IP.ItemID,
    IP.PropertyName,
    IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID'

exec sp_executesql @sql, N'@ItemTypeID int, @PackageID int, @GroupID int, @StartRow int, @MaximumRows int, @Recursive bit, @ServerID int, @ServiceID int, @FilterValue nvarchar(50)',
@ItemTypeID, @PackageID, @GroupID, @StartRow, @MaximumRows, @Recursive, @ServerID, @ServiceID, @FilterValue

RETURN
");
    }

    /// <summary>
    /// Down runs no SQL, so migrating below this version keeps the procedure as Up left it.
    /// </summary>
    public override void Down()
    {
    }
}
}
