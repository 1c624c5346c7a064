/*
 * Replaces the GetStorageSpacesByResourceGroupName procedure, which lists the storage spaces whose
 * level is linked to a named resource group, including VolumeId.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2110, "S2D - use volumes")]
    public class Migration2110 : Migration
    {
        public override void Up()
        {
            // Path and UncPath are decrypted, so they are read between OpenCYNEDEXKey and
            // CloseCYNEDEXKey. UsedSizeBytes sums the quota sizes of the space's folders, so
            // folders of 10 and 30 give 40; ISNULL turns a space with no folders into 0.
            Execute.Sql(@"

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetStorageSpacesByResourceGroupName')
DROP PROCEDURE GetStorageSpacesByResourceGroupName
GO
CREATE PROCEDURE GetStorageSpacesByResourceGroupName 
(
	@ResourceGroupName varchar(max)
)
AS
EXEC OpenCYNEDEXKey

SELECT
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
FROM StorageSpaces AS SS
INNER JOIN StorageSpaceLevelResourceGroups AS SSLRG ON SSLRG.LevelId = SS.LevelId
INNER JOIN ResourceGroups AS RG ON SSLRG.GroupID = RG.GroupID
WHERE RG.GroupName = @ResourceGroupName

EXEC CloseCYNEDEXKey
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
