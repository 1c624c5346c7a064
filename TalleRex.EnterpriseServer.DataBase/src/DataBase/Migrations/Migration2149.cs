/*
 * Upgrades the database to version 2149 with one T-SQL script that links storage spaces to storage
 * volumes and reports which storage space each virtual machine item listed by
 * GetVirtualMachinesPaged2016 uses. The script drops the StorageSpaces.ServerId column, so a space
 * is then found by server through its service's ServerId. Most storage-space read procedures now
 * return VolumeId, the paged list also returns the volume name, and the insert procedure stores a
 * VolumeId. Path and UncPath stay encrypted in the table and are converted only between the
 * OpenCYNEDEXKey and CloseCYNEDEXKey calls that wrap every storage-space procedure.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2149, "#1091 HyperV: Storage Volume Aware")]
    public class Migration2149 : Migration
    {
        /// <summary>
        /// Passes the whole script to Execute.Sql as one string. The GO lines mark batch
        /// boundaries, which T-SQL needs because CREATE and ALTER PROCEDURE must each start a
        /// batch. The ServerId block runs only while that column still exists, and it drops
        /// FK_StorageSpaces_ServerId first because SQL Server will not drop a column a constraint
        /// still references. GetStorageSpacesPaged and GetStorageSpaceByServiceAndPath are dropped
        /// if present and then created, so a rerun does not fail on CREATE. Each ALTER PROCEDURE
        /// instead fails unless its procedure already exists.
        /// </summary>
        public override void Up()
        {
            // GetVirtualMachinesPaged2016 builds its query as text, so it rejects a FilterColumn
            // with any character other than letters, digits, underscore and dot, and a SortColumn
            // that may also hold commas and spaces. For example, 'SI.ItemName DESC' passes, while
            // a value with a quote or semicolon raises the error. It returns the total count, then
            // one page: with @StartRow 20 and @MaximumRows 10, ROW_NUMBER keeps rows 21 to 30. The
            // storage space comes from the item's StorageSpaceId property, so both new columns are
            // NULL when that property is missing. InsertStorageSpace turns a @VolumeId of 0 into
            // NULL, while 5 is stored as 5.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetVirtualMachinesPaged2016]
(
	@ActorID int,
	@PackageID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Recursive bit
)
AS

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END

DECLARE @condition nvarchar(700)
SET @condition = '
SI.ItemTypeID = 33 -- VPS2016
AND ((@Recursive = 0 AND P.PackageID = @PackageID)
OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageID, P.PackageID) = 1))
'
IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + '
			AND (ItemName LIKE @FilterValue
			OR Username LIKE @FilterValue
			OR ExternalIP LIKE @FilterValue
			OR IPAddress LIKE @FilterValue
			OR VirtualIP LIKE @FilterValue)'
END
IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'SI.ItemName ASC'
IF @FilterColumn LIKE '%[^a-zA-Z0-9_.]%' OR @SortColumn LIKE '%[^a-zA-Z0-9_., ]%'
BEGIN
RAISERROR('Invalid filter or sort column', 16, 1)
RETURN
END
DECLARE @sql nvarchar(3500)
set @sql = '
SELECT COUNT(SI.ItemID) FROM Packages AS P
INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN (
	SELECT PIP.ItemID, IP.ExternalIP FROM PackageIPAddresses AS PIP
	INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
	WHERE PIP.IsPrimary = 1 AND IP.PoolID = 3 -- external IP addresses
) AS EIP ON SI.ItemID = EIP.ItemID
LEFT OUTER JOIN PrivateIPAddresses AS PIP ON PIP.ItemID = SI.ItemID AND PIP.IsPrimary = 1
LEFT OUTER JOIN VirtualIPAddresses AS VIP ON VIP.ItemID = SI.ItemID AND VIP.IsPrimary = 1
WHERE ' + @condition + '
DECLARE @Items AS TABLE
(
	ItemID int
);
WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
		SI.ItemID
	FROM Packages AS P
	INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
	INNER JOIN Users AS U ON P.UserID = U.UserID
	LEFT OUTER JOIN (
		SELECT PIP.ItemID, IP.ExternalIP FROM PackageIPAddresses AS PIP
		INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
		WHERE PIP.IsPrimary = 1 AND IP.PoolID = 3 -- external IP addresses
	) AS EIP ON SI.ItemID = EIP.ItemID
	LEFT OUTER JOIN PrivateIPAddresses AS PIP ON PIP.ItemID = SI.ItemID AND PIP.IsPrimary = 1
	LEFT OUTER JOIN VirtualIPAddresses AS VIP ON VIP.ItemID = SI.ItemID AND VIP.IsPrimary = 1
	WHERE ' + @condition + '
)
INSERT INTO @Items
SELECT ItemID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows
SELECT
	SI.ItemID,
	SI.ItemName,
	SI.PackageID,
	P.PackageName,
	P.UserID,
	U.Username,
	EIP.ExternalIP,
	PIP.IPAddress,
	VIP.VirtualIP,
	StorageSpaceId = SpaceP.PropertyValue,
	StorageSpaceName = SS.Name
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN (
	SELECT PIP.ItemID, IP.ExternalIP FROM PackageIPAddresses AS PIP
	INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
	WHERE PIP.IsPrimary = 1 AND IP.PoolID = 3 -- external IP addresses
) AS EIP ON SI.ItemID = EIP.ItemID
LEFT OUTER JOIN PrivateIPAddresses AS PIP ON PIP.ItemID = SI.ItemID AND PIP.IsPrimary = 1
LEFT OUTER JOIN VirtualIPAddresses AS VIP ON VIP.ItemID = SI.ItemID AND VIP.IsPrimary = 1
LEFT OUTER JOIN ServiceItemProperties AS SpaceP ON SpaceP.ItemID = SI.ItemID AND SpaceP.PropertyName = ''StorageSpaceId''
LEFT OUTER JOIN StorageSpaces AS SS ON SS.ID = SpaceP.PropertyValue
'

exec sp_executesql @sql, N'@PackageID int, @StartRow int, @MaximumRows int, @Recursive bit, @FilterValue nvarchar(50)',
@PackageID, @StartRow, @MaximumRows, @Recursive, @FilterValue
RETURN
GO

IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'StorageSpaces' AND COLUMN_NAME='ServerId')
BEGIN
	ALTER TABLE StorageSpaces DROP CONSTRAINT [FK_StorageSpaces_ServerId]
	ALTER TABLE StorageSpaces DROP COLUMN ServerId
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

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetStorageSpaceByServiceAndPath')
DROP PROCEDURE GetStorageSpaceByServiceAndPath
GO
CREATE PROCEDURE GetStorageSpaceByServiceAndPath 
(
	@ServerId INT,
	@Path varchar(max)
)
AS
EXEC OpenCYNEDEXKey

SELECT TOP 1
		SS.ID,
		SS.Name ,
		SS.ServiceId ,
		SS.LevelId,
		[Path] = dbo.NewFieldDecrypt(SS.Path),
		UncPath = dbo.NewFieldDecrypt(SS.UncPath),
		SS.FsrmQuotaType,
		SS.FsrmQuotaSizeBytes,
		SS.IsDisabled,
		SS.VolumeId,
		ISNULL((SELECT SUM(SSF.FsrmQuotaSizeBytes) FROM StorageSpaceFolders AS SSF WHERE SSF.StorageSpaceId = SS.ID), 0) UsedSizeBytes
FROM StorageSpaces AS SS
	Join [Services] as S on S.ServiceID = SS.ServiceId
WHERE S.ServerId = @ServerId AND dbo.NewFieldDecrypt(SS.Path) = @Path

EXEC CloseCYNEDEXKey
GO


ALTER PROCEDURE [dbo].[GetStorageSpaceById]
(
	@ID INT
)
AS
EXEC OpenCYNEDEXKey

	SELECT TOP 1
		SS.ID,
		SS.Name ,
		SS.ServiceId ,
		SS.LevelId,
		[Path] = dbo.NewFieldDecrypt(SS.Path),
		UncPath = dbo.NewFieldDecrypt(SS.UncPath),
		SS.FsrmQuotaType,
		SS.FsrmQuotaSizeBytes,
		SS.IsDisabled,
		SS.VolumeId,
		ISNULL((SELECT SUM(SSF.FsrmQuotaSizeBytes) FROM StorageSpaceFolders AS SSF WHERE SSF.StorageSpaceId = SS.ID), 0) UsedSizeBytes
	FROM [dbo].[StorageSpaces] AS SS
	WHERE SS.ID = @ID

EXEC CloseCYNEDEXKey
GO


ALTER PROCEDURE [dbo].[GetStorageSpacesByLevelId] 
(
	@LevelID INT
)
AS
EXEC OpenCYNEDEXKey

SELECT
		SS.ID,
		SS.Name ,
		SS.ServiceId ,
		SS.LevelId,
		[Path] = dbo.NewFieldDecrypt(SS.Path),
		UncPath = dbo.NewFieldDecrypt(SS.UncPath),
		SS.FsrmQuotaType,
		SS.FsrmQuotaSizeBytes,
		SS.IsDisabled,
		ISNULL((SELECT SUM(SSF.FsrmQuotaSizeBytes) FROM StorageSpaceFolders AS SSF WHERE SSF.StorageSpaceId = SS.ID), 0) UsedSizeBytes
FROM StorageSpaces AS SS
INNER JOIN StorageSpaceLevels AS SSL
ON SSL.ID = SS.LevelId
WHERE SS.LevelId = @LevelID

EXEC CloseCYNEDEXKey
GO

ALTER PROCEDURE [dbo].[GetStorageSpacesByResourceGroupName] 
(
	@ResourceGroupName varchar(max)
)
AS
EXEC OpenCYNEDEXKey

SELECT
		SS.ID,
		SS.Name ,
		SS.ServiceId ,
		SS.LevelId,
		[Path] = dbo.NewFieldDecrypt(SS.Path),
		UncPath = dbo.NewFieldDecrypt(SS.UncPath),
		SS.FsrmQuotaType,
		SS.FsrmQuotaSizeBytes,
		SS.IsDisabled,
		SS.VolumeId,
		ISNULL((SELECT SUM(SSF.FsrmQuotaSizeBytes) FROM StorageSpaceFolders AS SSF WHERE SSF.StorageSpaceId = SS.ID), 0) UsedSizeBytes
FROM StorageSpaces AS SS
INNER JOIN StorageSpaceLevelResourceGroups AS SSLRG ON SSLRG.LevelId = SS.LevelId
INNER JOIN ResourceGroups AS RG ON SSLRG.GroupID = RG.GroupID
WHERE RG.GroupName = @ResourceGroupName

EXEC CloseCYNEDEXKey
GO


ALTER PROCEDURE [dbo].[UpdateStorageSpace]
(
	@ID INT,
	@name nvarchar(300),
	@ServiceId INT ,
	@LevelID INT,
	@Path varchar(max),
	@FsrmQuotaType INT,
	@FsrmQuotaSizeBytes BIGINT,
	@IsDisabled BIT,
	@UncPath varchar(max)
)
AS
EXEC OpenCYNEDEXKey

	UPDATE StorageSpaces
	SET 
	Name = @name, 
	ServiceId = @ServiceId,
	LevelId=@LevelID, 
	Path=dbo.NewFieldEncrypt(@Path),
	FsrmQuotaType=@FsrmQuotaType,
	FsrmQuotaSizeBytes=@FsrmQuotaSizeBytes,
	UncPath=dbo.NewFieldEncrypt(@UncPath),
	IsDisabled=@IsDisabled
	WHERE ID = @ID

EXEC CloseCYNEDEXKey
GO

ALTER PROCEDURE [dbo].[InsertStorageSpace]
(
	@ID INT OUTPUT,
	@name nvarchar(300),
	@ServiceId INT ,
	@LevelID INT,
	@Path varchar(max),
	@FsrmQuotaType INT,
	@FsrmQuotaSizeBytes BIGINT,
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
	LevelId,
	Path,
	FsrmQuotaType,
	FsrmQuotaSizeBytes,
	UncPath,
	IsDisabled,
	VolumeId
)
VALUES 
(
	@name,
	@ServiceId,
	@LevelID,
	dbo.NewFieldEncrypt(@Path),
	@FsrmQuotaType,
	@FsrmQuotaSizeBytes,
	dbo.NewFieldEncrypt(@UncPath),
	@IsDisabled,
	nullif(@VolumeId, 0)
)

SET @ID = SCOPE_IDENTITY()

EXEC CloseCYNEDEXKey
RETURN
GO");
        }

        public override void Down()
        {
        }
    }
}
