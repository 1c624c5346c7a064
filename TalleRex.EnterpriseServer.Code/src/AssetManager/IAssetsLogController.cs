/*
 * Contract for a paged, filtered and sorted read of one asset's log; startRow and maximumRows set
 * the page window.
 */
using TalleRex.EnterpriseServer.Base.AssetManager;

namespace TalleRex.EnterpriseServer.Code.AssetManager
{
	public interface IAssetsLogController
	{
		AssetsLogPaged GetLogsPaged(int assetId, string filterColumn, string filterValue,
			string sortColumn, int startRow, int maximumRows);
	}
}
