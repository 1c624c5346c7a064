using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.System;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.Documentation.Access
{
    /// <summary>
    /// Controller responsible for record audited access.
    /// </summary>
    public interface IAccessItemsController
    {
        /// <summary>
        /// adds or updates access items
        /// </summary>
        /// <param name="accessStatus">Access status</param>
        /// <param name="accessUsers">User ids</param>
        /// <param name="linkedItemType">Type of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="linkedItemId">The id of the linked item. Can be a  WebAsset, Certificate or Password.</param>
        /// <param name="createdDate">Created date</param>
        /// <param name="comment">Comment</param>
        /// <param name="updatedDate">Updated date</param>
        /// <param name="setAccessAvailable">Expiration date</param>
        /// <param name="viewAvailableHours">View available hours (used when access token is created)</param>
        /// <param name="addToLog">if record needs to be added to log</param>
        void AddOrUpdateAccessItem(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType,
           int linkedItemId, DateTime createdDate, string comment, DateTime updatedDate, DateTime?setAccessAvailable, int? viewAvailableHours, bool addToLog = true);

        /// <summary>
        /// Deletes the access item with userId
        /// </summary>
        /// <param name="accessUsers">User ids</param>
        /// <param name="linkedItemType">Type of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="linkedItemId">The id of the linked item. Can be a  WebAsset, Certificate or Password.</param>
        /// <param name="addToLog">if record needs to be added to log</param>
        void DeleteAccessItemByUserId(AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, bool addToLog = true);

        /// <summary>
        /// Gets an instance of the AccessItem class by id.
        /// </summary>
        /// <param name="id">The id of the AccessItem object to get.</param>
        /// <returns>AccessItem class instance.</returns>
        AccessItem GetAccessItemById(int id);

        /// <summary>
        /// Gets access item by linked item id and linked item type
        /// </summary>
        /// <param name="linkedItemId">The id of the linked item. Can be a  WebAsset, Certificate or Password.</param>
        /// <param name="linkedItemTypeInt">The identifier of the linkedItemType.</param>
        /// <returns>Access item</returns>
        List<AccessItem> GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt);

        /// <summary>
        /// Gets an instance of the AccessItem class by linkedItemId, linkedItemTypeInt, accessUserId.
        /// </summary>
        /// <param name="linkedItemId">The id of the linked item. Can be a  WebAsset, Certificate or Password.</param>
        /// <param name="linkedItemTypeInt">The identifier of the linkedItemType.</param>
        /// <param name="accessUserId">User id</param>
        /// <returns>Access item</returns>
        AccessItem GetAccessItemsByLinkedItemIdAndLinkedItemTypeAndAccessUserId(int linkedItemId, int linkedItemTypeInt, int accessUserId);

        /// <summary>
        /// Deletes an instance of the AccessItem class by id.
        /// </summary>
        /// <param name="id">The id of the AccessItem object to delete.</param>
        void DeleteAccessItem(int id);

        /// <summary>
        /// Deletes an access item by linkedItemId and LinkedItemType
        /// </summary>
        /// <param name="linkedItemId">The id of the linked item. Can be a  WebAsset, Certificate or Password.</param>
        /// <param name="linkedItemType">Type of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="addToLog">if record needs to be added to log</param>
        void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType, bool addToLog = true);

        /// <summary>
        /// Bulk-bumps Access_UpdatedDate and Access_CreatedDate on the requester's AccessPending row for each item
        /// to TicketModel.LastRequestDate. Called by SaveChangesSafe when the second of two Save calls closes the
        /// atomic peer group.
        /// </summary>
        void KeepAccessForPeerWhoClosed(LinkedItemType linkedItemType, IEnumerable<int> linkedItemIds);
        /// <summary>
        /// Unlike AddOrUpdateAccessItem, this returns an int and also accepts an IP address and an
        /// expiration date. Both are optional and default to null.
        /// </summary>
        int AddAccessItem(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType,
            int linkedItemId, DateTime createdDate, string comment, DateTime updatedDate, DateTime? setAccessAvailable, int? viewAvailableHours, bool addToLog = true, string ipAddress = null, DateTime? expirationDate = null);

        /// <summary>
        /// Updates one access item identified by id, for a single accessUserId.
        /// </summary>
        void UpdateAccessItem(int id, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, AccessStatus accessStatus,
            int accessUserId, string comment, DateTime updatedDate, DateTime? setAccessAvailable, int? viewAvailableHours);

        /// <summary>
        /// Sends Email notification to users that have access to view documents published in the selected album
        /// </summary>
        /// <param name="albumId">Album Id</param>
        /// <param name="confirmPageUrl">Access confirmation page url</param>
        void AlbumRequestAccess(int albumId, string confirmPageUrl);

        /// <summary>
        /// Gets the access request state of the item
        /// </summary>
        /// <param name="linkedItemId">The id of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="requestAccessUserId">User id of the user that requested access</param>
        /// <param name="linkedItemType">Type of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <returns>The access request state of the item</returns>
        DocAccessRequestState GetAccessRequestState(int linkedItemId, int requestAccessUserId, LinkedItemType linkedItemType);

        /// <summary>
        /// Gets the information needed to confirm the access request of the item.
        /// </summary>
        /// <param name="linkedItemId">The id of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="requestAccessUserId">User id of the user that requested access</param>
        /// <param name="linkedItemType">Type of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <returns>The confirmation information of the item</returns>
        Task<ConfirmModel> GetInfoForConfirmation(int linkedItemId, int requestAccessUserId, LinkedItemType linkedItemType);

        /// <summary>
        /// Confirms item access request
        /// </summary>
        /// <param name="linkedItemId">The id of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="requestAccessUserId">User id of the user that requested access</param>
        /// <param name="confirmAccessRequestItem">Confirm attempt: 1 for approval and 2 for rejection</param>
        /// <param name="linkedItemType">Type of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="comment">Comment</param>
        /// <param name="viewItemUrl">Url of the item view page.</param>
        /// <param name="updatedDate">Updated date</param>
        /// <param name="setAccessAvailable">Expiration date</param>
        /// <param name="viewAvailableHours">View available hours (used when access token is created)</param>
        /// <param name="addToLog">if record needs to be added to log</param>
        Task ConfirmRequest(int linkedItemId, int requestAccessUserId, ConfirmAccessRequestItem confirmAccessRequestItem, LinkedItemType linkedItemType, string comment,
            string viewItemUrl, DateTime updatedDate, DateTime? setAccessAvailable, int? viewAvailableHours, bool addToLog = true);

        /// <summary>
        /// Can view item
        /// </summary>
        /// <param name="currentUserId">Current user id</param>
        /// <param name="tagType">Tag type</param>
        /// <param name="tagTypeId">Tag type id</param>
        /// <param name="linkedItemId">The id of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="viewAvailableHours">View available hours</param>
        /// <param name="linkedItemType">Type of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="addToLog">if record needs to be added to log</param>
        /// <returns>Can view item</returns>
        bool CanViewItem(int currentUserId, TagType tagType, int tagTypeId, int linkedItemId, int viewAvailableHours, LinkedItemType linkedItemType, bool addToLog);

        /// <summary>
        /// Has documentation access
        /// </summary>
        /// <param name="linkedItemType">Type of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="linkedItemId">The id of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <returns>Has access</returns>
        bool HasDocumentationAccess(LinkedItemType linkedItemType, int linkedItemId);

        /// <summary>
        /// Gets authorizers
        /// </summary>
        /// <param name="itemUserId">User id of the item</param>
        /// <returns></returns>
        List<int> GetAuthorizers(int itemUserId);

        /// <summary>
        /// Removes expired access requests.
        /// </summary>
        /// <param name="deletionDelayDays">Delay before deleting the request since its expiration date. If set to 0, no delay is applied.</param>
        void RemoveExpiredAccess(int deletionDelayDays);

        /// <summary>
        /// Gets available hours
        /// </summary>
        /// <param name="userId">User id</param>
        /// <returns>Available hours</returns>
        int GetAvailableHours(int userId);

        /// <summary>
        /// Updates the existing access item or item creates new if one doesn't exist
        /// </summary>
        /// <param name="linkedItemType">Type of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="linkedItemId">The id of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="items">AccessItem array</param>
        void UpdateAccessItems(LinkedItemType linkedItemType, int linkedItemId, AccessItem[] items);

        /// <summary>
        /// Requests access based on the request info
        /// </summary>
        /// <param name="requestData">DocRequestAccessForItemData model</param>
        /// <returns></returns>
        public Task<int> RequestAccess(DocRequestAccessForItemData requestData);

        /// <summary>
        /// Sends request access item confirmation email
        /// </summary>
        /// <param name="accessTokenGuid">The Guid of the access token with information about the request</param>
        public int SendRequestItemAccessCreationConfirmEmail(Guid accessTokenGuid);

        /// <summary>
        /// Sends request access item confirmation SMS
        /// </summary>
        /// <param name="accessTokenGuid">The Guid of the access token with information about the request</param>
        public int SendRequestItemAccessCreationConfirmSms(Guid accessTokenGuid);

        /// <summary>
        /// Gets the number of pending access requests
        /// </summary>
        /// <returns></returns>
        public int GetPendingAccessRequestsCount();
    }
}
