using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Adds storage volumes with encrypted paths and lets storage spaces point at a volume.
    /// </summary>
    [Migration(2075, "#939 Storage Space Direct")]
    public class Migration2075 : Migration
    {
        public override void Up()
        {
            // The foreign key is dropped and added again on every run, so the cascade rule is
            // always set. Deleting a service removes its volumes. StorageSpaces.VolumeId has no
            // foreign key, so RemoveStorageVolume can leave spaces pointing at a deleted volume
            // id. In the paged procedure, filter and sort names are added to the SQL text only if
            // they contain nothing but letters, digits, underscore and dot. A trailing " ASC" or "
            // DESC" is removed before that check. The filter value itself is passed as a
            // parameter. ItemPosition starts at 0 and BETWEEN includes both ends, so StartRow 0
            // with MaximumRows 10 returns positions 0 to 10, which is 11 rows. UsedSizeBytes is
            // the sum of the quotas of the linked spaces, or 0 when no space is linked. Path is
            // stored through CYNEDEXEncryptString, which needs OpenCYNEDEXKey to run before it, and read
            // back with CYNEDEXDecryptString. Space paths use NewFieldEncrypt instead.
            // InsertStorageSpace turns a VolumeId of 0 into NULL, so 0 means the space has no
            // volume.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'StorageVolumes')
BEGIN
	CREATE TABLE StorageVolumes
	(
		ID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
		Name nvarchar(300) NOT NULL,
		ServiceId INT NOT NULL,
		Path nvarchar(max) NOT NULL,
		FileSystem varchar(50) NOT NULL,
		SizeBytesPerformance BIGINT NOT NULL,
		SizeBytesCapacity BIGINT NOT NULL
	)
END

IF  EXISTS (SELECT * FROM sys.objects WHERE type = 'F' AND name = 'FK_StorageVolumes_ServiceId')
BEGIN
	ALTER TABLE [dbo].StorageVolumes
	DROP CONSTRAINT [FK_StorageVolumes_ServiceId]
END	

ALTER TABLE [dbo].StorageVolumes  WITH CHECK ADD  CONSTRAINT [FK_StorageVolumes_ServiceId] FOREIGN KEY([ServiceId])
REFERENCES [dbo].[Services] ([ServiceID])
ON DELETE CASCADE
GO

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE  TABLE_NAME = 'StorageSpaces' AND COLUMN_NAME = 'VolumeId')
BEGIN
	ALTER TABLE [dbo].[StorageSpaces]
		ADD VolumeId INT NULL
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

IF @FilterColumn <> '' AND @FilterValue <> '' AND @FilterColumn NOT LIKE '%[^a-zA-Z0-9_.]%'
SET @sql = @sql + ' WHERE ' + @FilterColumn + ' LIKE @FilterValue '

DECLARE @SortName nvarchar(50)
SET @SortName = @SortColumn
IF @SortName LIKE '% DESC' OR @SortName LIKE '% ASC'
SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - CHARINDEX(' ', REVERSE(@SortName))))

IF @SortColumn <> '' AND @SortColumn IS NOT NULL AND @SortName NOT LIKE '%[^a-zA-Z0-9_.]%'
SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

SET @sql = @sql + ' SELECT COUNT(SpaceId) FROM @StorageVolumes;
SELECT
		SV.ID,
		SV.Name ,
		SV.ServiceId,
		Path = dbo.CYNEDEXDecryptString(SV.Path),
		SV.FileSystem,
		SV.SizeBytesPerformance,
		SV.SizeBytesCapacity,
		UsedSizeBytes = ISNULL((
			SELECT SUM(SS.FsrmQuotaSizeBytes) 
			FROM StorageSpaces SS
			WHERE SS.VolumeId = SV.ID)
		, 0) 
FROM @StorageVolumes AS C
INNER JOIN StorageVolumes AS SV ON C.SpaceId = SV.ID
WHERE C.ItemPosition BETWEEN @StartRow AND @EndRow'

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
		SV.FileSystem,
		SV.SizeBytesPerformance,
		SV.SizeBytesCapacity,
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
	SizeBytesCapacity
)
VALUES 
(
	@name,
	@ServiceId,
	dbo.CYNEDEXEncryptString(@path),
	@FileSystem,
	@SizeBytesPerformance,
	@SizeBytesCapacity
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
	@Path varchar(max),
	@SizeBytesPerformance BIGINT,
	@SizeBytesCapacity BIGINT
)
AS
EXEC OpenCYNEDEXKey

	UPDATE StorageVolumes
	SET 
		Name = @name, 
		Path = dbo.CYNEDEXEncryptString(@path), 
		SizeBytesPerformance = @SizeBytesPerformance,
		SizeBytesCapacity = @SizeBytesCapacity
	WHERE ID = @ID
	
EXEC CloseCYNEDEXKey
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type ='P' AND name = 'RemoveStorageVolume')
	DROP PROCEDURE RemoveStorageVolume
GO
CREATE PROCEDURE RemoveStorageVolume
(
	@ID INT
)
AS
	DELETE FROM StorageVolumes WHERE ID = @ID
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type ='P' AND name ='InsertStorageSpace')
	DROP PROCEDURE InsertStorageSpace
GO
CREATE PROCEDURE InsertStorageSpace
(
	@ID INT OUTPUT,
	@name nvarchar(300),
	@ServiceId INT ,
	@ServerId INT,
	@LevelID INT,
	@Path varchar(max),
	@FsrmQuotaType INT,
	@FsrmQuotaSizeBytes BIGINT,
	@IsShared BIT,
	@IsDisabled BIT,
	@UncPath varchar(max),
	@VolumeId INT
)
AS
EXEC OpenCYNEDEXKey

INSERT INTO StorageSpaces 
(
	Name,
	ServiceId,
	ServerId,
	LevelId,
	Path,
	FsrmQuotaType,
	FsrmQuotaSizeBytes,
	IsShared,
	UncPath,
	IsDisabled,
	VolumeId
)
VALUES 
(
	@name,
	@ServiceId,
	@ServerId,
	@LevelID,
	dbo.NewFieldEncrypt(@Path),
	@FsrmQuotaType,
	@FsrmQuotaSizeBytes,
	@IsShared,
	dbo.NewFieldEncrypt(@UncPath),
	@IsDisabled,
	nullif(@VolumeId, 0)
)

SET @ID = SCOPE_IDENTITY()

EXEC CloseCYNEDEXKey
RETURN
GO

UPDATE [dbo].[Providers]
SET [EditorControl] = 'StorageSpaceServices2016'
WHERE [ProviderName] in ('StorageSpace2016', 'StorageSpace2019')
GO
");
        }

        /// <summary>
        /// Left empty, so rolling back keeps the volume table, the new column and the procedures.
        /// </summary>
        public override void Down()
        {
        }
    }
}
