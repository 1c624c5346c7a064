/*
 * Exposes access items, which are records that grant or request users' access to a linked item.
 * Every call is forwarded to AccessItemsController, mostly to its static members;
 * AlbumRequestAccess and GetInfoForConfirmation instead create a new controller instance per call.
 * No method carries MethodAccess, so the peer-role check lets all peers through. Because of
 * ServerPolicy, authorization still treats the service as non-public.
 */
using System.Web.Services;
using System;
using System.Web.Services.Protocols;
using System.ComponentModel;
using System.Collections.Generic;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation;

using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.PlatformIndependent;
using System.ServiceModel;
using Microsoft.Web.Services3;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// Access items web service.
    /// </summary>
    [Policy("ServerPolicy")]
    [System.ServiceModel.ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [ToolboxItem(false)]
    public class esAccessItems : System.Web.Services.WebService
    {
        [WebMethod]
        [OperationContract, WebGet]
        public AccessItem GetAccessItemById(int id)
        {
            return AccessItemsController.GetAccessItemById(id);
        }

        [WebMethod]
        [OperationContract, WebGet]
        public List<AccessItem> GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt)
        {
            // The linked item type arrives here as a raw int, while the other methods take the
            // LinkedItemType enum.
            return AccessItemsController.GetAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemTypeInt);
        }

        [WebMethod]
        [OperationContract, WebInvoke(Method = "DELETE")]
        public void DeleteAccessItem(int id)
        {
            AccessItemsController.DeleteAccessItem(id);
        }

        [WebMethod]
        [OperationContract, WebInvoke(Method = "DELETE")]
        public void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId,
            LinkedItemType linkedItemType, int userId)
        {
            // The final controller argument is fixed at true, so callers cannot choose it.
            // AddAccessItem, AddAccessItemIfNotExists and DeleteAccessItemByUserId do the same.
            AccessItemsController.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType, userId, true);
        }

        [WebMethod]
        [OperationContract, WebInvoke(Method = "POST")]
        public void AddAccessItem(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate,
                    string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours)
        {
            AccessItemsController.AddAccessItem(accessStatus, accessUsers, linkedItemType, linkedItemId, createdDate, comment, updatedBy, updatedDate, settedAccessAvailable, viewAvaialbleHours, true);
        }

        [WebMethod]
        [OperationContract, WebInvoke(Method = "POST")]
        public void AddAccessItemIfNotExists(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate,
                    string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours)
        {
            // This method takes exactly the same arguments as AddAccessItem; any difference in
            // behaviour lies in the controller method it calls.
            AccessItemsController.AddAccessItemIfNotExists(accessStatus, accessUsers, linkedItemType, linkedItemId, createdDate, comment, updatedBy, updatedDate, settedAccessAvailable, viewAvaialbleHours, true);
        }

        [WebMethod]
        [OperationContract, WebInvoke(Method = "DELETE")]
        public void DeleteAccessItemByUserId(int updatedBy, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId)
        {
            AccessItemsController.DeleteAccessItemByUserId(updatedBy, accessUsers, linkedItemType, linkedItemId, true);
        }

        /// <summary>
        /// Unlike the add methods, an update names a single accessUserId instead of an
        /// AccessItemModel array, and it passes no trailing flag.
        /// </summary>
        [WebMethod]
        [OperationContract, WebInvoke(Method = "PATCH")]
        public void UpdateAccessItem(int id, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate,
            AccessStatus accessStatus, int accessUserId, string comment, int updatedBy, DateTime updatedDate,
            DateTime? settedAccessAvailable, int? viewAvaialbleHours)
        {
            AccessItemsController.UpdateAccessItem(id, linkedItemType, linkedItemId, createdDate, accessStatus,
                accessUserId, comment, updatedBy, updatedDate, settedAccessAvailable, viewAvaialbleHours);
        }

        [WebMethod]
        [OperationContract, WebGet]
        public void RequestAccess(int id, LinkedItemType linkedItemType, int requestAccessUserId,
                                              int selectedUserId, int currentUserId, AccessStatus accessStatus,
                                              string confirmPageUrl, DateTime updatedDate)
        {
            // confirmPageUrl and all three user ids are passed unchanged to the controller.
            AccessItemsController.RequestAccess(id, linkedItemType, requestAccessUserId, selectedUserId, currentUserId,
                    accessStatus, confirmPageUrl, updatedDate);
        }

        [WebMethod]
        [OperationContract, WebGet]
        public void AlbumRequestAccess(int albumId, int requestAccessUserId,
                                              int selectedUserId, int currentUserId, AccessStatus accessStatus,
                                              string confirmPageUrl, DateTime updatedDate)
        {
            // A fresh controller is created on every call, so no state carries over between
            // requests.
            AccessItemsController accessItemController = new AccessItemsController();
            accessItemController.AlbumRequestAccess(albumId, requestAccessUserId, selectedUserId, currentUserId, accessStatus, confirmPageUrl, updatedDate);
        }

        [WebMethod]
        [OperationContract, WebGet]
        public ConfirmModel GetInfoForConfirmation(int accessItemId, int requestAccessUserId,
                                                               int currentUserId, LinkedItemType linkedItemType)
        {
            // The same per-call instance pattern is used as in AlbumRequestAccess. The
            // ConfirmModel it returns is handed back unchanged.
            AccessItemsController accessItemController = new AccessItemsController();
            return accessItemController.GetInfoForConfirmation(accessItemId, requestAccessUserId, currentUserId, linkedItemType);
        }

        [WebMethod]
        [OperationContract, WebGet]
        public void ConfirmRequest(int accessItemId, int currentUserId, int requestAccessUserId,
                                               ConfirmAccessRequestItem confirmAccessRequestItem, LinkedItemType linkedItemType,
                                               string comment, string viewItemUrl,
                                                DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours, bool addToLog = true)
        {
            // Callers that omit addToLog get true, and the value is forwarded as given.
            AccessItemsController.ConfirmRequest(accessItemId, currentUserId, requestAccessUserId, confirmAccessRequestItem, linkedItemType, comment, viewItemUrl, updatedDate, settedAccessAvailable, viewAvaialbleHours, addToLog);
        }

        [WebMethod]
        [OperationContract, WebGet]
        public bool CanViewItem(int currentUserId, TagType tagType, int tagTypeId,
                                                int linkedItemId, int viewAvailableHours, LinkedItemType linkedItemType,
                                                            bool addToLog)
        {
            // Here addToLog has no default and must be supplied. viewAvailableHours is a plain
            // int, not nullable as in the write methods.
            return AccessItemsController.CanViewItem(currentUserId, tagType, tagTypeId, linkedItemId, viewAvailableHours, linkedItemType, addToLog);
        }

        [WebMethod]
        [OperationContract, WebGet]
        public List<int> GetAuthorizers(int itemUserId)
        {
            // Returns the int ids the controller gives for the item's owner id.
            return AccessItemsController.GetAuthorizers(itemUserId);
        }
    }
}
