/*
 * Produces copies of tag models in which `Text` is never null and the enum `TagType` and its
 * integer twin `TagTypeInt` agree whenever either is positive. Null input collections give an
 * empty array and null entries give empty-text tags. The distinct variant removes duplicates only
 * after normalizing.
 */
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;

internal static class TagItemModelNormalizer
{
    public static TagItemModel[] Normalize(IEnumerable<TagItemModel>? tags)
    {
        return tags?.Select(Normalize).ToArray() ?? [];
    }

    public static TagItemModel[] NormalizeDistinct(IEnumerable<TagItemModel>? tags)
    {
        // Deduplication runs on normalized tags, so a `TagType` filled in from `TagTypeInt` counts
        // toward the key. Only the first tag of each (TagType, Id) pair is kept.
        return Normalize(tags).DistinctBy(tag => (tag.TagType, tag.Id)).ToArray();
    }

    public static TagItemModel Normalize(TagItemModel tag)
    {
        // A null entry becomes an empty-text tag instead of being dropped, so the output has the
        // same count as the input.
        if (tag is null)
        {
            return new TagItemModel
            {
                Text = string.Empty
            };
        }

        var normalized = new TagItemModel
        {
            Id = tag.Id,
            Text = tag.Text ?? string.Empty,
            TagType = tag.TagType,
            TagTypeInt = tag.TagTypeInt,
            OwnerName = tag.OwnerName,
            ItemId = tag.ItemId,
            GroupValue = tag.GroupValue
        };

        // A positive `TagTypeInt` overrides `TagType`. For example, `TagTypeInt` 3 with `TagType`
        // 1 leaves both as 3.
        if (normalized.TagTypeInt > 0)
        {
            normalized.TagType = (TagType)normalized.TagTypeInt;
            return normalized;
        }

        // When both values are zero or negative, neither is changed.
        if ((int)normalized.TagType > 0)
        {
            normalized.TagTypeInt = (int)normalized.TagType;
        }

        return normalized;
    }
}
