/*
 * Refreshes the service item types, then rebuilds the UsedStorageSpaces view and the
 * GetStorageSpacesPaged procedure. The view lists every storage space referenced by a
 * storage-space folder or by a VPS item's StorageSpaceId property. The procedure joins that view
 * to flag each listed space as used or not.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Code.Packages;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3202, "#4300: Storage Spaces - optimize page")]
public class Migration3202 : Migration
{
	public override void Up()
	{
		// If no service provider or no controller is available, the type refresh is skipped and
		// only the SQL runs.
		var packageController = MigrationManager.ServiceProvider
				  ?.GetService(typeof(IPackageController)) as IPackageController;
		packageController?.UpdateServiceItemTypes();
		// GO splits each drop from its create because CREATE VIEW and CREATE PROCEDURE must each
		// begin their own batch. UNION removes duplicates, so a space referenced several times
		// joins only once and cannot repeat in the page. ItemPosition counts from 0 through
		// IDENTITY(0,1), so paging is 0-based: @StartRow 0 with @MaximumRows 20 keeps positions 0
		// to 19. UsedSizeBytes sums the quota sizes of the space's folders, or is 0 when the space
		// has none.
		base.Execute.Sql(@"IF EXISTS(select * FROM sys.views where name = 'UsedStorageSpaces')
BEGIN
	DROP VIEW UsedStorageSpaces;
END
GO
CREATE VIEW UsedStorageSpaces
AS
	SELECT StorageSpaceId from StorageSpaceFolders
	UNION
	SELECT p.PropertyValue
	FROM ServiceItemProperties  p
	JOIN ServiceItems i ON i.ItemID = p.ItemID
	JOIN ServiceItemTypes t ON t.ItemTypeID =i.ItemTypeID
	JOIN ResourceGroups g ON g.GroupID = t.GroupID
	WHERE 
		PropertyName = 'StorageSpaceId' 
		AND g.GroupName IN ('VPS') 
		AND p.PropertyValue > 0
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetStorageSpacesPaged')
DROP PROCEDURE GetStorageSpacesPaged
GO
CREATE PROCEDURE [dbo].[GetStorageSpacesPaged]
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
EXEC OpenCYNEDEXKey

-- build query and run it to the temporary table
DECLARE @sql nvarchar(2500)

SET @sql = '

DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows - 1
DECLARE @Spaces TABLE
(
	ItemPosition int IDENTITY(0,1),
	SpaceId int
)
INSERT INTO @Spaces (SpaceId)
SELECT
	S.ID
FROM StorageSpaces AS S'

IF @FilterColumn <> '' AND @FilterValue <> ''
SET @sql = @sql + ' WHERE ' + @FilterColumn + ' LIKE @FilterValue '

IF @SortColumn <> '' AND @SortColumn IS NOT NULL
SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

SET @sql = @sql + ' SELECT COUNT(SpaceId) FROM @Spaces;
SELECT
		CR.ID,
		CR.Name ,
		CR.ServiceId ,
		CR.LevelId,
		[Path] = dbo.NewFieldDecrypt(CR.Path),
		UncPath = dbo.NewFieldDecrypt(CR.UncPath),
		CR.FsrmQuotaType,
		CR.FsrmQuotaSizeBytes,
		CR.IsDisabled,
		CR.VolumeId,
		VolumeName = isnull(V.Name, ''''),
		ISNULL((SELECT SUM(SSF.FsrmQuotaSizeBytes) FROM StorageSpaceFolders AS SSF WHERE SSF.StorageSpaceId = CR.ID), 0) UsedSizeBytes,
		CAST(CASE WHEN used.StorageSpaceId IS NULL THEN 0 ELSE 1 END as bit) as IsUsed
FROM @Spaces AS C
	INNER JOIN StorageSpaces AS CR ON C.SpaceId = CR.ID
	LEFT JOIN StorageVolumes AS V ON V.ID = CR.VolumeId
	LEFT JOIN UsedStorageSpaces AS used ON used.StorageSpaceId = CR.Id
WHERE C.ItemPosition BETWEEN @StartRow AND @EndRow'

exec sp_executesql @sql, N'@StartRow int, @MaximumRows int,  @FilterValue nvarchar(50)',
@StartRow, @MaximumRows,  @FilterValue

EXEC CloseCYNEDEXKey
RETURN
GO
");
	}

    public override void Down()
    {
    }
}
