/*
 * Loads one user's Asset Manager assets, optionally filtered by active flag, asset types and tags,
 * and returns them mapped to AssetManagerAsset with their tags and devices populated. One deferred
 * EF query does the user, active and type filtering, and both branches run it. Without tag filters
 * it is run as is. With tag filters the matching asset IDs are found first from TaggedItems, and
 * the query is narrowed to those IDs. In both branches user access status is filled only when
 * fillUserAccess is set.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;

namespace TalleRex.EnterpriseServer.Code.AssetManager;

public partial class AssetManagerController : IAssetManagerController
{
    public async ValueTask<AssetManagerAsset[]> GetUserAssets(int userId,
                                                              bool? isActive, 
                                                              ICollection<int>? assetTypesFilter, 
                                                              TagTypeFilter[]? filterByTags,
                                                              bool populateTags, // ignored, we always need to populate the tags for filtering
                                                              bool fillUserAccess)
    {
        await using MainDbContext dbContext = _dbContextFactory.Create();

        // A null tag filter is treated the same as an empty one and takes the unfiltered branch.
        filterByTags ??= [];

        HashSet<int>? filteredAssetIds = null;
        // Filters of the same TagType are combined with OR, and different TagTypes with AND. For
        // example, (A,1), (A,2) and (B,5) give A→{1,2} and B→{5}.
        var filteredByEachTag = filterByTags
                                .GroupBy(t => t.TagType)
                                .ToDictionary(g => g.Key, g => g.Select(x => x.TagTypeId).ToHashSet());

        // This query is only built here and runs later in whichever branch is taken.
        var filteredQuery = dbContext.AssetManagerAssets
                                     .Include(o => o.AssetType)
                                     .ThenInclude(x => x.Category)
                                     .ThenInclude(x => x.Section)
                                     .Include(o => o.AssetManagerAssetProperties)
                                     .Where(x => x.UserId == userId)
                                     .Where(x => isActive == null || x.IsActive == isActive)
                                     .ApplyAssetFilter(assetTypesFilter);

        if (filterByTags.Length == 0)
        {
            var assetsEntity = await filteredQuery.ToArrayAsync();
            var assets = assetsEntity.ToArray(EsMapper.ToAssetManagerAsset);

            await PopulateAssetTags(dbContext, assets, userId);
            await PopulateAssetDevices(dbContext, assets);

            if (fillUserAccess)
                _userAccessService.FillUserAccessStatus(userId,
                                                        assets,
                                                        LinkedItemType.AssetAssetManager);

            return assets;
        }

        // Non-empty: compute intersection of matching asset IDs across all filters
        foreach (var (tagType, tagTypeIds) in filteredByEachTag)
        {
            // Each query returns the IDs of assets carrying any of the requested IDs for this tag
            // type. With A matching {10,11} and B matching {11,12}, the loop leaves {11}.
            var matches = await dbContext.TaggedItems
                                         .Where(t => t.LinkedItemType == LinkedItemType.AssetAssetManager &&
                                                     t.UserId == userId &&
                                                     t.TagType == tagType &&
                                                     tagTypeIds.Contains(t.TagTypeId))
                                         .Select(t => t.LinkedItemId)
                                         .Distinct()
                                         .ToListAsync();

            var matchSet = matches.ToHashSet();
            filteredAssetIds = filteredAssetIds == null
                                   ? matchSet
                                   : filteredAssetIds.Intersect(matchSet).ToHashSet();
        }

        // The set cannot be null here, because a non-empty filter array gives at least one group.
        // An empty intersection returns early and skips the asset query.
        if (filteredAssetIds!.Count == 0)
        {
            return [];
        }

        // Within the same user, active and type filters, only the IDs that survived every tag
        // group are loaded.
        var assetsTask = await filteredQuery
                               .Where(x => filteredAssetIds.Contains(x.Id))
                               .ToArrayAsync();
       
        var filteredAssets = assetsTask.ToArray(EsMapper.ToAssetManagerAsset);

        await PopulateAssetTags(dbContext, filteredAssets, userId);
        await PopulateAssetDevices(dbContext, filteredAssets);

        if (fillUserAccess)
            _userAccessService.FillUserAccessStatus(userId,
                                                    filteredAssets,
                                                    LinkedItemType.AssetAssetManager);

        return filteredAssets;
    }
}
