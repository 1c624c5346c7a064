using FluentMigrator;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Adds the IsTurnedOff flag, defaulting existing rows to 0, and rebuilds the paged listing so
    /// it returns the flag.
    /// </summary>
    [Migration(3287, "Add TurnOff field to Storage Space.")]
    public class Migration3287 : Migration
    {
        /// <summary>
        /// Filter and sort column names are checked against sys.columns of StorageSpaces and quoted
        /// with QUOTENAME before going into dynamic SQL; the filter value travels as a parameter. A
        /// trailing ' DESC' or ' ASC' on the sort column is split off first. Paging uses
        /// ItemPosition from 0, and BETWEEN is inclusive, so StartRow 0 with MaximumRows 10 returns
        /// positions 0 through 9, ten rows. The first result set is the total count. On an
        /// invalid name CloseCYNEDEXKey runs before RETURN so the key is not left open.
        /// </summary>
        public override void Up()
        {
            // The column is added in its own batch before the procedure is created, so the
            // procedure's dynamic query can reference CR.IsTurnedOff.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'IsTurnedOff' AND [object_id] = OBJECT_ID(N'StorageSpaces'))
BEGIN
	ALTER TABLE [dbo].StorageSpaces ADD IsTurnedOff bit NOT NULL DEFAULT 0;
END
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
BEGIN
	DECLARE @FilterColumnName sysname = PARSENAME(LTRIM(RTRIM(@FilterColumn)), 1)
	IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = @FilterColumnName AND [object_id] = OBJECT_ID(N'StorageSpaces'))
	BEGIN
		RAISERROR('Invalid filter column name.', 16, 1)
		EXEC CloseCYNEDEXKey
		RETURN
	END
	SET @sql = @sql + ' WHERE S.' + QUOTENAME(@FilterColumnName) + ' LIKE @FilterValue '
END

IF @SortColumn <> '' AND @SortColumn IS NOT NULL
BEGIN
	DECLARE @SortDirection nvarchar(5) = ''
	DECLARE @SortColumnName nvarchar(50) = LTRIM(RTRIM(@SortColumn))
	IF UPPER(RIGHT(@SortColumnName, 5)) = ' DESC'
		SELECT @SortDirection = ' DESC', @SortColumnName = RTRIM(LEFT(@SortColumnName, LEN(@SortColumnName) - 5))
	ELSE IF UPPER(RIGHT(@SortColumnName, 4)) = ' ASC'
		SELECT @SortDirection = ' ASC', @SortColumnName = RTRIM(LEFT(@SortColumnName, LEN(@SortColumnName) - 4))
	DECLARE @SortColumnPart sysname = PARSENAME(@SortColumnName, 1)
	IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = @SortColumnPart AND [object_id] = OBJECT_ID(N'StorageSpaces'))
	BEGIN
		RAISERROR('Invalid sort column name.', 16, 1)
		EXEC CloseCYNEDEXKey
		RETURN
	END
	SET @sql = @sql + ' ORDER BY S.' + QUOTENAME(@SortColumnPart) + @SortDirection + ' '
END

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
		CAST(CASE WHEN used.StorageSpaceId IS NULL THEN 0 ELSE 1 END as bit) as IsUsed,
        CR.IsTurnedOff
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
        /// <summary>
        /// Down is empty; the column and procedure stay after rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
