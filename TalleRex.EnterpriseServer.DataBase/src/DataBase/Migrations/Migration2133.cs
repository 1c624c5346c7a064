/*
 * Replaces GetStorageSpaceByServiceAndPath. The procedure returns at most one StorageSpaces row
 * matching @ServerId and @Path, with Path and UncPath decrypted between OpenCYNEDEXKey and
 * CloseCYNEDEXKey. UsedSizeBytes sums the FsrmQuotaSizeBytes of the space's folders: folders of 10
 * and 20 give 30, and ISNULL turns the NULL sum for no folders into 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(2133, "fix SSF")]
public class Migration2133 : Migration
{
    public override void Down()
    {
    }

    public override void Up()
    {
        // Dropping first lets the CREATE succeed where the procedure exists.
        Execute.Sql(@"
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
		SS.ServerId ,
		SS.LevelId,
		[Path] = dbo.NewFieldDecrypt(SS.Path),
		UncPath = dbo.NewFieldDecrypt(SS.UncPath),
		SS.FsrmQuotaType,
		SS.FsrmQuotaSizeBytes,
		SS.IsDisabled,
		SS.VolumeId,
		ISNULL((SELECT SUM(SSF.FsrmQuotaSizeBytes) FROM StorageSpaceFolders AS SSF WHERE SSF.StorageSpaceId = SS.ID), 0) UsedSizeBytes
FROM StorageSpaces AS SS
WHERE SS.ServerId = @ServerId AND SS.Path = @Path

EXEC CloseCYNEDEXKey
GO
");
    }
}
