/*
 * Exposes access-item operations as HTTP POST actions that forward their arguments to the injected
 * IAccessItemsController and return its result unchanged. Each action carries
 * PeerRolesSecurity.Access attributes that pair peer permissions with a RoleAccessType, and most
 * of them also name an access-check class. Parameter marker attributes tag which argument holds
 * the linked item id, its type, an access-item id or the user ids. The class keeps no state beyond
 * its two injected services, and only CanViewItem reads SecurityContext. Several actions pass
 * fixed flag values to the inner controller instead of letting the client choose them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// With the "[controller]/[action]" template each action is reached at esAccessItems/MethodName,
/// because the Controller suffix is dropped. The class-level Authorize attribute applies to every
/// action below, including the token-based email and SMS actions.
/// </summary>
[Route("[controller]/[action]"), Microsoft.AspNetCore.Authorization.Authorize]
public class esAccessItemsController : ControllerBase
{
    /// <summary>
    /// Holds the access-item logic. Every action delegates to it, so the service registered for
    /// this interface defines all behaviour and data access.
    /// </summary>
    private IAccessItemsController _accessItemsController;
    /// <summary>
    /// Gives the current user. Only CanViewItem reads it, so that the user id comes from the
    /// session rather than from the request.
    /// </summary>
    private SecurityContext _securityContext;

    /// <summary>
    /// Both dependencies come from the dependency-injection container. Nothing here checks them for
    /// null, so a missing registration only fails when an action first uses the field.
    /// </summary>
    public esAccessItemsController(IAccessItemsController accessItemsController, SecurityContext securityContext)
    {
        _accessItemsController = accessItemsController;
        _securityContext = securityContext;
    }

    /// <summary>
    /// The six permission entries here recur on most actions below, with the RoleAccessType and
    /// check class changed. This action pairs them with Read and AccessItemViewAccessCheck, and the
    /// AiExposed marker appears only on some read actions.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    AiExposed]
    public List<AccessItem> GetAccessItemsByLinkedItemIdAndLinkedItemType([LinkedItemIdHelper] int linkedItemId, [LinkedItemTypeHelper] int linkedItemTypeInt)
    {
        List<AccessItem> ret;
        // The type arrives as a plain int (linkedItemTypeInt) and is forwarded as an int. Most
        // other actions bind a LinkedItemType enum instead, so clients of this action send the
        // numeric value.
        ret = _accessItemsController.GetAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemTypeInt);
        return ret;
    }

    /// <summary>
    /// This is the only action here whose Delete entries name AccessItemDeleteAccessCheck, and its
    /// id parameter is tagged AccessItemIdHelper rather than the linked-item markers.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Delete, typeof(AccessItemDeleteAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Delete, typeof(AccessItemDeleteAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Delete, typeof(AccessItemDeleteAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Delete, typeof(AccessItemDeleteAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Delete, typeof(AccessItemDeleteAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Delete, typeof(AccessItemDeleteAccessCheck))]
    public void DeleteAccessItem([AccessItemIdHelper] int id)
    {
        // Removes a single access item by its own id. Nothing is returned, so the caller only
        // learns of failure through an exception from the inner controller.
        _accessItemsController.DeleteAccessItem(id);
    }

    /// <summary>
    /// Uses the same six permissions with Delete, but with AccessItemViewAccessCheck and the
    /// linked-item id and type tags, because it targets every access item of one linked item rather
    /// than a single id.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck))]
    public void DeleteAccessItemsByLinkedItemIdAndLinkedItemType([LinkedItemIdHelper] int linkedItemId, [LinkedItemTypeHelper] LinkedItemType linkedItemType)
    {
        // The trailing argument is fixed to true, so a client cannot change that behaviour through
        // this endpoint.
        _accessItemsController.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType, true);
    }

    /// <summary>
    /// Write access is declared here, and the items array is tagged AccessUserIds, so the users
    /// listed in the array are the parameter marked for that role.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Write, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Write, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Write, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Write, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Write, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Write, typeof(AccessItemViewAccessCheck))]
    public void UpdateAccessItems([LinkedItemTypeHelper] LinkedItemType linkedItemType, [LinkedItemIdHelper] int linkedItemId, [AccessUserIds] AccessItem[] items)
    {
        // The argument order differs from the action's own binding order only in name. Type comes
        // first and then id, matching UpdateAccessItems on the inner controller, so keep these in
        // step when editing either signature.
        _accessItemsController.UpdateAccessItems(linkedItemType, linkedItemId, items);
    }

    /// <summary>
    /// Granting access is declared under RoleAccessType.Send. AddOrUpdateAccessItem below has the
    /// same permissions and the same parameters.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Send, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Send, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Send, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Send, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Send, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Send, typeof(AccessItemViewAccessCheck))]
    public void AddAccessItem(AccessStatus accessStatus, [AccessUserIds] AccessItemModel[] accessUsers, [LinkedItemTypeHelper] LinkedItemType linkedItemType, [LinkedItemIdHelper] int linkedItemId, DateTime createdDate, string comment, DateTime updatedDate, DateTime? setAccessAvailable, int? viewAvailableHours)
    {
        // Every client value is forwarded in order. The inner call gets three extra fixed
        // arguments, true and then two nulls, which the endpoint never exposes.
        _accessItemsController.AddAccessItem(accessStatus, accessUsers, linkedItemType, linkedItemId, createdDate, comment, updatedDate, setAccessAvailable, viewAvailableHours, true, null, null);
    }

    /// <summary>
    /// Takes exactly the parameters of AddAccessItem. The difference lies only in which inner
    /// method is called and in the shorter fixed tail.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Send, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Send, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Send, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Send, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Send, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Send, typeof(AccessItemViewAccessCheck))]
    public void AddOrUpdateAccessItem(AccessStatus accessStatus, [AccessUserIds] AccessItemModel[] accessUsers, [LinkedItemTypeHelper] LinkedItemType linkedItemType, [LinkedItemIdHelper] int linkedItemId, DateTime createdDate, string comment, DateTime updatedDate, DateTime? setAccessAvailable, int? viewAvailableHours)
    {
        // Unlike AddAccessItem, only one fixed argument, true, is appended here. There are no
        // trailing nulls.
        _accessItemsController.AddOrUpdateAccessItem(accessStatus, accessUsers, linkedItemType, linkedItemId, createdDate, comment, updatedDate, setAccessAvailable, viewAvailableHours, true);
    }

    /// <summary>
    /// Deletion per user is keyed by the AccessUserIds-tagged array together with the linked item.
    /// It is declared with Delete, but its check class is the view check rather than
    /// AccessItemDeleteAccessCheck.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Delete, typeof(AccessItemViewAccessCheck))]
    public void DeleteAccessItemByUserId([AccessUserIds] AccessItemModel[] accessUsers, [LinkedItemTypeHelper] LinkedItemType linkedItemType, [LinkedItemIdHelper] int linkedItemId)
    {
        // The trailing true is fixed here as in the other delete. A caller removing access for
        // several users sends them all in one array instead of calling once per user.
        _accessItemsController.DeleteAccessItemByUserId(accessUsers, linkedItemType, linkedItemId, true);
    }

    /// <summary>
    /// A request for access is declared as Write with AccessItemRequestAccessCheck. The request
    /// payload is tagged RequestAccessForItemDataHelper in place of separate id and type
    /// parameters.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Write, typeof(AccessItemRequestAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Write, typeof(AccessItemRequestAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Write, typeof(AccessItemRequestAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Write, typeof(AccessItemRequestAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Write, typeof(AccessItemRequestAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Write, typeof(AccessItemRequestAccessCheck))]
    public async Task<int> RequestAccess([RequestAccessForItemDataHelper] TalleRex.EnterpriseServer.Base.System.DocRequestAccessForItemData requestData)
    {
        int ret;
        // This is the first action here that awaits the inner controller. The int result is passed
        // back to the client as it is.
        ret = await _accessItemsController.RequestAccess(requestData);
        return ret;
    }

    /// <summary>
    /// Album requests carry a single permission entry, not the usual six, with a gallery-specific
    /// check. The album id is tagged DocIdHelper rather than LinkedItemIdHelper.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Write, typeof(AccessItemGalleryRequestAccessCheck))]
    public void AlbumRequestAccess([DocIdHelper] int albumId, string confirmPageUrl)
    {
        // The confirmation page URL is passed through untouched. Any check or use of it happens in
        // the inner controller.
        _accessItemsController.AlbumRequestAccess(albumId, confirmPageUrl);
    }

    /// <summary>
    /// Reading a request's state uses AccessItemApprovalAccessCheck. This action and
    /// GetInfoForConfirmation share the same three parameters, and requestAccessUserId carries no
    /// marker attribute.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    AiExposed]
    public DocAccessRequestState GetAccessRequestState([LinkedItemIdHelper] int linkedItemId, int requestAccessUserId, [LinkedItemTypeHelper] LinkedItemType linkedItemType)
    {
        DocAccessRequestState ret;
        // The inner call receives the id, the requesting user and then the type. This is the same
        // order the action binds them in.
        ret = _accessItemsController.GetAccessRequestState(linkedItemId, requestAccessUserId, linkedItemType);
        return ret;
    }

    /// <summary>
    /// Read-only companion to ConfirmRequest, carrying the same approval-check permissions. It
    /// gathers what an approver sees before confirming.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Read, typeof(AccessItemApprovalAccessCheck)),
    AiExposed]
    public async Task<ConfirmModel> GetInfoForConfirmation([LinkedItemIdHelper] int linkedItemId, int requestAccessUserId, [LinkedItemTypeHelper] LinkedItemType linkedItemType)
    {
        ConfirmModel ret;
        // Awaits the inner controller and returns the ConfirmModel it produces, unchanged.
        ret = await _accessItemsController.GetInfoForConfirmation(linkedItemId, requestAccessUserId, linkedItemType);
        return ret;
    }

    /// <summary>
    /// Confirming a request is declared as Write with the approval check. This is the only action
    /// where the client chooses addToLog, and it defaults to true when the client omits it.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Write, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Write, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Write, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Write, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Write, typeof(AccessItemApprovalAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Write, typeof(AccessItemApprovalAccessCheck))]
    public void ConfirmRequest([LinkedItemIdHelper] int linkedItemId, int requestAccessUserId, ConfirmAccessRequestItem confirmAccessRequestItem, [LinkedItemTypeHelper] LinkedItemType linkedItemType, string comment, string viewItemUrl, DateTime updatedDate, DateTime? setAccessAvailable, int? viewAvailableHours, bool addToLog = true)
    {
        // All ten arguments, including the caller-supplied addToLog, are forwarded in their
        // declared order.
        _accessItemsController.ConfirmRequest(linkedItemId, requestAccessUserId, confirmAccessRequestItem, linkedItemType, comment, viewItemUrl, updatedDate, setAccessAvailable, viewAvailableHours, addToLog);
    }

    /// <summary>
    /// Carries one permission with no check class and takes no arguments. Any scoping of the count
    /// to a user happens inside the inner controller.
    /// </summary>
    [PeerRolesSecurity.Access(PeerPerm.esReadPendingAccessRequestsCount, RoleAccessType.Read),
    Microsoft.AspNetCore.Mvc.HttpPost]
    public int GetPendingAccessRequestsCount()
    {
        int ret;
        // Returns the count from the inner controller unchanged.
        ret = _accessItemsController.GetPendingAccessRequestsCount();
        return ret;
    }

    /// <summary>
    /// tagType, tagTypeId and viewAvailableHours are untagged plain values, while the linked item
    /// id and type carry the usual markers.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    AiExposed]
    public bool CanViewItem(TagType tagType, int tagTypeId, [LinkedItemIdHelper] int linkedItemId, int viewAvailableHours, [LinkedItemTypeHelper] LinkedItemType linkedItemType, bool addToLog)
    {
        bool ret;
        // The user id is read from _securityContext rather than accepted as a parameter, so a
        // client can only ask whether the signed-in user may view the item. The caller's addToLog
        // flag is forwarded as given.
        ret = _accessItemsController.CanViewItem(_securityContext.User.UserId, tagType, tagTypeId, linkedItemId, viewAvailableHours, linkedItemType, addToLog);
        return ret;
    }

    /// <summary>
    /// Same view-check permissions as the other read actions, but the inner call takes only the
    /// linked item type and id.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Read, typeof(AccessItemViewAccessCheck)),
    AiExposed]
    public bool HasDocumentationAccess([LinkedItemTypeHelper] LinkedItemType linkedItemType, [LinkedItemIdHelper] int linkedItemId)
    {
        bool ret;
        // No user id is passed here, unlike CanViewItem. Which user is evaluated depends on the
        // inner controller.
        ret = _accessItemsController.HasDocumentationAccess(linkedItemType, linkedItemId);
        return ret;
    }

    /// <summary>
    /// Lists the six permissions with Read but no check class. The single parameter is tagged with
    /// the UserId marker rather than a linked-item marker.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Read),
    AiExposed]
    public List<int> GetAuthorizers([UserId] int itemUserId)
    {
        List<int> ret;
        // Returns the list of ints from the inner controller for the tagged item owner.
        ret = _accessItemsController.GetAuthorizers(itemUserId);
        return ret;
    }

    /// <summary>
    /// Addressed only by an access-token Guid, with no marker attributes and no check class on its
    /// permission entries.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Read)]
    public int SendRequestItemAccessCreationConfirmEmail(Guid accessTokenGuid)
    {
        int ret;
        // Returns the int result of the inner call unchanged.
        ret = _accessItemsController.SendRequestItemAccessCreationConfirmEmail(accessTokenGuid);
        return ret;
    }

    /// <summary>
    /// Mirrors the email action above, with identical permissions and the same token-Guid input.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost,
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemIdAndLinkedItemType, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByLinkedItemId, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByIdAndByLinkedItemIdAndLinkedItemType, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadItemById, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadOnItemByCreationDate, RoleAccessType.Read),
    PeerRolesSecurity.Access(PeerPerm.esReadItemsByPeerId, RoleAccessType.Read)]
    public int SendRequestItemAccessCreationConfirmSms(Guid accessTokenGuid)
    {
        int ret;
        // Forwards the same token to the SMS variant and returns its int result unchanged.
        ret = _accessItemsController.SendRequestItemAccessCreationConfirmSms(accessTokenGuid);
        return ret;
    }
}
