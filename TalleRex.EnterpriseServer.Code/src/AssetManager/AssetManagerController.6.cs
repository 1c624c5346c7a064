/*
 * Loads one user's assets with their type and properties from the database, maps each entity to an
 * AssetManagerAsset and, on request, fills in the user's access status through the tagged-item
 * controller.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;

namespace TalleRex.EnterpriseServer.Code.AssetManager;

public partial class AssetManagerController : IAssetManagerController
{
    /// <summary>
    /// Get all assets of a user (optionally by active state)
    /// </summary>
    public async Task<AssetManagerAsset[]> GetAssets(int userId, bool? isActive = null, bool fillUserAccess = false)
    {
        // The context is disposed asynchronously at the end of the block, so all querying and
        // mapping happen inside it.
        await using (var m_Entities = DataFactory!.Create())
        {
            var assetsQuery = m_Entities.AssetManagerAssets
                .Where(x => x.UserId == userId)
                .Where(x => isActive == null || x.IsActive == isActive)
                .Include(o => o.AssetType)
                .Include(o => o.AssetManagerAssetProperties);

            var assets = await assetsQuery.ToArrayAsync();
            var assets2 = assets.ToArray<AssetManagerAssetsEntity, AssetManagerAsset>(EsMapper.ToAssetManagerAsset);

            if (fillUserAccess)
                TaggedItemController!.FillUserAccessStatus(userId, assets2, LinkedItemType.AssetManager);

            return assets2;
        }
    }
}
