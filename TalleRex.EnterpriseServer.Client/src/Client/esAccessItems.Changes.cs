using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// More of the forms in which the portal's documentation screens call the access items: the signed-in user they
    /// name (loggedUserId, updatedBy) is the one the enterprise server takes from the request's credentials, so it is
    /// not sent.
    /// </summary>
    public partial class esAccessItems : ServiceProxy
    {
        public void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType, int loggedUserId)
        {
            DeleteAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType);
        }

        public void AddAccessItem(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId,
            DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? setAccessAvailable, int? viewAvailableHours)
        {
            AddAccessItem(accessStatus, accessUsers, linkedItemType, linkedItemId, createdDate, comment, updatedDate, setAccessAvailable, viewAvailableHours);
        }

        public void DeleteAccessItemByUserId(int loggedUserId, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId)
        {
            DeleteAccessItemByUserId(accessUsers, linkedItemType, linkedItemId);
        }

        /// <summary>
        /// esAccessItems/AddOrUpdateAccessItem adds the users the item has no access item for yet.
        /// </summary>
        public void AddAccessItemIfNotExists(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId,
            DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? setAccessAvailable, int? viewAvailableHours)
        {
            AddOrUpdateAccessItem(accessStatus, accessUsers, linkedItemType, linkedItemId, createdDate, comment, updatedDate, setAccessAvailable, viewAvailableHours);
        }

        /// <summary>
        /// The portal's GalleryController form: the requesting, selected and signed-in users and the request's status and
        /// time are the enterprise server's to set (esAccessItems/AlbumRequestAccess takes the album and the confirm page).
        /// </summary>
        public void AlbumRequestAccess(int albumId, int requestAccessUserId, int selectedUserId, int loggedUserId,
            AccessStatus accessStatus, string confirmPageUrl, DateTime updatedDate)
        {
            AlbumRequestAccess(albumId, confirmPageUrl);
        }
    }
}
