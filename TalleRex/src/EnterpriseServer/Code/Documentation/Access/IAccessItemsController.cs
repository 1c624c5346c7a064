/*
 * Declares the contract for access items, which tie users to a linked item named by a
 * LinkedItemType plus an int id. Each item carries an AccessStatus, a comment, update stamps and
 * an optional availability time or view-hour limit. Items are added, updated, deleted and looked
 * up by id or by linked item. RequestAccess and AlbumRequestAccess take a confirmPageUrl on the
 * requesting side. GetInfoForConfirmation and ConfirmRequest take the access item id and the
 * requesting user on the confirming side. CanViewItem answers with a bool whether a user may view
 * an item.
 */
using System;
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Access;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Confirmation;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Code.Documentation.Access
{
    public interface IAccessItemsController
    {
        /// <summary>
        /// Takes exactly the same parameters as AddAccessItem, so the two are told apart by name
        /// alone. addToLog defaults to true here and in most methods that take it, so callers opt
        /// out explicitly.
        /// </summary>
        void AddAccessItemIfNotExists(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate,
           string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours, bool addToLog = true);

        void DeleteAccessItemByUserId(int updatedBy, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, bool addToLog = true);
        AccessItem GetAccessItemById(int id);
        /// <summary>
        /// Takes the linked item type as a raw int while the other lookups take the LinkedItemType
        /// enum, so callers pass the enum's numeric value here.
        /// </summary>
        List<AccessItem> GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt);
        List<AccessItem> GetAccessItemsByLinkedItemType(LinkedItemType linkedItemType);
        void DeleteAccessItem(int id);
        void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType, int userId,
            bool addToLog = true);
        void AddAccessItem(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId,
            DateTime createdDate, string comment, int updatedBy, DateTime updatedDate,
            DateTime? settedAccessAvailable, int? viewAvaialbleHours, bool addToLog = true);

        void UpdateAccessItem(int id, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate,
              AccessStatus accessStatus, int accessUserId, string comment, int updatedBy, DateTime updatedDate, 
              DateTime? settedAccessAvailable, int? viewAvaialbleHours);

        /// <summary>
        /// requestAccessUserId, selectedUserId and currentUserId are three separate ints, so
        /// callers must keep the roles apart. AlbumRequestAccess below has the same shape with the
        /// item fixed to an album id.
        /// </summary>
        void RequestAccess(int id, LinkedItemType linkedItemType, int requestAccessUserId, int selectedUserId,
            int currentUserId, AccessStatus accessStatus, string confirmPageUrl, DateTime updatedDate);

        void AlbumRequestAccess(int albumId, int requestAccessUserId, int selectedUserId,
            int currentUserId, AccessStatus accessStatus, string confirmPageUrl, DateTime updatedDate);

        ConfirmModel GetInfoForConfirmation(int accessItemId, int requestAccessUserId, int currentUserId, LinkedItemType linkedItemType);

        void ConfirmRequest(int accessItemId, int currentUserId, int requestAccessUserId,
            ConfirmAccessRequestItem confirmAccessRequestItem, LinkedItemType linkedItemType, string comment,
            string viewItemUrl, DateTime updatedDate, DateTime? settedAccessAvailable,
            int? viewAvaialbleHours, bool addToLog = true);
        /// <summary>
        /// Unlike the other methods, addToLog has no default here, so every caller states it.
        /// viewAvailableHours is a plain int rather than the nullable int used elsewhere.
        /// </summary>
        bool CanViewItem(int currentUserId, TagType tagType, int tagTypeId, int linkedItemId,
            int viewAvailableHours, LinkedItemType linkedItemType, bool addToLog);

        List<int> GetAuthorizers(int itemUserId);
    }
}
