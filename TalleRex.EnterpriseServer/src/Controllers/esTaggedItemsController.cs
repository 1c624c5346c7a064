/*
 * Exposes tagged-item operations over HTTP. Each action is a POST that passes its arguments
 * unchanged to the injected ITaggedItemsController and returns that controller's result, if it has
 * one. Routing joins the controller name, which ASP.NET Core takes from the class name without the
 * Controller suffix, with the method name, so each action is reached at
 * esTaggedItems/<MethodName>. Access is gated by the class-level [Authorize] and by stacked Access
 * attributes on each action. No state is kept between calls apart from the injected dependency.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// [Authorize] applies to every action below, in addition to each action's own Access attributes.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esTaggedItemsController : ControllerBase
{
    /// <summary>
    /// Set only in the constructor. Every action delegates to it, so whatever implementation
    /// dependency injection supplies decides the real behaviour.
    /// </summary>
    private ITaggedItemsController _taggedItemsController;

    public esTaggedItemsController(ITaggedItemsController taggedItemsController)
    {
        _taggedItemsController = taggedItemsController;
    }

    /// <summary>
    /// The same six Doc*Reading permissions appear on the add, view and delete actions, and only
    /// the access type and check type change between them. Adding or removing a library permission
    /// therefore means editing all five attribute blocks together.
    /// </summary>
    [HttpPost, Access(TalleRex.Base.Access.PeerPerm.DocFoldersReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocLocalLibraryReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocTeamLibraryReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocSharedLibraryReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocDomainLibraryReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocInetLibraryReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    public void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType([LinkedItemIdHelper] int linkedItemId, [LinkedItemTypeHelper] int linkedItemType)
    {
        // linkedItemType is a plain int here, whereas the other linked-item actions bind it as the
        // LinkedItemType enum. The bound integer is forwarded as-is.
        _taggedItemsController.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType);
    }

    /// <summary>
    /// Add access is paired with TaggedItemAddAccessCheck. tagType and linkedItemType are ints
    /// here, while AddTaggedItemIfNotExists takes the TagType and LinkedItemType enums. Both
    /// forward the same seven arguments in the same order.
    /// </summary>
    [HttpPost, Access(TalleRex.Base.Access.PeerPerm.DocFoldersReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocLocalLibraryReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocTeamLibraryReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocSharedLibraryReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocDomainLibraryReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocInetLibraryReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    public void AddTaggedItem([UserIdHelper] int userId, int tagType, int tagTypeId, [LinkedItemTypeHelper] int linkedItemType, [LinkedItemIdHelper] int linkedItemId, DateTime createdDate, string tagTypeName)
    {
        _taggedItemsController.AddTaggedItem(userId, tagType, tagTypeId, linkedItemType, linkedItemId, createdDate, tagTypeName);
    }

    /// <summary>
    /// This read is guarded at View level with TaggedItemViewAccessCheck. The AiExposedAttribute
    /// marker is shared only with GetAncestorsPeersTags.
    /// </summary>
    [HttpPost]
    [Access(TalleRex.Base.Access.PeerPerm.DocFoldersReading, PeerRoles.RoleAccessType.View, typeof(TaggedItemViewAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocLocalLibraryReading, PeerRoles.RoleAccessType.View, typeof(TaggedItemViewAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocTeamLibraryReading, PeerRoles.RoleAccessType.View, typeof(TaggedItemViewAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocSharedLibraryReading, PeerRoles.RoleAccessType.View, typeof(TaggedItemViewAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocDomainLibraryReading, PeerRoles.RoleAccessType.View, typeof(TaggedItemViewAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocInetLibraryReading, PeerRoles.RoleAccessType.View, typeof(TaggedItemViewAccessCheck))]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute]
    public TaggedItem[] GetTaggedItemsByLinkedItemIdAndLinkedItemType([LinkedItemIdHelper] int linkedItemId, [LinkedItemTypeHelper] LinkedItemType linkedItemType)
    {
        // ToArray turns the sequence returned by the service into a concrete array, which is what
        // this action declares as its return type.
        return _taggedItemsController.GetTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType).ToArray();
    }

    [HttpPost, Access(TalleRex.Base.Access.PeerPerm.DocFoldersReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocLocalLibraryReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocTeamLibraryReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocSharedLibraryReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocDomainLibraryReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocInetLibraryReading, PeerRoles.RoleAccessType.Add, typeof(TaggedItemAddAccessCheck))]
    public void AddTaggedItemIfNotExists([UserIdHelper] int userId, TagType tagType, int tagTypeId, [LinkedItemTypeHelper] LinkedItemType linkedItemType, [LinkedItemIdHelper] int linkedItemId, DateTime createdDate, string tagTypeName)
    {
        // The order here is userId, tagType, tagTypeId, linkedItemType, linkedItemId, createdDate,
        // tagTypeName, matching the service signature used by AddTaggedItem.
        _taggedItemsController.AddTaggedItemIfNotExists(userId, tagType, tagTypeId, linkedItemType, linkedItemId, createdDate, tagTypeName);
    }

    /// <summary>
    /// Unlike DeleteTaggedItemsByLinkedItemIdAndLinkedItemType, this action also passes tagType and
    /// tagTypeId along with the linked item id and type. It takes no user id.
    /// </summary>
    [HttpPost, Access(TalleRex.Base.Access.PeerPerm.DocFoldersReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocLocalLibraryReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocTeamLibraryReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocSharedLibraryReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocDomainLibraryReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    [Access(TalleRex.Base.Access.PeerPerm.DocInetLibraryReading, PeerRoles.RoleAccessType.Delete, typeof(TaggedItemDeleteAccessCheck))]
    public void DeleteTaggedItems(TagType tagType, int tagTypeId, [LinkedItemTypeHelper] LinkedItemType linkedItemType, [LinkedItemIdHelper] int linkedItemId)
    {
        _taggedItemsController.DeleteTaggedItems(tagType, tagTypeId, linkedItemType, linkedItemId);
    }

    /// <summary>
    /// Guarded by seven general documentation permissions at View level, with no check type. This
    /// differs from the document-reading permission set used by every other action in this class.
    /// </summary>
    [HttpPost, Access(TalleRex.Base.Access.PeerPerm.CommonDocumentation, PeerRoles.RoleAccessType.View),
        Access(TalleRex.Base.Access.PeerPerm.DocumentationW, PeerRoles.RoleAccessType.View),
        Access(TalleRex.Base.Access.PeerPerm.DocFolder, PeerRoles.RoleAccessType.View),
        Access(TalleRex.Base.Access.PeerPerm.DocSection, PeerRoles.RoleAccessType.View),
        Access(TalleRex.Base.Access.PeerPerm.DocTagSystem, PeerRoles.RoleAccessType.View),
        Access(TalleRex.Base.Access.PeerPerm.DocTaggedSearch, PeerRoles.RoleAccessType.View),
        Access(TalleRex.Base.Access.PeerPerm.DocTaskList, PeerRoles.RoleAccessType.View)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposedAttribute]
    public Task<TagItemModel[]> GetAncestorsPeersTags([UserId] int userId)
    {
        // The userId parameter uses [UserId] rather than the [UserIdHelper] used on the add
        // actions. The service's Task is returned directly without await, and ASP.NET Core awaits
        // it before serializing the array.
        return _taggedItemsController.GetAncestorsPeersTags(userId);
    }
}
