/*
 * Declares the operations on tag links between tags and other items: looking up, adding, listing
 * and deleting links. Links are keyed by a linked item's id and type plus a tag type and tag type
 * id. Some members take these keys as plain ints, and others take them as the LinkedItemType and
 * TagType enums.
 */
using System;
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Gallery.Entities;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Code.Documentation.TaggedItems
{
    public interface ITaggedItemsController
    {
        void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType);

        TaggedItem GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(int linkedItemId, int tagType, int tagTypeId);

        TaggedItemModel GetTaggedItemModel(int linkedItemId, int tagType, int tagTypeId);

        void AddTaggedItem(int userId, int tagType, int tagTypeId, int linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName);

        TagItemModel[] GetTagsDataByLinkedTypeAndTagType(LinkedItemType linkedItemType, TagType tagType, bool isServerAdmin, int userId, bool loadForOrganization, int itemId);
        List<TaggedItem> GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType);

        List<GalleryImageTag> GetGalleryTaggedItems(int userId, long galleryId);

        void DeleteTaggedItems(TagType tagType, int tagTypeId, LinkedItemType linkedItemType, int linkedItemId);

        /// <summary>
        /// Differs from AddTaggedItem by the if-not-exists condition in its name and by taking
        /// enums instead of ints for tag type and linked item type.
        /// </summary>
        void AddTaggedItemIfNotExists(int userId, TagType tagType, int tagTypeId, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName);
    }
}
