/*
 * Exposes the asset manager over HTTP as a thin authorization layer: each action forwards its
 * arguments unchanged to an injected IAssetManagerController and returns that call's result. The
 * actions cover four areas: sections and categories, asset types, individual assets (with
 * predecessors, usage reports and QR codes), and the mapping between agent device types and asset
 * types. Each action declares one or more PeerRolesSecurity.Access entries pairing a PeerPerm with
 * an access level. Some entries also name a check type that works on an argument marked with a
 * helper attribute. No state is kept here apart from the delegate, so the order of calls is left
 * to the clients and the delegate.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.AssetManager;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// Authorize applies to every action, on top of the per-action permission entries. The route
/// template makes each action reachable at esAssetManager/ActionName. Every action, reads included,
/// is declared HttpPost.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esAssetManagerController : ControllerBase {

    /// <summary>
    /// The delegate comes from the dependency-injection container and is the only collaborator.
    /// None of the actions adds logic before or after calling it.
    /// </summary>
    public esAssetManagerController(IAssetManagerController controller) {
        _Controller = controller;
    }

    #region Sections and Categories

    /// <summary>
    /// Creation of sections, categories and asset types is gated at the Admin level of
    /// AssetManagerSectionAndAssetTypeAdmin. Updates use Write and deletes use Delete, so a role
    /// can be allowed to edit the catalogue without being allowed to grow or shrink it. The int
    /// result is whatever id the delegate returns.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Admin)]
    public Task<int> AddCategory(AssetManagerCategory category) => _Controller.AddCategory(category);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Admin)]
    public Task<int> AddSection(AssetManagerSection section) => _Controller.AddSection(section);

    /// <summary>
    /// Only the id crosses the boundary. What happens to categories, asset types or assets that
    /// still refer to it is decided by the delegate.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Delete)]
    public Task DeleteCategory(int id) => _Controller.DeleteCategory(id);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Delete)]
    public Task DeleteSection(int id) => _Controller.DeleteSection(id);

    /// <summary>
    /// This read lists two permission entries, one for catalogue administration and one for
    /// technical configuration. That lets asset users, and not only catalogue admins, load
    /// categories. AiExposed marks it, as it marks most read actions; no action that changes data
    /// carries it.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerCategory[]> GetCategories() => _Controller.GetCategories();

    /// <summary>
    /// The ForTable variants list only the catalogue-admin permission and take an optional parent
    /// id. A null sectionId is forwarded as null, and its meaning is decided by the delegate.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerCategoryForTable[]> GetCategoriesForTable(int? sectionId) => _Controller.GetCategoriesForTable(sectionId);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerSection[]> GetSections() => _Controller.GetSections();

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerSectionForTable[]> GetSectionsForTable() => _Controller.GetSectionsForTable();

    /// <summary>
    /// Updates receive the whole object from the client, so every field it carries is handed to the
    /// delegate as sent.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Write)]
    public Task UpdateCategory(AssetManagerCategory category) => _Controller.UpdateCategory(category);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Write)]
    public Task UpdateSection(AssetManagerSection section) => _Controller.UpdateSection(section);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerCategory> GetCategory(int id) => _Controller.GetCategory(id);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerSection> GetSection(int id) => _Controller.GetSection(id);

    #endregion

    #region Asset Types

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerAssetType[]> GetAssetTypes() => _Controller.GetAssetTypes();

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerAssetTypeForTable[]> GetAssetTypesForTable(int? categoryId) => _Controller.GetAssetTypesForTable(categoryId);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerAssetType> GetAssetType(int id) => _Controller.GetAssetType(id);

    /// <summary>
    /// A single property definition is readable with the technical-configuration permission only.
    /// The catalogue-admin permission is not listed here.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerAssetTypeProperty> GetAssetTypeProperty(int id) => _Controller.GetAssetTypeProperty(id);

    /// <summary>
    /// Follows the same Admin/Write/Delete split as sections and categories, but for asset type
    /// definitions.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Admin)]
    public Task<int> AddAssetType(AssetManagerAssetType asset) => _Controller.AddAssetType(asset);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Write)]
    public Task UpdateAssetType(AssetManagerAssetType asset) => _Controller.UpdateAssetType(asset);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Delete)]
    public Task DeleteAssetType(int id) => _Controller.DeleteAssetType(id);

    #endregion

    #region Assets

    /// <summary>
    /// The userId argument carries the UserId parameter attribute that the security layer reads,
    /// and it is forwarded as received. isActive is nullable, so clients can send true, false or
    /// nothing. fillUserAccess defaults to false when omitted.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerAsset[]> GetAssets([PeerRolesSecurity.ParameterAttributes.UserId] int userId, bool? isActive, bool fillUserAccess = false) => _Controller.GetAssets(userId, isActive, fillUserAccess);

    /// <summary>
    /// Either the Users permission or the technical-configuration permission is listed, so the
    /// count can be read from the user area as well as from the asset area.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Users, PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<int> GetActiveAssetsCountByUserId([PeerRolesSecurity.ParameterAttributes.UserId] int userId) => _Controller.GetActiveAssetsCountByUserId(userId);

    /// <summary>
    /// Gated by the MyOrganisationUsers permission at the Delete level, together with the
    /// CheckAccessToOrgUser check. That check is tied to orgUserId through the OrgUserIdHelper
    /// mark.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MyOrganisationUsers, PeerRoles.RoleAccessType.Delete, typeof(PeerRolesSecurity.DocParameterAttributes.CheckAccessToOrgUser))]
    [AiExposed]
    public Task<TinyAssetManagerAsset[]> GetAllTinyAssetsByUserTagTypeId([PeerRolesSecurity.DocParameterAttributes.OrgUserIdHelper] int orgUserId) => _Controller.GetAllTinyAssetsByUserTagTypeId(orgUserId);

    /// <summary>
    /// Extends GetAssets with a tag filter array and an AssetFilter. All five arguments are passed
    /// to the delegate in the same order.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<AssetManagerAsset[]> GetAssetsWithTags([PeerRolesSecurity.ParameterAttributes.UserId] int userId, bool? isActive, TagTypeFilter[] filterByTags, AssetFilter assetTypesFilter, bool fillUserAccess = false) => _Controller.GetAssetsWithTags(userId, isActive, filterByTags, assetTypesFilter, fillUserAccess);

    /// <summary>
    /// Both entries name CheckAccessToAssetByUser, which works on the id marked DocIdHelper. A user
    /// can therefore reach a single asset either through the own-asset permission or through the
    /// technical-configuration permission, each with the per-asset check.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerOwnAsset, PeerRoles.RoleAccessType.Read, typeof(PeerRolesSecurity.DocParameterAttributes.CheckAccessToAssetByUser))]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read, typeof(PeerRolesSecurity.DocParameterAttributes.CheckAccessToAssetByUser))]
    [AiExposed]
    public Task<AssetManagerAsset> GetAsset([PeerRolesSecurity.DocParameterAttributes.DocIdHelper] int id) => _Controller.GetAsset(id);

    /// <summary>
    /// For add, update and delete, the check type differs per operation and includes IsPrivate in
    /// its name. On add and update, the DocIdHelper mark sits on the whole asset object rather than
    /// on an id.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Admin, typeof(PeerRolesSecurity.DocParameterAttributes.CheckAddAccessToAssetByUserAndIsPrivate))]
    public Task<int> AddAsset([PeerRolesSecurity.DocParameterAttributes.DocIdHelper] AssetManagerAsset asset) => _Controller.AddAsset(asset);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Write, typeof(PeerRolesSecurity.DocParameterAttributes.CheckUpdateAccessToAssetByUserAndIsPrivate))]
    public Task UpdateAsset([PeerRolesSecurity.DocParameterAttributes.DocIdHelper] AssetManagerAsset asset) => _Controller.UpdateAsset(asset);

    /// <summary>
    /// Deletion uses the Delete level with its own private-aware check on the marked id.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Delete, typeof(PeerRolesSecurity.DocParameterAttributes.CheckDeleteAccessToAssetByUserAndIsPrivate))]
    public Task DeleteAsset([PeerRolesSecurity.DocParameterAttributes.DocIdHelper] int id) => _Controller.DeleteAsset(id);

    /// <summary>
    /// Unlike most actions, this one returns its array synchronously; the delegate's result is
    /// returned directly without a Task.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read, typeof(PeerRolesSecurity.DocParameterAttributes.CheckAccessToAssetByUser))]
    [AiExposed]
    public AssetManagerAssetPredecessor[] GetAssetPredecessors([PeerRolesSecurity.DocParameterAttributes.DocIdHelper] int assetId) => _Controller.GetAssetPredecessors(assetId);

    /// <summary>
    /// A single predecessor is checked through CheckAccessToAssetPredecessorByUser. The marked
    /// argument here is the predecessor id, not the asset id.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read, typeof(PeerRolesSecurity.DocParameterAttributes.CheckAccessToAssetPredecessorByUser))]
    [AiExposed]
    public AssetManagerAssetPredecessor GetAssetPredecessor([PeerRolesSecurity.DocParameterAttributes.DocIdHelper] int predecessorId) => _Controller.GetAssetPredecessor(predecessorId);

    /// <summary>
    /// Takes the org user and an array of asset ids. It is gated by MyOrganisationUserAssets Write
    /// plus the org-user check on orgUserId. The array is forwarded untouched, so empty or
    /// duplicate ids are handled by the delegate.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MyOrganisationUserAssets, PeerRoles.RoleAccessType.Write, typeof(PeerRolesSecurity.DocParameterAttributes.CheckAccessToOrgUser))]
    public Task UpdateDeletedUserAssets([PeerRolesSecurity.DocParameterAttributes.OrgUserIdHelper] int orgUserId, int[] collectedAssets) => _Controller.UpdateDeletedUserAssets(orgUserId, collectedAssets);

    /// <summary>
    /// Returns void and runs the delegate synchronously. The AssetDispositionStatus value is passed
    /// alongside the marked asset id.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Write, typeof(PeerRolesSecurity.DocParameterAttributes.CheckAccessToAssetByUserAndIsPrivate))]
    public void SetInactiveAsset([PeerRolesSecurity.DocParameterAttributes.DocIdHelper] int assetId, AssetDispositionStatus status) => _Controller.SetInactiveAsset(assetId, status);

    /// <summary>
    /// The four usage lookups differ only in which catalogue id they filter by: property, category,
    /// section or asset type. All are read-only under the catalogue-admin permission.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public AssetUsage[] GetAssetUsageByProperty(int propertyId) => _Controller.GetAssetUsageByProperty(propertyId);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public AssetUsage[] GetAssetUsageByCategory(int categoryId) => _Controller.GetAssetUsageByCategory(categoryId);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public AssetUsage[] GetAssetUsageBySection(int sectionId) => _Controller.GetAssetUsageBySection(sectionId);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public AssetUsage[] GetAssetUsageByType(int assetTypeId) => _Controller.GetAssetUsageByType(assetTypeId);

    /// <summary>
    /// Builds a spreadsheet from a caption and usage rows supplied by the client, rather than from
    /// an id. The bytes are returned as the action result. It is one of the read actions without
    /// AiExposed.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    public byte[] GetAssetUsageExcel(string caption, AssetUsage[] assets) => _Controller.GetAssetUsageExcel(caption, assets);

    /// <summary>
    /// Replacing the current asset with a predecessor is a Write on technical configuration. The
    /// check is private-aware and works on the marked predecessor id.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Write, typeof(PeerRolesSecurity.DocParameterAttributes.CheckAccessToAssetPredecessorByUserAndIsPrivate))]
    public Task ReplaceCurrentAssetWithPredecessor([PeerRolesSecurity.DocParameterAttributes.DocIdHelper] int predecessorId) => _Controller.ReplaceCurrentAssetWithPredecessor(predecessorId);

    /// <summary>
    /// The three By-id lookups take the marked userId together with a section, category or type id.
    /// Each returns its array synchronously.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public AssetManagerAsset[] GetAssetsBySectionId([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int sectionId) => _Controller.GetAssetsBySectionId(userId, sectionId);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public AssetManagerAsset[] GetAssetsByCategoryId([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int categoryId) => _Controller.GetAssetsByCategoryId(userId, categoryId);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public AssetManagerAsset[] GetAssetsByTypeId([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int typeId) => _Controller.GetAssetsByTypeId(userId, typeId);

    /// <summary>
    /// The check CheckAccessToAssetByUserFromQrCode works on the serial string marked
    /// AssetQrCodeHelper, so access is decided from the serial before the asset is returned.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read, typeof(PeerRolesSecurity.DocParameterAttributes.CheckAccessToAssetByUserFromQrCode))]
    [AiExposed]
    public Task<AssetManagerAsset> GetAssetByQrCodeSerialNumber([PeerRolesSecurity.DocParameterAttributes.AssetQrCodeHelper] string qrCodeSerialNumber) => _Controller.GetAssetByQrCodeSerialNumber(qrCodeSerialNumber);

    /// <summary>
    /// Requires the Write level even though it only returns a string decoded by the delegate from
    /// the image64 argument.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Write)]
    public string DecodeAssetQrCode(string image64) => _Controller.DecodeAssetQrCode(image64);

    /// <summary>
    /// Receives a list of rename entries in one request and forwards the list as a whole.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Write)]
    public Task RenamePropertyMetaData(List<RenamePropertyMetaData> data) => _Controller.RenamePropertyMetaData(data);

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Task<List<AssetManagerTinySection>> GetTinyAssetsSections() => _Controller.GetTinyAssetsSections();

    /// <summary>
    /// Four alternative permission entries are listed, two from the asset manager and two from
    /// Windows update, so this mapping can be read from either area. The deviceType argument comes
    /// from the Windows agent types.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.WindowsUpdateView, PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.WindowsUpdateManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public AssetManagerDeviceMapping GetAssetManagerDeviceMapping(Base.WindowsAgent.Base.DeviceType deviceType) => _Controller.GetAssetManagerDeviceMapping(deviceType);

    /// <summary>
    /// Writing a mapping needs only catalogue-admin Write. None of the Windows update permissions
    /// that can read it is listed here.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AssetManagerSectionAndAssetTypeAdmin, PeerRoles.RoleAccessType.Write)]
    public void SetAssetManagerDeviceMapping(AssetManagerDeviceMapping mapping) => _Controller.SetAssetManagerDeviceMapping(mapping);

    /// <summary>
    /// The result is nullable, so callers must handle an asset type id for which the delegate
    /// returns no device type.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.TechnicalConfigurationAssetManager, PeerRoles.RoleAccessType.Read)]
    [AiExposed]
    public Base.WindowsAgent.Base.DeviceType? GetAssetManagerDeviceMappingDeviceType(int assetTypeId) => _Controller.GetAssetManagerDeviceMappingDeviceType(assetTypeId);

    #endregion

    /// <summary>
    /// Set once in the constructor and never reassigned. Every action goes through this one
    /// instance.
    /// </summary>
    private readonly IAssetManagerController _Controller;
}
