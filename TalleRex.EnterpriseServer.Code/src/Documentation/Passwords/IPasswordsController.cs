/*
 * Declares the password vault contract. It covers paged and tag-related listing, create, update,
 * enable, disable and delete, and value retrieval under a requested form, with Encrypted as the
 * default. It also stores per-organization application secrets and tenant refresh tokens, generic
 * key/value vault entries, device passwords and BitLocker recovery keys. Listings share the string
 * filter/sort and startRow/maximumRows window used by notes, and add a showDeleted switch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords;

public interface IPasswordsController
{
    /// <summary>
    /// Unlike the note listing, this takes showDeleted, which decides whether deleted passwords
    /// appear in the page.
    /// </summary>
    PasswordsPaged GetPasswordsPaged(int userId,
                                     string filterColumn,
                                     string filterValue,
                                     string sortColumn,
                                     int startRow,
                                     int maximumRows,
                                     TaggedItem[] tags,
                                     bool showDeleted,
                                     bool fillUserAccess = false);

    Task<int> GetActivePasswordsCountByUserId(int userId);

    bool IsSendPasswordsRequiresAuthorizationEnforced(int userId);

    PasswordsPaged GetRelatedPasswordsByTagsPaged(int userId,
                                                  string filterColumn,
                                                  string filterValue,
                                                  string sortColumn,
                                                  int startRow,
                                                  int maximumRows,
                                                  int tagType, int tagTypeId, int linkedItemId, int linkedItemType,
                                                  bool showDeleted,
                                                  bool fillUserAccess = false);

    /// <summary>
    /// The caller supplies both timestamps and both actor ids explicitly. tagTypes gives the tags
    /// to attach, and notifyOnAccess is stored with the password.
    /// </summary>
    int AddPassword(string description,
                    bool isPrivate,
                    int userId,
                    TagItemModel[] tagTypes,
                    LinkedItemType linkedItemType,
                    DateTime createdDate,
                    DateTime updatedDate,
                    int createdBy, int updatedBy,
                    string value,
                    bool notifyOnAccess);

    /// <summary>
    /// Get the application secret for an organization by the application client ID.
    /// </summary>
    string GetApplicationSecret(int orgItemId, string applicationClientId);

    /// <summary>
    /// Get the tenant refresh token for an organization by the tenant ID.
    /// </summary>
    string GetTenantRefreshToken(int orgItemId, Guid tenantId);

    /// <summary>
    /// This takes the same inputs as GetApplicationSecret, an organization item id plus the client
    /// id string.
    /// </summary>
    string GetApplicationSecretWithoutCache(int orgItemId, string applicationClientId);
    /// <summary>
    /// Secrets are keyed by the pair of organization item id and application client id.
    /// </summary>
    void SaveApplicationSecret(int orgItemId, string applicationClientId, string secret);

    /// <summary>
    /// Refresh tokens are keyed by organization item id plus the tenant Guid, matching
    /// GetTenantRefreshToken.
    /// </summary>
    void SaveTenantRefreshToken(int orgItemId, Guid tenantId, string refreshToken);

    /// <summary>
    /// This is the opposite of EnablePassword below, which takes the same id.
    /// </summary>
    void DisablePassword(int id);

    void UnlinkPasswordFromItem(int passwordId, int itemId, TagType itemTagType, LinkedItemType itemLinkedType);

    void EnablePassword(int id);

    void DeletePassword(int id);

    void DeleteOrganizationUserPasswords(int accountId);
    /// <summary>
    /// This runs asynchronously and answers for the same account id used by
    /// DeleteOrganizationUserPasswords.
    /// </summary>
    Task<bool> IsOrganizationUserPasswordsExists(int accountId);

    Password GetPasswordById(int id);

    Password GetPasswordByIdAndActorId(int id, int actorId);

    /// <summary>
    /// Unlike the other listings, share history pages through a DataQueryOptions object.
    /// </summary>
    Task<PagedData<PasswordShareHistory>> GetPasswordShareHistory(int passwordId, DataQueryOptions queryOptions);

    PasswordHistory[] GetPasswordsHistory(int id);

    void UpdateMfaSecretKey(int passwordId, string value);

    void UpdatePasswordWithTags(int passwordId,
                                         string description,
                                         bool isPrivate,
                                         TagItemModel[] selectedTags,
                                         int updatedBy,
                                         string value,
                                         bool notifyOnAccess);

    /// <summary>
    /// When the second argument is omitted, Encrypted is used. A call like GetPasswordValueById(5)
    /// binds here, not to the overload that takes a user id and message.
    /// </summary>
    string GetPasswordValueById(int id, PasswordRequestType passwordRequestType = PasswordRequestType.Encrypted);

    string GetMfaSecretKeyByPasswordId(int id, PasswordRequestType passwordRequestType = PasswordRequestType.Encrypted);

    bool IsMfaSecretKeyExistsByPasswordId(int id, PasswordRequestType passwordRequestType = PasswordRequestType.Encrypted);

    /// <summary>
    /// Unlike the value and MFA-key getters above, this has no default, so the request type must
    /// always be given.
    /// </summary>
    public AuthOtpCode GetTotPassword(int passwordId, PasswordRequestType passwordRequestType);

    /// <summary>
    /// version selects a particular stored value of the password by a string key.
    /// </summary>
    string GetPasswordValueByIdVersion(int id, string version);

    /// <summary>
    /// This overload also receives the requesting user's id and a message string.
    /// </summary>
    string GetPasswordValueById(int id, int userId, string message);

    void SetRequiresAuthorization(List<int> ids, bool required);

    /// <summary>
    /// Three ids together (item, account and customer) identify the password.
    /// </summary>
    int GetPasswordId(int itemId, int accountId, int customerId);

    Password GetUserRenewedPassword(OrganizationUser user, int customerId);

    /// <summary>
    /// customerIdBefore defaults to null and onlyUpdate to false. With the defaults, the method
    /// name permits either adding or updating.
    /// </summary>
    void AddOrUpdateRenewedUserPassword(OrganizationUser user, string passwordText, int customerId, int? customerIdBefore = null, bool onlyUpdate = false);

    void DeleteAllUserPasswords(int userId);

    void SavePasswordByName(int packageId, string name, string password);

    /// <summary>
    /// Vault entries are plain string keys and values, written by SaveValueToVaultByKey.
    /// </summary>
    public string GetValueFromVaultByKey(string key);
    void SaveValueToVaultByKey(string key, string value);

    bool KeyVaultAvailable();

    /// <summary>
    /// The password is keyed by device Guid plus description, and RemoveDevicePassword takes the
    /// same pair.
    /// </summary>
    string GenerateDevicePassword(Guid deviceId, string description, bool isPrivate);
    void RemoveDevicePassword(Guid deviceGuid, string description);

    Password GetDevicePassword(DeviceInfoBase device);
    PasswordManagerButton GetPasswordManagementButton();

    Task<List<PasswordsAccessTokenViewDbModel>> GetPasswordsByIds(List<int> ids);

    /// <summary>
    /// All recovery keys for one device are passed together, keyed by its Guid.
    /// </summary>
    void SaveBitLockerRecoveryKeys(Guid deviceGuid, BitLockerRecoveryKeyInfo[] keys);

    /// <summary>
    /// The check is per drive letter, and checkVault lets the caller decide whether the vault is
    /// consulted too.
    /// </summary>
    bool IsBitLockerKeySaved(Guid deviceGuid, string driveLetter, bool checkVault);

    /// <summary>
    /// This returns a set of those of the given device ids that have saved BitLocker keys.
    /// </summary>
    HashSet<int> GetDeviceIdsWithSavedBitLockerKeys(int[] deviceIds);
}
