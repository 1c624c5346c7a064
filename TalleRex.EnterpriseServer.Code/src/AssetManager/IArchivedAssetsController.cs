/*
 * Contract for moving assets into the archive by id, then reading or deleting archived entries;
 * listing takes a user id and returns short-form records.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.AssetManager;

namespace TalleRex.EnterpriseServer.Code.AssetManager
{
	public interface IArchivedAssetsController
	{
		Task MoveAssetToArchive(int assetId);
		Task DeleteArchivedAsset(int assetId);
		Task<ArchivedAssetInfo> GetArchivedAsset(int assetId);
		Task<List<ArchivedAssetShortInfo>> GetArchivedAssets(int userId);
	}
}
