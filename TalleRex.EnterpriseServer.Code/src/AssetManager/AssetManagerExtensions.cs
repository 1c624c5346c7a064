/*
 * Query and match helpers for the asset manager. One narrows an asset query by the type, category
 * and section hierarchy. The other checks a tagged item against a set of tag type filters.
 */
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.AssetManager;

public static class AssetManagerExtensions
{
    public static IQueryable<AssetManagerAssetsEntity> ApplyAssetFilter(this IQueryable<AssetManagerAssetsEntity> assets, AssetFilter? assetTypesFilter)
    {
        if (assetTypesFilter is null)
        {
            return assets;
        }

        // Only the first set id in the order type, category, section is used, and the others are
        // ignored. For example, with type 5 and category 2 both set, only AssetTypeId == 5 is
        // filtered.
        if (assetTypesFilter.SelectedTypeId.HasValue)
        {
            return assets.Where(x => x.AssetTypeId == assetTypesFilter.SelectedTypeId);
        }

        if (assetTypesFilter.SelectedCategoryId.HasValue)
        {
            return assets.Where(x => x.AssetType.CategoryId == assetTypesFilter.SelectedCategoryId);
        }

        if (assetTypesFilter.SelectedSectionId.HasValue)
        {
            return assets.Where(x => x.AssetType.Category.SectionId == assetTypesFilter.SelectedSectionId);
        }

        // A filter object with none of the three ids set leaves the query unchanged.
        return assets;
    }

    /// <summary>
    /// True when one of the filters names the tag: the same tag type and tag type id.
    /// </summary>
    public static bool MatchesFilters(this TaggedItem item, TagTypeFilter[] filters)
        => filters.Any(f => f.TagType == (int)item.TagType && f.TagTypeId == item.TagTypeId);
}
