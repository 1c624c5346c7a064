/*
 * Removes the IsCSV column from the StorageSpaceLevels and StorageVolumes tables and re-creates
 * the procedures that page, fetch and write their rows. Up hands FluentMigrator one T-SQL script
 * that GO splits into batches. Each CREATE PROCEDURE therefore opens its own batch, as SQL Server
 * requires, and @ConstraintName can be declared again in the second column block. Both column
 * drops are guarded by a sys.columns lookup, and every procedure is dropped only if it exists, so
 * the script can run on a database already changed. Insert procedures return the new ID through an
 * OUTPUT parameter set from SCOPE_IDENTITY.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 2159 places this migration in FluentMigrator's ascending run order. The runner
    /// records each applied version, so Up runs once per database. The text argument is only a
    /// description.
    /// </summary>
    [Migration(2159, "#1366 Remove Use Storage Setting")]
    public class Migration2159 : Migration
    {
        /// <summary>
        /// Up only queues the script through Execute.Sql, and FluentMigrator runs it when applying
        /// this migration. The default constraint on IsCSV is dropped before the column, because
        /// SQL Server will not drop a column that has a default bound to it. Its name is read from
        /// sys.default_constraints because it may be system-generated, and it goes through EXEC on
        /// a built string because DROP CONSTRAINT takes no variable. In InsertStorageVolume,
        /// SCOPE_IDENTITY still names the inserted row after EXEC CloseCYNEDEXKey, since that call
        /// runs in its own scope.
        /// </summary>
        public override void Up()
        {
            // Both paged procedures strip a trailing " ASC" or " DESC" from the sort text, then
            // demand that it and the filter column hold only letters, digits, underscore or dot,
            // else they raise a severity-16 error and return. The filter applies only when column
            // and value are both non-empty, and the value goes to sp_executesql as a LIKE
            // parameter. Positions start at 0 from IDENTITY(0,1), and EndRow is StartRow +
            // MaximumRows - 1, so StartRow 20 with MaximumRows 10 returns positions 20 to 29.
            // Volume rows give UsedSizeBytes as summed FsrmQuotaSizeBytes, 0 with no spaces, and
            // OccupiedByHyperV as 'True' or NULL.
            Execute.Sql(@"

-- STORAGE SPACE LEVELS

IF  EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND OBJS.name='StorageSpaceLevels' AND COLS.name='IsCSV')
BEGIN
	-- Drop DEFAULT(0)
	DECLARE @ConstraintName nvarchar(200)
	SELECT @ConstraintName = Name FROM SYS.DEFAULT_CONSTRAINTS
	WHERE PARENT_OBJECT_ID = OBJECT_ID('StorageSpaceLevels')
	AND PARENT_COLUMN_ID = (SELECT column_id FROM sys.columns
							WHERE NAME = N'IsCSV'
							AND object_id = OBJECT_ID(N'StorageSpaceLevels'))
	IF @ConstraintName IS NOT NULL
	EXEC('ALTER TABLE StorageSpaceLevels DROP CONSTRAINT ' + @ConstraintName)

	-- Drop Column
	ALTER TABLE [dbo].StorageSpaceLevels DROP COLUMN IsCSV
END
GO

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
SET @EndRow = @StartRow + @MaximumRows - 1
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
	CR.Description
FROM @SSLevels AS C
INNER JOIN StorageSpaceLevels AS CR ON C.SSLevelId = CR.ID
WHERE C.ItemPosition BETWEEN @StartRow AND @EndRow'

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
	Sl.Description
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
	@Description nvarchar(max)
)
AS
	UPDATE StorageSpaceLevels
	SET Name = @name, Description = @Description
	WHERE ID = @ID
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type ='P' AND name ='InsertStorageSpaceLevel')
	DROP PROCEDURE InsertStorageSpaceLevel
GO
CREATE PROCEDURE InsertStorageSpaceLevel
(
	@ID INT OUTPUT,
	@name nvarchar(300),
	@Description nvarchar(max)
)
AS

INSERT INTO StorageSpaceLevels 
(
	Name, 
	Description
)
VALUES 
(
	@name,
	@Description
)

SET @ID = SCOPE_IDENTITY()

RETURN

GO




-- Storage Spaces

IF  EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND OBJS.name='StorageVolumes' AND COLS.name='IsCSV')
BEGIN
	-- Drop DEFAULT(0)
	DECLARE @ConstraintName nvarchar(200)
	SELECT @ConstraintName = Name FROM SYS.DEFAULT_CONSTRAINTS
	WHERE PARENT_OBJECT_ID = OBJECT_ID('StorageVolumes')
	AND PARENT_COLUMN_ID = (SELECT column_id FROM sys.columns
							WHERE NAME = N'IsCSV'
							AND object_id = OBJECT_ID(N'StorageVolumes'))
	IF @ConstraintName IS NOT NULL
	EXEC('ALTER TABLE StorageVolumes DROP CONSTRAINT ' + @ConstraintName)

	-- Drop Column
	ALTER TABLE [dbo].StorageVolumes DROP COLUMN IsCSV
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
SET @EndRow = @StartRow + @MaximumRows - 1
DECLARE @StorageVolumes TABLE
(
	ItemPosition int IDENTITY(0,1),
	Id int
)
INSERT INTO @StorageVolumes (Id)
SELECT
	S.ID
FROM StorageVolumes AS S'

IF @FilterColumn <> '' AND @FilterValue <> ''
SET @sql = @sql + ' WHERE ' + @FilterColumn + ' LIKE @FilterValue '

IF @SortColumn <> '' AND @SortColumn IS NOT NULL
SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

SET @sql = @sql + ' SELECT COUNT(Id) FROM @StorageVolumes;
SELECT
		SV.ID,
		SV.Name ,
		SV.ServiceId,
		Path = dbo.CYNEDEXDecryptString(SV.Path),
		SV.FileSystem,
		SV.SizeBytesPerformance,
		SV.SizeBytesCapacity,
		SV.DriveLetter,
		SV.FileServer,
		UsedSizeBytes = ISNULL((
			SELECT SUM(SS.FsrmQuotaSizeBytes) 
			FROM StorageSpaces SS
			WHERE SS.VolumeId = SV.ID)
		, 0) ,
		OccupiedByHyperV = (SELECT TOP (1) ''True'' FROM StorageSpaces SS
				JOIN StorageSpaceLevels SL ON SL.ID = SS.LevelID
				JOIN StorageSpaceLevelResourceGroups SLR ON SLR.LevelID = SL.ID
			WHERE SS.VolumeId = SV.Id AND SLR.GroupID = 30) -- 30 - VPS group
FROM @StorageVolumes AS C
INNER JOIN StorageVolumes AS SV ON C.Id = SV.ID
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
		SV.Name,
		SV.ServiceId,
		Path = dbo.CYNEDEXDecryptString(SV.Path),
		SV.FileSystem,
		SV.SizeBytesPerformance,
		SV.SizeBytesCapacity,
		SV.DriveLetter,
		SV.FileServer,
		UsedSizeBytes = ISNULL((
			SELECT SUM(SS.FsrmQuotaSizeBytes) 
			FROM StorageSpaces SS
			WHERE SS.VolumeId = SV.ID)
		, 0),
		OccupiedByHyperV = (SELECT TOP (1) 'True' FROM StorageSpaces SS
				JOIN StorageSpaceLevels SL ON SL.ID = SS.LevelID
				JOIN StorageSpaceLevelResourceGroups SLR ON SLR.LevelID = SL.ID
			WHERE SS.VolumeId = SV.Id AND SLR.GroupID = 30) -- 30 - VPS group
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
	@DriveLetter,
	@FileServer
)

EXEC CloseCYNEDEXKey

SET @ID = SCOPE_IDENTITY()
RETURN
GO


");
        }

        /// <summary>
        /// Down is empty, so rolling back past this version leaves IsCSV dropped and the procedures
        /// as Up created them.
        /// </summary>
        public override void Down()
        {
        }
    }
}
