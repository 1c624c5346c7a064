/*
 * Keeps password records in the database through the data provider and stores their secret values
 * in Azure Key Vault, under a per-record object name saved on the row together with the current
 * secret version. Most public operations run inside a task-manager task: StartTask, WriteParameter
 * calls, the work, WriteError on failure (rethrown), and CompleteTask in finally. Create, update,
 * disable, enable and delete each change both stores. GetPasswordById is the shared read that
 * supplies the ObjectName every vault call needs. A separate path finds or creates one
 * auto-renewed password per organization user, matched by Description against the user principal
 * name and tagged with the account id.
 */
using System;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Passwords;
using System.Collections.Generic;
using System.Data;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;
using TalleRex.CoreEnterpriseServer.Base.ExceptionHandling;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.HostedSolution.HostedSolution;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.Extensions;
using System.Linq;
using System.Net.Http;
using Microsoft.Azure.KeyVault;
using Microsoft.Azure.KeyVault.Models;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System.Web;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords
{
    public partial class PasswordsController : IPasswordsController
    {
        /// <summary>
        /// Format arguments are the password id and a summary built from description, privacy flag
        /// and tag texts.
        /// </summary>
        private const string PASSWORD_CREATED = "Password created (id = {0} data = {1})";
        private const string PASSWORD_UPDATED = "Password updated (id = {0} data = {1})";
        /// <summary>
        /// Logged instead of PASSWORD_UPDATED when AddOrUpdateRenewedUserPassword overwrites an
        /// existing password.
        /// </summary>
        private const string PASSWORD_RENEWED = "Password was auto-regenerated";

        /// <summary>
        /// Each dependency is resolved only on its first .Value access. For example,
        /// KeyVaultAvailable touches only the user controller.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaggedItemsController> _taggedItemsController;
        private readonly Lazy<IPasswordsLogController> _passwordsLogController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IDataProvider> _dataProvider;

        public PasswordsController(
            Lazy<SecurityContext> securityContext,
            Lazy<ITaskManager> taskManager,
            Lazy<IDataProvider> dataProvider,
            Lazy<ITaggedItemsController> taggedItemsController,
            Lazy<IUserController> userController,
            Lazy<IPasswordsLogController> passwordsLogController,
            Lazy<IOrganizationController> organizationController)
        {
            this._securityContext = securityContext;
            this._taskManager = taskManager;
            this._taggedItemsController = taggedItemsController;
            this._userController = userController;
            this._passwordsLogController = passwordsLogController;
            this._organizationController = organizationController;

            this._dataProvider = dataProvider;
        }

        /// <summary>
        /// The provider reader carries two result sets. The first is a single row whose first
        /// column is the total number of matching rows, and the second is the requested page. Count
        /// is therefore the full total, not the length of Items. If the first set has no row,
        /// reading column 0 throws, and WriteError records the exception.
        /// </summary>
        public PasswordsPaged GetPasswordsPaged(int userId, string filterColumn, string filterValue, string sortColumn,
                              int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted)
        {
            _taskManager.Value.StartTask("Passwords", "GET_PASSWORDS_PAGED");
            _taskManager.Value.WriteParameter("USER_ID", userId);
            try
            {
                var results = new PasswordsPaged();

                // load items
                
                using (IDataReader reader = _dataProvider.Value.GetPasswordsPaged(userId, filterColumn, filterValue, sortColumn,
                    startRow, maximumRows, tagType, tagTypeId, showDeleted))
                {
                    // total number
                    reader.Read();
                    results.Count = (int)reader[0];

                    // items
                    reader.NextResult();
                    results.Items = ObjectUtils.CreateListFromDataReader<Password>(reader).ToArray();
                    return results;
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The row is inserted first because the vault key embeds the new id. The secret is then
        /// written, and finally the key and version are saved on the row. If any vault step fails,
        /// the row is removed again, so a record is never left without its key. tagTypes must not
        /// be null, because it is enumerated for logging before the try block.
        /// </summary>
        public int AddPassword(string description, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType,
            DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, string value)
        {
            _taskManager.Value.StartTask("Passwords", "ADD_PASSWORD");
            _taskManager.Value.WriteParameter("USER_ID", userId);
            _taskManager.Value.WriteParameter("DESCRIPTION", description);
            _taskManager.Value.WriteParameter("IS_PRIVASTE", isPrivate);
            _taskManager.Value.WriteParameter("TAG_TYPES", string.Join(",", tagTypes.ToList().Select(tt => tt.Id)));
            _taskManager.Value.WriteParameter("TAG_ITEM_TYPE", linkedItemType);
            _taskManager.Value.WriteParameter("CREATED_BY", createdBy);
            _taskManager.Value.WriteParameter("UPDATED_BY", updatedBy);

            try
            {

                // The whole tag list goes to the provider as one XML value, so tagging happens in
                // the same insert call.
                string xml = XmlHelper.Serialize(tagTypes);
                int id;
                using (IDataReader reader = _dataProvider.Value.AddPassword(description, isPrivate, userId, xml, (int)linkedItemType,
                    createdDate, updatedDate, createdBy, updatedBy))
                {
                    reader.Read();
                    // The new id is the first column of the first row returned by the insert.
                    id = (int)reader[0];
                }

                string key;
                string version;

                // This inner try covers only the user lookup and the vault write, so only those
                // failures trigger the rollback below.
                try
                {
                    key = GetVaultKey(id, _userController.Value.GetUser(userId).UserName);
                    version = SetPasswordToVault(key, value);
                }
                catch
                {
                    // Passes true, the same flag DeletePassword uses when it removes a row for
                    // good.
                    _dataProvider.Value.DeletePassword(id, true);

                    // Rethrowing keeps the original exception, so the outer catch logs it through
                    // WriteError.
                    throw;
                }

                // Later calls find the secret through this ObjectName and check the active version
                // against this value.
                _dataProvider.Value.SetPasswordObjectNameAndVersion(id, key, version);

                string data = $"Text: {description}, Is Private: {isPrivate}, Tag Types: {string.Join(", ", tagTypes.Select(t => t.Text))}";
                _passwordsLogController.Value.AddPasswordLog(createdBy, id, createdDate, string.Format(PASSWORD_CREATED, id, data));

                return id;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Soft-disables the password. The row is marked deleted with the non-physical flag, and
        /// the current vault version is disabled and expired. The password is read first to get
        /// ObjectName, and the version returned by the vault is stored back on the row.
        /// </summary>
        public void DisablePassword(int id)
        {
            _taskManager.Value.StartTask("Passwords", "DISABLE_PASSWORD");
            _taskManager.Value.WriteParameter("PASSWORD_ID", id);

            try
            {
                var password = GetPasswordById(id);

                _dataProvider.Value.DeletePassword(id, false);

                // With physical false, the vault helper updates the attributes of the stored
                // version rather than deleting the secret.
                string version = DeletePasswordFromVault(password.ObjectName, _dataProvider.Value.GetPasswordVersion(id), false);

                _dataProvider.Value.SetPasswordVersion(id, version);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Reverses DisablePassword. The row is undeleted, then the stored vault version is
        /// re-enabled with expiry set to DateTime.MaxValue.
        /// </summary>
        public void EnablePassword(int id)
        {
            _taskManager.Value.StartTask("Passwords", "ENABLE_PASSWORD");
            _taskManager.Value.WriteParameter("PASSWORD_ID", id);

            try
            {
                var password = GetPasswordById(id);

                _dataProvider.Value.UndeletePassword(id);

                string version = EnablePasswordToVault(password.ObjectName, _dataProvider.Value.GetPasswordVersion(id));

                _dataProvider.Value.SetPasswordVersion(id, version);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Removes the whole secret from the vault before the row. If the vault delete throws, the
        /// row stays in place. The null return of the physical delete is not used.
        /// </summary>
        public void DeletePassword(int id)
        {
            _taskManager.Value.StartTask("Passwords", "DELETE_PASSWORD");
            _taskManager.Value.WriteParameter("PASSWORD_ID", id);

            try
            {
                var password = GetPasswordById(id);

                DeletePasswordFromVault(password.ObjectName, _dataProvider.Value.GetPasswordVersion(id), true);

                _dataProvider.Value.DeletePassword(id, true);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The provider returns one row per tag, each repeating the password columns. The password
        /// fields come from the first row, and every row, including the first, becomes a
        /// TaggedItem. First() throws on an empty result, so the method never returns null. Value
        /// is always the mask string, never the secret.
        /// </summary>
        public Password GetPasswordById(int id)
        {
            _taskManager.Value.StartTask("Passwords", "GET_PASSWORD_BY_ID");
            _taskManager.Value.WriteParameter("PASSWORD_ID", id);

            try
            {
                var passwordTags = ObjectUtils.CreateListFromDataReader<PasswordTag>(_dataProvider.Value.GetPasswordById(id)).ToArray();
                var first = passwordTags.First();

                var password = new Password
                {
                    Id = first.Id ?? 0,
                    CreatedDate = first.CreatedDate,
                    IsPrivate = first.IsPrivate ?? false,
                    UserId = first.UserId ?? 0,
                    Description = first.Description,
                    UserName = first.UserName,
                    CreatedBy = first.CreatedBy,
                    UpdatedBy = first.UpdatedBy,
                    TagItemModels = new List<TaggedItem>(),
                    Value = "********",
                    ObjectName = first.ObjectName,
                    UpdatedDate = first.UpdatedDate,
                    Version = first.Version
                };

                foreach (var passwordTag in passwordTags)
                {
                    password.TagItemModels.Add(new TaggedItem
                    {
                        Id = passwordTag.TaggedItemId ?? 0,
                        TagType = (TagType)(passwordTag.TagTypeInt ?? -1),
                        UserId = passwordTag.UserId ?? 0,
                        LinkedItemType = (LinkedItemType)(passwordTag.TagItemTypeInt ?? 0),
                        CreatedDate = passwordTag.CreatedDate,
                        LinkedItemId = passwordTag.TagItemId ?? 0,
                        TagTypeId = passwordTag.TagTypeId ?? 0,
                        TagTypeName = passwordTag.TagTypeName
                    });
                }

                return password;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Lists every vault version of the password's secret. Unlike the other public reads, this
        /// runs without a task-manager task, and the async vault call is blocked on with .Result.
        /// </summary>
        public PasswordHistory[] GetPasswordsHistory(int id)
        {
            string baseUrl;
            var keyVaultClient = GetKeyVaultClient(out baseUrl);
            try
            {
                var password = GetPasswordById(id);

                var result = new List<PasswordHistory>();

                foreach (var secret in keyVaultClient.GetSecretVersionsAsync(baseUrl, password.ObjectName).Result)
                {
                    result.Add(new PasswordHistory
                    {
                        Version = secret.Id.Split('/').Last(),
                        Updated = secret.Attributes.Updated,
                        Enabled = secret.Attributes.Enabled,
                        Created = secret.Attributes.Created,
                        Expires = secret.Attributes.Expires,
                        NotBefore = secret.Attributes.NotBefore,
                        RecoveryLevel = secret.Attributes.RecoveryLevel
                    }); 
                }

                return result.ToArray();
            }
            finally
            {
                keyVaultClient?.Dispose();
            }
        }

        /// <summary>
        /// The value field uses the same mask string that GetPasswordById returns. When the caller
        /// sends the mask back unchanged, the vault is not touched and the stored version is kept.
        /// Any other value becomes a new vault version, and the previous one is disabled. The row
        /// is then updated with whichever version results.
        /// </summary>
        public void UpdatePassword(int passwordId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate,
            int updatedBy, string value)
        {
            _taskManager.Value.StartTask("Passwords", "UPDATE_PASSWORD");
            _taskManager.Value.WriteParameter("PASSWORD_ID", passwordId);
            _taskManager.Value.WriteParameter("USER_ID", userId);
            _taskManager.Value.WriteParameter("DESCRIPTION", description);
            _taskManager.Value.WriteParameter("IS_PRIVASTE", isPrivate);
            _taskManager.Value.WriteParameter("UPDATED_BY", updatedBy);

            try
            {
                // Besides the vault call, this reads the password row and its stored version, all
                // before the database update.
                string version = value != "********"
                    ? SetPasswordToVault(GetPasswordById(passwordId).ObjectName, value, _dataProvider.Value.GetPasswordVersion(passwordId))
                    : _dataProvider.Value.GetPasswordVersion(passwordId);

                _dataProvider.Value.UpdatePassword(passwordId, description, isPrivate, userId, createdDate, updatedDate, updatedBy, version);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Replaces the description, privacy flag, value and full tag set in one call. All changes
        /// share one UtcNow timestamp. The owner and created date are taken from the stored record,
        /// not from the caller.
        /// </summary>
        public void UpdatePasswordWithTags(int passwordId, string description, bool isPrivate, TagItemModel[] selectedTags,
            int updatedBy, string value)
        {
            _taskManager.Value.StartTask("Passwords", "UPDATE_PASSWORD_WITH_TAGS");
            _taskManager.Value.WriteParameter("PASSWORD_ID", passwordId);
            _taskManager.Value.WriteParameter("DESCRIPTION", description);
            _taskManager.Value.WriteParameter("IS_PRIVASTE", isPrivate);

            try
            {
                var password = GetPasswordById(passwordId);
                if (password == null)
                    throw new ObjectNotFoundException($"Password with id = {passwordId} not found.");

                DateTime updatedDate = DateTime.UtcNow;

                // The description is HTML-decoded before it is stored.
                UpdatePassword(password.Id, HttpUtility.HtmlDecode(description), isPrivate, password.UserId, password.CreatedDate,
                    updatedDate, updatedBy, value);

                // Tags are replaced wholesale: all tags for this password are removed, then each
                // selected tag is added. An empty selectedTags array leaves the password untagged.
                _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(password.Id, (int)LinkedItemType.Passwords);

                foreach (TagItemModel selectedTag in selectedTags)
                {
                    _taggedItemsController.Value.AddTaggedItem(password.UserId, (int)selectedTag.TagType, selectedTag.Id, (int)LinkedItemType.Passwords, 
                        passwordId, updatedDate, selectedTag.Text);
                }

                string data = $"Text: {description}, Is Private: {isPrivate}, Tag Types: {string.Join(", ", selectedTags.Select(t => t.Text))}";
                _passwordsLogController.Value.AddPasswordLog(updatedBy, passwordId, password.CreatedDate, string.Format(PASSWORD_UPDATED, passwordId, data));
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Writes the access log entry before reading the vault, so a request is logged even if the
        /// read then fails. When there is no current user, the log uses user id 1.
        /// </summary>
        public string GetPasswordValueById(int id)
        {
            var password = GetPasswordById(id);
            _passwordsLogController.Value.AddPasswordLog(_securityContext.Value.User?.UserId ?? 1, id, DateTime.Now, "Current password value (version: " + password.Version  + ") requested from Vault");
            return GetPasswordFromVault(password.ObjectName);
        }

        /// <summary>
        /// Logs before even loading the password, so a request for an unknown id is still recorded.
        /// </summary>
        public string GetPasswordValueByIdVersion(int id, string version)
        {
            _passwordsLogController.Value.AddPasswordLog(_securityContext.Value.User?.UserId ?? 1, id, DateTime.Now, "History password value (version: " + version + ") requested from Vault");

            var password = GetPasswordById(id);
            return GetPasswordFromVault(password.ObjectName, version);
        }

        /// <summary>
        /// Returns 0 when no renewed password matches the account.
        /// </summary>
        public int GetPasswordId(int itemId, int accountId, int customerId)
        {
            OrganizationUser user = _organizationController.Value.GetAccount(itemId, accountId);
            Password password = GetUserRenewedPassword(user, customerId);
            return password != null ? password.Id : 0;
        }
        /// <summary>
        /// Loads every non-deleted password of the customer in one page (start 0, size
        /// int.MaxValue, tag filters -1). It keeps those whose Description matches the user
        /// principal name under EqualsCI. With two or more matches, only passwords tagged
        /// MailboxPasswords with this AccountId qualify; if several qualify the last one wins, and
        /// if none do the result is null. With zero or one match, that single match, or null, is
        /// returned without a tag check.
        /// </summary>
        public Password GetUserRenewedPassword(OrganizationUser user, int customerId)
        {
            Password pass = null;
            var passes = GetPasswordsPaged(customerId, "Description", "", "Description", 0, int.MaxValue, -1, -1, false).Items
                .Where(p => p.Description.EqualsCI(user.UserPrincipalName)).ToArray();
            if (passes.Length > 1)
            {                
                foreach (var item in passes)
                {
                    var taggedItem = _taggedItemsController.Value.GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(item.Id, (int)TagType.MailboxPasswords, user.AccountId);
                    if (taggedItem != null)
                    {
                        pass = item;
                    }
                }
            }
            else
            {
                pass = passes.FirstOrDefault();
            }
            return pass;
        }

        /// <summary>
        /// Does nothing unless all three vault settings are present. The lookup uses
        /// customerIdBefore when given, so a password can be found under its previous customer
        /// while the update and tag are written under customerId. When nothing is found and
        /// onlyUpdate is true, nothing is created. The tag is ensured in both the add and the
        /// update case.
        /// </summary>
        public void AddOrUpdateRenewedUserPassword(OrganizationUser user, string passwordText, int customerId, int? customerIdBefore = null,
            bool onlyUpdate = false)
        {
            if (KeyVaultAvailable())
            {
                int? id = null;
                var password = GetUserRenewedPassword(user, customerIdBefore ?? customerId);

                if (password == null)
                {
                    if (!onlyUpdate)
                    {
                        id = AddPassword(user.UserPrincipalName, false, customerId, new TagItemModel[0], LinkedItemType.Passwords, DateTime.UtcNow, DateTime.UtcNow, customerId, customerId, passwordText);
                    }
                }
                else
                {
                    id = password.Id;
                    // The renewed password is always stored as not private, and customerId is
                    // recorded as the updater.
                    UpdatePassword(password.Id, password.Description, false, customerId, password.CreatedDate, DateTime.UtcNow, customerId, passwordText);
                    _passwordsLogController.Value.AddPasswordLog(1, id.Value, DateTime.UtcNow, PASSWORD_RENEWED);
                }

                if (id.HasValue)
                {
                    _taggedItemsController.Value.AddTaggedItemIfNotExists(customerId, TagType.MailboxPasswords, user.AccountId, LinkedItemType.Passwords,
                        id.Value, DateTime.UtcNow, user.UserPrincipalName);
                }
            }
        }

        #region Private methods
        /// <summary>
        /// Strips dots, commas, spaces, underscores and ampersands from the user name. For example,
        /// id 42 with "a.b c_d" gives "Passwords-42-abcd".
        /// </summary>
        private string GetVaultKey(int id, string userName)
        {
            return $"Passwords-{id}-{userName.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "").Replace("&", "")}";
        }

        /// <summary>
        /// Writes value as a new secret version with NotBefore and Created set to now. When an
        /// earlier version is passed, that version is then disabled and expired, so only the new
        /// one stays active. AddPassword passes no version because none exists yet. The new version
        /// id is returned.
        /// </summary>
        private string SetPasswordToVault(string key, string value, string version = null)
        {
            string baseUrl;
            var keyVaultClient = GetKeyVaultClient(out baseUrl);
            try
            {
                SecretIdentifier response = keyVaultClient.SetSecretAsync(baseUrl, key, value,
                    null,
                    null,
                    new SecretAttributes(null, DateTime.UtcNow, null, DateTime.UtcNow)).Result.SecretIdentifier;

                if (!string.IsNullOrEmpty(version))
                {
                    keyVaultClient.UpdateSecretAsync(baseUrl, key, version,
                        null,
                        new SecretAttributes(false, null, DateTime.UtcNow)).Wait();
                }

                return response.Version;
            }
            finally
            {
                keyVaultClient?.Dispose();
            }
        }

        /// <summary>
        /// Sets Enabled true with expiry DateTime.MaxValue on the given version and returns the
        /// version reported back.
        /// </summary>
        private string EnablePasswordToVault(string key, string version)
        {
            string baseUrl;
            var keyVaultClient = GetKeyVaultClient(out baseUrl);
            try
            {
                SecretIdentifier response = keyVaultClient.UpdateSecretAsync(baseUrl, key, version,
                    null,
                    new SecretAttributes(true, null, DateTime.MaxValue)).Result.SecretIdentifier;

                return response.Version;
            }
            finally
            {
                keyVaultClient?.Dispose();
            }
        }

        /// <summary>
        /// With physical true, the whole secret is deleted (every version) and null is returned.
        /// Otherwise only the given version is disabled and expired now, and its version id is
        /// returned.
        /// </summary>
        private string DeletePasswordFromVault(string key, string version, bool physical)
        {
            string baseUrl;
            var keyVaultClient = GetKeyVaultClient(out baseUrl);
            try
            {
                if (physical)
                {
                    keyVaultClient.DeleteSecretAsync(baseUrl, key).Wait();
                    return null;
                }

                SecretIdentifier response = keyVaultClient.UpdateSecretAsync(baseUrl, key, version,
                    null,
                    new SecretAttributes(false, null, DateTime.UtcNow)).Result.SecretIdentifier;

                return response.Version;
            }
            finally
            {
                keyVaultClient?.Dispose();
            }
        }

        /// <summary>
        /// Vault settings are read on behalf of user 1. The returned client fetches a token on
        /// demand for whatever authority and resource the vault challenges with, using a
        /// client-credential grant. Each caller must dispose the client.
        /// </summary>
        private KeyVaultClient GetKeyVaultClient(out string baseUrl)
        {
            var keyVaultSettings = _userController.Value.GetUserSettingsBehalfOfUser(1, "AzureKeyVaultPolicy");
            var clientId = keyVaultSettings["ClientId"];
            var clientSecret = keyVaultSettings["ClientSecret"];
            baseUrl = keyVaultSettings["BaseUrl"];

            return new KeyVaultClient(async (string authority, string resource, string scope) =>
            {
                var authenticationContext = new AuthenticationContext(authority);
                var credential = new ClientCredential(clientId, clientSecret);
                var result = await authenticationContext.AcquireTokenAsync(resource, credential);
                return result.AccessToken;
            });
        }
        
        /// <summary>
        /// True only when ClientId, ClientSecret and BaseUrl are all non-empty. No connection to
        /// the vault is attempted here.
        /// </summary>
        private bool KeyVaultAvailable()
        {
            var keyVaultSettings = _userController.Value.GetUserSettingsBehalfOfUser(1, "AzureKeyVaultPolicy");
            var clientId = keyVaultSettings["ClientId"];
            var clientSecret = keyVaultSettings["ClientSecret"];
            var baseUrl = keyVaultSettings["BaseUrl"];

            return !clientId.IsNullOrEmpty() &&  !clientSecret.IsNullOrEmpty() && !baseUrl.IsNullOrEmpty();
        }

        #endregion

        /// <summary>
        /// Forwards straight to the provider without a task-manager task or password log entry.
        /// </summary>
        public void SetRequiresAuthorization(List<int> ids, bool required)
        {
            _dataProvider.Value.SetPasswordsRequiresAuthorization(ids, required);
        }
    }
}
