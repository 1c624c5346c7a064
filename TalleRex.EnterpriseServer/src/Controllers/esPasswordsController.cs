/*
 * Exposes documentation-password operations as authorized POST actions. Each action passes its
 * arguments unchanged to IPasswordsController, except the change-log query, which goes to
 * IPasswordsLogController. Access attributes on each action name the peer permission and role
 * access level; some also name a check type or extra permissions. Parameters tagged with
 * attributes from the peer-role security namespaces mark the ids those checks read. Only the
 * MFA-existence action also calls SecurityContext itself before delegating.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Provides functionality to manage Documentation / Passwords
    /// </summary>
    [Authorize, Route("[controller]/[action]")]
    public class esPasswordsController : ControllerBase
    {
        private readonly IPasswordsController _passwordsController;
        /// <summary>
        /// Used only by GetPasswordsLogPaged; every other action calls _passwordsController.
        /// </summary>
        private readonly IPasswordsLogController _passwordsLogController;
        /// <summary>
        /// Read only by IsMfaSecretKeyExistsByPasswordId, for its explicit per-password access
        /// check.
        /// </summary>
        private readonly SecurityContext _securityContext;

        public esPasswordsController(IPasswordsController passwordsController, IPasswordsLogController passwordsLogController, SecurityContext securityContext)
        {
            _passwordsController = passwordsController;
            _passwordsLogController = passwordsLogController;
            _securityContext = securityContext;
        }

        /// <summary>
        /// Returns password paged list for the user
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public PasswordsPaged GetPasswordsPaged([UserId] int userId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted, bool fillUserAccess = false)
        {
            // Paging, filtering, sorting and tag filtering all happen in the passwords controller.
            // startRow and maximumRows are forwarded as given, so a request for rows 20–29 passes
            // startRow 20 and maximumRows 10. fillUserAccess defaults to false when the request
            // does not bind it.
            return _passwordsController.GetPasswordsPaged(userId, filterColumn, filterValue,
                sortColumn, startRow, maximumRows, tags, showDeleted, fillUserAccess);
        }
        
        [AiExposed]
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public async Task<int> GetActivePasswordsCountByUserId([UserId] int userId)
        {
            // The count task is awaited and its int is returned unchanged.
            return await _passwordsController.GetActivePasswordsCountByUserId(userId);
        }

        [AiExposed]
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public bool IsSendPasswordsRequiresAuthorizationEnforced([UserId]int userId)
        {
            return _passwordsController.IsSendPasswordsRequiresAuthorizationEnforced(userId);
        }

        /// <summary>
        /// Returns password paged list based on tags
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public PasswordsPaged GetRelatedPasswordsByTagsPaged(
            [UserId] int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            int tagType, int tagTypeId, int linkedItemId, int linkedItemType, bool showDeleted, bool fillUserAccess = false)
        {
            // The tag type, its id and the linked item's id and type are forwarded as separate
            // values. Matching on them is left entirely to the passwords controller.
            return _passwordsController.GetRelatedPasswordsByTagsPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows,
                tagType, tagTypeId, linkedItemId, linkedItemType, showDeleted, fillUserAccess);
        }

        /// <summary>
        /// Add new password
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.Create)]
        public int AddPassword(string description, bool isPrivate, [UserId] int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, string value, bool notifyOnAccess)
        {
            // The creation and update dates and user ids come from the caller and are not filled
            // in here. The result is the int returned by the passwords controller for the new
            // password.
            return _passwordsController.AddPassword(description, isPrivate, userId, tagTypes, linkedItemType, createdDate, updatedDate, createdBy, updatedBy, value, notifyOnAccess);
        }

        /// <summary>
        /// Delete password
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.Control, typeof(PasswordDeleteAccessCheck))]
        public void DeletePassword([DocIdHelper] int id)
        {
            // Deletion requires the Control access level plus PasswordDeleteAccessCheck, which is
            // stricter than the NotificationsAndAlerts level used for disable and enable. The id
            // is tagged DocIdHelper for that check.
            _passwordsController.DeletePassword(id);
        }

        [AiExposed]
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public async Task<bool> IsOrganizationUserPasswordsExists([ExchangeAccountId] int accountId)
        {
            return await _passwordsController.IsOrganizationUserPasswordsExists(accountId);
        }

        /// <summary>
        /// Disable password
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.NotificationsAndAlerts)]
        public void DisablePassword(int id)
        {
            // Disable and enable are separate actions with the same permission level. Each
            // forwards only the id.
            _passwordsController.DisablePassword(id);
        }

        /// <summary>
        /// Unlink password from related item
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.NotificationsAndAlerts, typeof(PasswordUnlinkAccessCheck))]
        public void UnlinkPasswordFromItem([DocIdHelper] int passwordId, [LinkedItemIdHelper] int linkedItemId, TagType itemTagType, [LinkedItemTypeHelper] LinkedItemType itemLinkedType)
        {
            // All three identifying values carry helper attributes so that
            // PasswordUnlinkAccessCheck can read the password, the linked item and its type.
            // itemTagType is forwarded untagged.
            _passwordsController.UnlinkPasswordFromItem(passwordId, linkedItemId, itemTagType, itemLinkedType);
        }

        /// <summary>
        /// Enable password
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.NotificationsAndAlerts)]
        public void EnablePassword(int id)
        {
            _passwordsController.EnablePassword(id);
        }

        /// <summary>
        /// Get password entity by id
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public Password GetPasswordById(int id)
        {
            // Returns the entity without its secret value. The value is fetched through
            // GetPasswordValueById, which requires ViewPasswordItems in addition.
            return _passwordsController.GetPasswordById(id);
        }

        /// <summary>
        /// Returns passwords history
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public PasswordHistory[] GetPasswordsHistory(int id)
        {
            return _passwordsController.GetPasswordsHistory(id);
        }

        [AiExposed]
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View, typeof(PasswordViewAccessCheck))]
        public async Task<PagedData<PasswordShareHistory>> GetPasswordShareHistory([DocIdHelper] int passwordId, DataQueryOptions queryOptions)
        {
            // DataQueryOptions carries the paging for the share history. The awaited PagedData is
            // returned as is.
            return await _passwordsController.GetPasswordShareHistory(passwordId, queryOptions);
        }

        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.NotificationsAndAlerts)]
        public void UpdateMfaSecretKey(int passwordId, string value)
        {
            // Only the NotificationsAndAlerts level is listed here. Reading the key back needs
            // ViewPasswordMfaSecretKey as well.
            _passwordsController.UpdateMfaSecretKey(passwordId, value);
        }

        /// <summary>
        /// Update password
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.NotificationsAndAlerts)]
        public void UpdatePasswordWithTags(int passwordId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, string value, bool notifyOnAccess)
        {
            _passwordsController.UpdatePasswordWithTags(passwordId, description, isPrivate, selectedTags, updatedBy, value, notifyOnAccess);
        }

        [AiExposed]
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View, typeof(PasswordViewAccessCheck))]
        public PasswordsLogPaged GetPasswordsLogPaged([DocIdHelper] int passwordId, string filterColumn, string filterValue, string sortColumn, 
            int startRow, int maximumRows)
        {
            // Uses the log controller, not the passwords controller. Access is limited by
            // PasswordViewAccessCheck on the DocIdHelper-tagged passwordId.
            return _passwordsLogController.GetPasswordsLogPaged(passwordId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }
        
        /// <summary>
        /// Returns password value by id
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View, AlsoRequires = new[] { PeerPerm.ViewPasswordItems })]
        public string GetPasswordValueById(int id, PasswordRequestType passwordRequestType)
        {
            // ViewPasswordItems is listed through AlsoRequires on top of Passwords View.
            // passwordRequestType is forwarded so the passwords controller knows how the value was
            // requested.
            return _passwordsController.GetPasswordValueById(id, passwordRequestType);
        }
        
        /// <summary>
        /// Returns MFA secret key by password id
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View, AlsoRequires = new[] { PeerPerm.ViewPasswordMfaSecretKey, PeerPerm.ViewPasswordItems })]
        public string GetMfaSecretKeyByPasswordId(int id, PasswordRequestType passwordRequestType)
        {
            // Lists both ViewPasswordMfaSecretKey and ViewPasswordItems through AlsoRequires.
            // Holding only one of them is not enough for the key.
            return _passwordsController.GetMfaSecretKeyByPasswordId(id, passwordRequestType);
        }
        
        [AiExposed]
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public bool IsMfaSecretKeyExistsByPasswordId(int id, PasswordRequestType passwordRequestType)
        {
            // The attribute lists no check type here, so this call adds a per-password check on
            // the single id. It runs before the lookup, so the lookup only runs once the check has
            // returned.
            _securityContext.CheckAccessToPasswords(new[] { id });
            
            return _passwordsController.IsMfaSecretKeyExistsByPasswordId(id, passwordRequestType);
        }

        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View, AlsoRequires = new[] { PeerPerm.ViewPasswordMfaSecretKey })]
        public AuthOtpCode GetTotPassword(int passwordId, PasswordRequestType passwordRequestType)
        {
            // Lists ViewPasswordMfaSecretKey but not ViewPasswordItems. The one-time code object
            // comes straight from the passwords controller.
            return _passwordsController.GetTotPassword(passwordId, passwordRequestType);
        }

        /// <summary>
        /// Returns password value by id and version
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View, AlsoRequires = new[] { PeerPerm.ViewPasswordItems })]
        public string GetPasswordValueByIdVersion(int id, string version)
        {
            // version is a string and is passed through unparsed. The permissions match those for
            // reading the current value.
            return _passwordsController.GetPasswordValueByIdVersion(id, version);
        }
        
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.NotificationsAndAlerts)]
        public void SetRequiresAuthorization(List<int> ids, bool required)
        {
            // Applies the same required flag to every id in the list, and the list is forwarded
            // whole in a single call.
            _passwordsController.SetRequiresAuthorization(ids, required);
        }

        /// <summary>
        /// Returns password id by linked item id
        /// </summary>
        [AiExposed]
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public int GetPasswordId([OrgItemId] int itemId, int accountId, int customerId)
        {
            // itemId is tagged OrgItemId. accountId and customerId are forwarded untagged
            // alongside it.
            return _passwordsController.GetPasswordId(itemId, accountId, customerId);
        }

        /// <summary>
        /// Save password
        /// </summary>
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.NotificationsAndAlerts)]
        public void SavePasswordByName([PackageId(false)] int packageId, string name, string password)
        {
            // The package id is tagged with PackageId(false), and the name and password are stored
            // through the passwords controller.
            _passwordsController.SavePasswordByName(packageId, name, password);
        }

        /// <summary>
        /// Is Azure KeyVault Available
        /// </summary>
        [AiExposed]
        [Obsolete("Legacy only")]
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public bool KeyVaultAvailable()
        {
            // Marked Obsolete, so the compiler warns any code that calls this method directly. The
            // route still answers requests.
            return _passwordsController.KeyVaultAvailable();
        }

        /// <summary>
        /// Returns the password for the device.
        /// </summary>
        /// <param name="deviceId">The id of device.</param>
        /// <param name="description">The name of the password.</param>
        [HttpPost, Access(PeerPerm.AddRemoveSoftware, RoleAccessType.View)]
        public string GenerateDevicePassword(Guid deviceId, string description, bool isPrivate)
        {
            // Device actions are gated by the AddRemoveSoftware permission rather than Passwords.
            // The generated password string is returned to the caller.
            return _passwordsController.GenerateDevicePassword(deviceId, description, isPrivate);
        }

        /// <summary>
        /// Removes the password for the device.
        /// </summary>
        /// <param name="deviceId">The id of device.</param>
        /// <param name="description">The name of the password.</param>
        [HttpPost, Access(PeerPerm.AddRemoveSoftware, RoleAccessType.View)]
        public void RemoveDevicePassword(Guid deviceId, string description)
        {
            // The password to remove is identified by the device id together with the description.
            _passwordsController.RemoveDevicePassword(deviceId, description);
        }

        /// <summary>
        /// Save BitLocker Recovery keys
        /// </summary>
        [HttpPost, Access(PeerPerm.AddRemoveSoftware, RoleAccessType.View)]
        public void SaveBitLockerRecoveryKeys(Guid deviceGuid, BitLockerRecoveryKeyInfo[] keys)
        {
            // The whole key array is forwarded in one call for the given device.
            _passwordsController.SaveBitLockerRecoveryKeys(deviceGuid, keys);
        }

        [AiExposed]
        [HttpPost, Access(PeerPerm.AddRemoveSoftware, RoleAccessType.View)]
        public bool IsBitLockerKeySaved(Guid deviceGuid, string driveLetter, bool checkVault)
        {
            // checkVault is passed through, and its meaning for the lookup is decided in the
            // passwords controller.
            return _passwordsController.IsBitLockerKeySaved(deviceGuid, driveLetter, checkVault);
        }
        
        [AiExposed]
        [HttpPost, Access(PeerPerm.Passwords, RoleAccessType.View)]
        public PasswordManagerButton GetPasswordManagementButton()
        {
            // Takes no arguments. The result depends only on what the passwords controller
            // resolves for the current request.
            return _passwordsController.GetPasswordManagementButton();
        }
    }
}
