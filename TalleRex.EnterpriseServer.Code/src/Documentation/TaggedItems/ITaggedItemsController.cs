/*
 * Declares storage of tag-to-item links: adding, including adding only when absent; reading by
 * linked item or gallery; renaming; and deleting. It also declares logging of removals. Older
 * members pass tag and item types as ints, while newer ones use the TagType and LinkedItemType
 * enums.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Entities;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;

public interface ITaggedItemsController
{
    /// <summary>
    /// This takes the linked item type as an int, while the matching getter below takes the enum.
    /// </summary>
    void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType);

    void AddTaggedItem(int userId,
                       int tagType,
                       int tagTypeId,
                       int linkedItemType,
                       int linkedItemId,
                       DateTime createdDate,
                       string tagTypeName);

    List<TaggedItem> GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType);

    List<GalleryImageTag> GetGalleryTaggedItems(int userId, long galleryId);
    void DeleteTaggedItems(TagType tagType, int tagTypeId,
                           LinkedItemType linkedItemType,
                           int linkedItemId);

    /// <summary>
    /// The parameters are the same as AddTaggedItem, but typed with enums. The name says an
    /// existing link is left as it is.
    /// </summary>
    void AddTaggedItemIfNotExists(int userId,
                                  TagType tagType,
                                  int tagTypeId,
                                  LinkedItemType linkedItemType,
                                  int linkedItemId,
                                  DateTime createdDate,
                                  string tagTypeName);

    /// <summary>
    /// The parameters are identical to IDocumentationTagLog.TagRemoved.
    /// </summary>
    void LogTagRemoved(TagType tagType, int tagTypeId, string tagName, LinkedItemType linkedItemType, int linkedItemId);

    /// <summary>
    /// Every link with this tag type, tag id and linked item type gets the new tagTypeName.
    /// </summary>
    void UpdateTaggedItemsNameByTagTypeAndTagTypeId(TagType tagType, int tagTypeId, LinkedItemType linkedItemType, string tagTypeName);

    Task<TagItemModel[]> GetAncestorsPeersTags(int userId);
}
