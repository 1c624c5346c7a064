/*
 * Adds IsCSV, DriveLetter and FileServer columns to the storage tables and recreates the storage
 * volume, storage space level and storage space procedures so they read and write them, all from
 * one raw T-SQL script. Each column addition is guarded by a sys.columns lookup, and each
 * procedure is dropped if present and then created, so rerunning the script gives the same schema.
 * Every volume procedure and the space lookup run between EXEC OpenCYNEDEXKey and EXEC
 * CloseCYNEDEXKey, because Path passes through the CYNEDEX string functions or
 * dbo.NewFieldDecrypt. Both paged procedures return a total count followed by one page of rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 2102 puts this step after 2101 in FluentMigrator's ascending order and is the key
    /// recorded once Up succeeds; a different or duplicated number would change whether and when
    /// the script runs. The text is only a description.
    /// </summary>
    [Migration(2102, "#939 Storage Space Direct")]
    public class Migration2102 : Migration
    {
        public override void Up()
        {
            // In both paged procedures, a trailing ' ASC' or ' DESC' is cut off before the
            // character check. For example, 'Name DESC' has LEN 9, and LEFT keeps 9 − 5 = 4
            // characters, giving 'Name'; the full @SortColumn still goes after ORDER BY.
            // IDENTITY(0,1) numbers the sorted IDs from 0, so @StartRow 20 with @MaximumRows 10
            // returns positions 20 to 29. A WHERE clause is added only when both filter column and
            // value are non-empty. UsedSizeBytes sums FsrmQuotaSizeBytes of a volume's
            // StorageSpaces, or of a space's StorageSpaceFolders, and ISNULL turns an empty sum
            // into 0.
            Execute.Sql(@"
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND OBJS.name='StorageVolumes' AND COLS.name='IsCSV')
BEGIN
	ALTER TABLE [dbo].StorageVolumes ADD IsCSV bit DEFAULT(0)
	ALTER TABLE [dbo].StorageVolumes ADD DriveLetter nvarchar(5)
	ALTER TABLE [dbo].StorageVolumes ADD FileServer nvarchar(255)
END
GO

IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND OBJS.name='StorageSpaceLevels' AND COLS.name='IsCSV')
BEGIN
	ALTER TABLE [dbo].StorageSpaceLevels ADD IsCSV [bit] DEFAULT(0)
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetStorageVolumesPaged')
DROP PROCEDURE GetStorageVolumesPaged
GO
CREATE PROCEDURE [dbo].[GetStorageVolumesPaged]
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
DECLARE @SortName nvarchar(50) = RTRIM(@SortColumn)
IF @SortName LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
ELSE IF @SortName LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
IF @SortName LIKE '%[^A-Za-z0-9_.]%' OR @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid filter or sort column', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

-- build query and run it to the temporary table
DECLARE @sql nvarchar(2500)

SET @sql = '

DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows
DECLARE @StorageVolumes TABLE
(
	ItemPosition int IDENTITY(0,1),
	SpaceId int
)
INSERT INTO @StorageVolumes (SpaceId)
SELECT
	S.ID
FROM StorageVolumes AS S'

IF @FilterColumn <> '' AND @FilterValue <> ''
SET @sql = @sql + ' WHERE ' + @FilterColumn + ' LIKE @FilterValue '

IF @SortColumn <> '' AND @SortColumn IS NOT NULL
SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

SET @sql = @sql + ' SELECT COUNT(SpaceId) FROM @StorageVolumes;
SELECT
		SV.ID,
		SV.Name ,
		SV.ServiceId,
		Path = dbo.CYNEDEXDecryptString(SV.Path),
		SV.IsCSV,
		SV.FileSystem,
		SV.SizeBytesPerformance,
		SV.SizeBytesCapacity,
		SV.DriveLetter,
		SV.FileServer,
		UsedSizeBytes = ISNULL((
			SELECT SUM(SS.FsrmQuotaSizeBytes) 
			FROM StorageSpaces SS
			WHERE SS.VolumeId = SV.ID)
		, 0) 
FROM @StorageVolumes AS C
INNER JOIN StorageVolumes AS SV ON C.SpaceId = SV.ID
WHERE C.ItemPosition >= @StartRow AND C.ItemPosition < @EndRow'

exec sp_executesql @sql, N'@StartRow int, @MaximumRows int,  @FilterValue nvarchar(50)',
@StartRow, @MaximumRows,  @FilterValue

EXEC CloseCYNEDEXKey

RETURN
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type='P' AND name='GetStorageVolumeById')
	DROP PROCEDURE GetStorageVolumeById
GO

CREATE PROCEDURE GetStorageVolumeById
(
	@ID INT
)
AS
EXEC OpenCYNEDEXKey

	SELECT
		SV.ID,
		SV.Name ,
		SV.ServiceId,
		Path = dbo.CYNEDEXDecryptString(SV.Path),
		SV.IsCSV,
		SV.FileSystem,
		SV.SizeBytesPerformance,
		SV.SizeBytesCapacity,
		SV.DriveLetter,
		SV.FileServer,
		UsedSizeBytes = ISNULL((
			SELECT SUM(SS.FsrmQuotaSizeBytes) 
			FROM StorageSpaces SS
			WHERE SS.VolumeId = SV.ID)
		, 0) 
	FROM [dbo].[StorageVolumes] AS SV
	WHERE SV.ID = @ID
	
EXEC CloseCYNEDEXKey
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type ='P' AND name ='InsertStorageVolume')
	DROP PROCEDURE InsertStorageVolume
GO
CREATE PROCEDURE InsertStorageVolume
(
	@ID INT OUTPUT,
	@Name nvarchar(300),
	@ServiceId INT,
	@Path varchar(max),
	@IsCSV bit,
	@DriveLetter varchar(max),
	@FileServer varchar(max),
	@FileSystem nvarchar(50),
	@SizeBytesPerformance BIGINT,
	@SizeBytesCapacity BIGINT
)
AS
EXEC OpenCYNEDEXKey

INSERT INTO StorageVolumes
(
	Name,
	ServiceId,
	Path,
	FileSystem,
	SizeBytesPerformance,
	SizeBytesCapacity,
	IsCSV,
	DriveLetter,
	FileServer
)
VALUES 
(
	@name,
	@ServiceId,
	dbo.CYNEDEXEncryptString(@path),
	@FileSystem,
	@SizeBytesPerformance,
	@SizeBytesCapacity,
	@IsCSV,
	@DriveLetter,
	@FileServer
)

EXEC CloseCYNEDEXKey

SET @ID = SCOPE_IDENTITY()
RETURN
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type ='P' AND name ='UpdateStorageVolume')
DROP PROCEDURE UpdateStorageVolume
GO
CREATE PROCEDURE UpdateStorageVolume
(
	@ID INT,
	@Name nvarchar(300),
	@SizeBytesPerformance BIGINT,
	@SizeBytesCapacity BIGINT
)
AS
EXEC OpenCYNEDEXKey

	UPDATE StorageVolumes
	SET 
		Name = @name, 
		SizeBytesPerformance = @SizeBytesPerformance,
		SizeBytesCapacity = @SizeBytesCapacity
	WHERE ID = @ID
	
EXEC CloseCYNEDEXKey
GO


-- STORAGE SPACE LEVELS

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetStorageSpaceLevelsPaged')
DROP PROCEDURE GetStorageSpaceLevelsPaged
GO
CREATE PROCEDURE [dbo].[GetStorageSpaceLevelsPaged]
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
DECLARE @SortName nvarchar(50) = RTRIM(@SortColumn)
IF @SortName LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
ELSE IF @SortName LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
IF @SortName LIKE '%[^A-Za-z0-9_.]%' OR @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid filter or sort column', 16, 1)
	RETURN
END

-- build query and run it to the temporary table
DECLARE @sql nvarchar(2000)

SET @sql = '

DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows
DECLARE @SSLevels TABLE
(
	ItemPosition int IDENTITY(0,1),
	SSLevelId int
)
INSERT INTO @SSLevels (SSLevelId)
SELECT
	S.ID
FROM StorageSpaceLevels AS S'

IF @FilterColumn <> '' AND @FilterValue <> ''
SET @sql = @sql + ' WHERE ' + @FilterColumn + ' LIKE @FilterValue '

IF @SortColumn <> '' AND @SortColumn IS NOT NULL
SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

SET @sql = @sql + ' SELECT COUNT(SSLevelId) FROM @SSLevels;
SELECT
	CR.ID,
	CR.Name,
	CR.Description,
	CR.IsCSV
FROM @SSLevels AS C
INNER JOIN StorageSpaceLevels AS CR ON C.SSLevelId = CR.ID
WHERE C.ItemPosition >= @StartRow AND C.ItemPosition < @EndRow'

exec sp_executesql @sql, N'@StartRow int, @MaximumRows int,  @FilterValue nvarchar(50)',
@StartRow, @MaximumRows,  @FilterValue


RETURN
GO


IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetStorageSpaceLevelById')
DROP PROCEDURE GetStorageSpaceLevelById
GO
CREATE PROCEDURE GetStorageSpaceLevelById 
(
@ID INT
)
AS
SELECT TOP 1
	Sl.ID,
	Sl.Name,
	Sl.Description,
	Sl.IsCSV
FROM StorageSpaceLevels AS Sl
WHERE Sl.ID = @ID
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type ='P' AND name ='UpdateStorageSpaceLevel')
DROP PROCEDURE UpdateStorageSpaceLevel
GO
CREATE PROCEDURE UpdateStorageSpaceLevel
(
	@ID INT,
	@name nvarchar(300),
	@IsCSV bit,
	@Description nvarchar(max)
)
AS
	UPDATE StorageSpaceLevels
	SET Name = @name, Description = @Description, IsCSV = @IsCSV
	WHERE ID = @ID
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type ='P' AND name ='InsertStorageSpaceLevel')
	DROP PROCEDURE InsertStorageSpaceLevel
GO
CREATE PROCEDURE InsertStorageSpaceLevel
(
	@ID INT OUTPUT,
	@name nvarchar(300),
	@IsCSV bit,
	@Description nvarchar(max)
)
AS

INSERT INTO StorageSpaceLevels 
(
	Name, 
	Description,
	IsCSV
)
VALUES 
(
	@name,
	@Description,
	@IsCSV
)

SET @ID = SCOPE_IDENTITY()

RETURN

GO

-- Storage Space 



IF EXISTS (SELECT * FROM sys.objects WHERE type='P' AND name='GetStorageSpaceById')
	DROP PROCEDURE GetStorageSpaceById
GO

CREATE PROCEDURE GetStorageSpaceById
(
	@ID INT
)
AS
EXEC OpenCYNEDEXKey

	SELECT TOP 1
		SS.ID,
		SS.Name ,
		SS.ServiceId ,
		SS.ServerId ,
		SS.LevelId,
		[Path] = dbo.NewFieldDecrypt(SS.Path),
		UncPath = dbo.NewFieldDecrypt(SS.UncPath),
		SS.FsrmQuotaType,
		SS.FsrmQuotaSizeBytes,
		SS.IsShared,
		SS.IsDisabled,
		SS.VolumeId,
		ISNULL((SELECT SUM(SSF.FsrmQuotaSizeBytes) FROM StorageSpaceFolders AS SSF WHERE SSF.StorageSpaceId = SS.ID), 0) UsedSizeBytes
	FROM [dbo].[StorageSpaces] AS SS
	WHERE SS.ID = @ID

EXEC CloseCYNEDEXKey
GO
");
        }

        /// <summary>
        /// Down is empty, so migrating below 2102 keeps the added columns and the recreated
        /// procedures; removing them would have to be done by hand.
        /// </summary>
        public override void Down()
        {
        }
    }
}
