using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Rebuilds the storage space paging procedure and widens the volume drive letter column in a
    /// single migration.
    /// </summary>
    [Migration(2135, "S2D - CSV fix")]
    public class Migration2135 : Migration
    {
        /// <summary>
        /// Left empty, so a rollback leaves the new procedure and the wider column in place.
        /// </summary>
        public override void Down()
        {
        }

        public override void Up()
        {
            // The GO lines split this script into batches, because CREATE PROCEDURE must start its
            // own batch. Column names are wrapped with QUOTENAME, and the filter value is passed
            // as a parameter to sp_executesql. A trailing ASC or DESC is removed from the sort
            // column and added back after quoting. The path columns are decrypted only while the
            // key opened by OpenCYNEDEXKey is open. Inside the dynamic string, '''' becomes an empty
            // string literal.
            Execute.Sql(@"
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
DECLARE @SortDirection nvarchar(5)
SET @SortDirection = ''

SET @sql = '

DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows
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
BEGIN
	SET @FilterColumn = LTRIM(RTRIM(@FilterColumn))
	SET @sql = @sql + ' WHERE ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(ISNULL(PARSENAME(@FilterColumn, 1), @FilterColumn)) + ' LIKE @FilterValue '
END

IF @SortColumn <> '' AND @SortColumn IS NOT NULL
BEGIN
	SET @SortColumn = LTRIM(RTRIM(@SortColumn))
	IF UPPER(@SortColumn) LIKE '% DESC'
	BEGIN
		SET @SortDirection = ' DESC'
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
	END
	ELSE IF UPPER(@SortColumn) LIKE '% ASC'
	BEGIN
		SET @SortDirection = ' ASC'
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
	END
	SET @sql = @sql + ' ORDER BY ' + ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(ISNULL(PARSENAME(@SortColumn, 1), @SortColumn)) + @SortDirection + ' '
END

SET @sql = @sql + ' SELECT COUNT(SpaceId) FROM @Spaces;
SELECT
		CR.ID,
		CR.Name ,
		CR.ServiceId ,
		CR.ServerId ,
		CR.LevelId,
		[Path] = dbo.NewFieldDecrypt(CR.Path),
		UncPath = dbo.NewFieldDecrypt(CR.UncPath),
		CR.FsrmQuotaType,
		CR.FsrmQuotaSizeBytes,
		CR.IsDisabled,
		CR.VolumeId,
		VolumeName = isnull(V.Name, ''''),
		ISNULL((SELECT SUM(SSF.FsrmQuotaSizeBytes) FROM StorageSpaceFolders AS SSF WHERE SSF.StorageSpaceId = CR.ID), 0) UsedSizeBytes
FROM @Spaces AS C
	INNER JOIN StorageSpaces AS CR ON C.SpaceId = CR.ID
	LEFT JOIN StorageVolumes AS V ON V.ID = CR.VolumeId
WHERE C.ItemPosition BETWEEN @StartRow AND @EndRow'

exec sp_executesql @sql, N'@StartRow int, @MaximumRows int,  @FilterValue nvarchar(50)',
@StartRow, @MaximumRows,  @FilterValue

EXEC CloseCYNEDEXKey
RETURN
GO



ALTER TABLE [StorageVolumes] ALTER COLUMN [DriveLetter] NVARCHAR(330) NULL;
GO
");
        }
    }
}
