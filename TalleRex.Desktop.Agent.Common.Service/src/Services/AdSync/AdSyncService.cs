/*
 * Synchronizes Active Directory users with the agent's server API, and also creates, updates,
 * deletes and sets passwords for AD users on request. Run reads the enabled flag and credentials
 * from DeviceSettings and enumerates the users under the container that holds the sync account. It
 * uploads them only when they differ from the last successfully uploaded set in _cacheUsers. The
 * outcome of the AD read is reported to the server on its own, deduplicated through
 * _cacheConnectResult. The write methods resolve that same container through GetAdminPath, find
 * the target by UPN, then set attributes and commit them.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Model;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using Newtonsoft.Json;

namespace TalleRex.Desktop.Agent.Common.Service.Services.AdSync
{
    public class AdSyncService : Singleton<AdSyncService>
    {
        /// <summary>
        /// Held by Run for the whole sync, so concurrent syncs cannot interleave their reads and
        /// writes of the two cache fields.
        /// </summary>
        private readonly object lockObj = new object();

        /// <summary>
        /// Last status successfully sent to UpdateDeviceSettingsAdLastLoginResult; null until the
        /// first upload succeeds.
        /// </summary>
        private ConnectResult _cacheConnectResult;
        /// <summary>
        /// Users from the last AdSync upload the server accepted; null until one succeeds.
        /// </summary>
        private AdSyncUser[] _cacheUsers;

        private AdSyncService() { }

        /// <summary>
        /// Returns true when the cache and the new list describe the same users. Matching is by
        /// UserPrincipalName, so order does not matter, and two null lists count as equal.
        /// </summary>
        private bool AreUsersSameInCache(AdSyncUser[] users)
        {
            var cacheUsers = _cacheUsers;

            if (cacheUsers == null)
            {
                return users == null;
            }

            if (users == null)
            {
                return false;
            }

            // With equal lengths, finding every new user in the cache means the sets match,
            // assuming UPNs are unique in each list.
            if (cacheUsers.Length != users.Length)
            {
                return false;
            }

            foreach (var user in users)
            {
                var cacheUser = cacheUsers.FirstOrDefault(o => o.UserPrincipalName == user.UserPrincipalName);

                if (cacheUser == null)
                {
                    return false;
                }

                // Any differing field forces a re-upload. For Manager only SamAccountName is
                // compared, so other changes to the manager object do not trigger a sync.
                if (user.FirstName != cacheUser.FirstName
                    || user.LastName != cacheUser.LastName
                    || user.DisplayName != cacheUser.DisplayName
                    || user.Initials != cacheUser.Initials
                    || user.JobTitle != cacheUser.JobTitle
                    || user.Company != cacheUser.Company
                    || user.Department != cacheUser.Department
                    || user.Office != cacheUser.Office
                    || user.BusinessPhone != cacheUser.BusinessPhone
                    || user.Fax != cacheUser.Fax
                    || user.HomePhone != cacheUser.HomePhone
                    || user.MobilePhone != cacheUser.MobilePhone
                    || user.Pager != cacheUser.Pager
                    || user.WebPage != cacheUser.WebPage
                    || user.Address != cacheUser.Address
                    || user.City != cacheUser.City
                    || user.State != cacheUser.State
                    || user.Zip != cacheUser.Zip
                    || user.Country != cacheUser.Country
                    || user.Notes != cacheUser.Notes
                    || user.ExternalEmail != cacheUser.ExternalEmail
                    || user.Disabled != cacheUser.Disabled
                    || user.Manager?.SamAccountName != cacheUser.Manager?.SamAccountName
                    || user.SamAccountName != cacheUser.SamAccountName
                    || user.DistinguishedName != cacheUser.DistinguishedName
                    || user.Locked != cacheUser.Locked
                    || user.UserPrincipalName != cacheUser.UserPrincipalName
                    || user.UserMustChangePassword != cacheUser.UserMustChangePassword
                    || user.PasswordNeverExpires != cacheUser.PasswordNeverExpires)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Called only after the server reports success, so a failed upload leaves the old cache
        /// and the next Run retries.
        /// </summary>
        private void SaveUsersToCache(AdSyncUser[] users)
        {
            _cacheUsers = users;
        }


        private void UpdateDeviceSettingsAdLastLoginResult(AgentAccessModel accessModel, bool result, string message)
        {
            // Skips the call when the same result and message were already delivered, so a steady
            // state does not send the server a request on every Run.
            if (_cacheConnectResult != null && _cacheConnectResult.Result == result && _cacheConnectResult.Message == message)
            {
                return;
            }

            try
            {
                var json = JsonConvert.SerializeObject(new { Result = result, Message = message });

                Singleton<SystemApiService>.Inst.UploadString(accessModel, accessModel.ApiUrl + @"/api/v2/setting/UpdateDeviceSettingsAdLastLoginResult", json);

                // The cache is updated only after UploadString returns. Failed reports are logged
                // and swallowed, and are retried on the next call.
                _cacheConnectResult = new ConnectResult() { Result = result, Message = message };
            }
            catch (Exception ex)
            {
                Log.Error(ex, "UpdateDeviceSettingsAdLastLoginResult error");
                TalleRex.Desktop.Agent.Common.Log.WriteWebException(Log, ex as System.Net.WebException);
            }
        }

        /// <summary>
        /// Public entry point for one sync pass. Errors while reading AD are reported to the server
        /// and swallowed, while errors during the upload are rethrown to the caller.
        /// </summary>
        public void Run(AgentAccessModel accessModel)
        {
            lock (lockObj)
            {
                RunInternal(accessModel);
            }
        }

        /// <summary>
        /// Order matters here. First the enabled check, then the AD read, then the status report,
        /// then the cache comparison, and only then the upload.
        /// </summary>
        private void RunInternal(AgentAccessModel accessModel)
        {
            AdSyncUser[] users;

            try
            {
                if (!IsAdSyncEnabled())
                {
                    Log.Info("AdSync is disabled. Stop sync.");
                    return;
                }

                Log.Info("AdSync is enabled.");

                users = GetAdUsers();

                // A successful read sends Result true with a null message. Together with the dedup
                // check, only the first success after a failure or after startup reaches the
                // server.
                UpdateDeviceSettingsAdLastLoginResult(accessModel, true, null);

                Log.Info("Users found.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "AdSync preparing failed. Please check Service.log for details.");

                // The exception message becomes the status text sent to the server, for example
                // "Login or Password is empty." when no credentials are stored.
                UpdateDeviceSettingsAdLastLoginResult(accessModel, false, ex.Message);

                return;
            }

            // Use cache
            if (AreUsersSameInCache(users))
            {
                Log.Info($"AdSync command: users are the same in cache. Length {users.Length}");

                return;
            }


            // Reached only when the AD list differs from the last accepted upload, or when nothing
            // has been accepted yet.
            var apiMethodUrl = accessModel.ApiUrl + @"/api/v2/device/AdSync";

            // ToArray hands the model a new array rather than the same instance that is later
            // stored in the cache.
            var adSyncModel = new AdSyncModel()
            {
                Users = users.ToArray()
            };

            Log.Info($"AdSync command: Url: {accessModel.ApiUrl}, adSyncModel.Users.Length {adSyncModel.Users.Length}");

            var json = JsonConvert.SerializeObject(adSyncModel);

            try
            {
                // The upload gets a seven-minute timeout, longer than the status call, because the
                // payload holds every enumerated user.
                var answerStr = Singleton<SystemApiService>.Inst.UploadString(accessModel, apiMethodUrl, json, TimeSpan.FromMinutes(7));

                var result = JsonConvert.DeserializeObject<AgentResult>(answerStr);

                // An answer that deserializes but has IsSuccess false is turned into an exception,
                // so it follows the same log-and-rethrow path as a transport failure and the cache
                // is left unchanged.
                if (!result.IsSuccess)
                {
                    throw new Exception(result.Error);
                }

                SaveUsersToCache(users);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "AdSync call failed.");

                TalleRex.Desktop.Agent.Common.Log.WriteWebException(Log, ex as System.Net.WebException);

                // WriteWebException receives null when the exception is not a WebException, for
                // example the one thrown for an unsuccessful result.
                throw;
            }

            Log.Info("AdSync executed successfully");
        }

        public bool TestAccess(string login, string password, bool @throw = false)
        {
            Log.Info("TestAccess");

            try
            {
                Log.Info("Login: " + login);

                var domain = GetDomainFromLogin(login);
                var uname = GetUsernameFromLogin(login);

                var principalContext = new PrincipalContext(ContextType.Domain, domain);

                return principalContext.ValidateCredentials(uname, password);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "TestAccess failed");

                if (@throw)
                {
                    throw;
                }

                return false;
            }
        }

        public bool IsAdSyncEnabled()
        {
            // An ordinal string match against "True". SaveAdSyncSettings writes bool.ToString(),
            // so its value round-trips, while a missing or differently cased value reads as false.
            return Singleton<DeviceSettings>.Inst[DeviceSettingKeys.AdSyncEnabled] == bool.TrueString;
        }

        public bool IsAdSyncLdaps()
        {
            return Singleton<DeviceSettings>.Inst[DeviceSettingKeys.AdLdapsEnabled] == bool.TrueString;
        }

        /// <summary>
        /// When sync is disabled, only IsEnabled is filled in and Login and Password stay null. Any
        /// later AD lookup through GetAdUser or GetAdUsers then fails with "Login or Password is
        /// empty."
        /// </summary>
        public AdSyncSettings GetAdSyncSettings()
        {
            var settings = new AdSyncSettings();

            settings.IsEnabled = IsAdSyncEnabled();

            if (!settings.IsEnabled)
            {
                return settings;
            }

            settings.IsLdapsEnabled = IsAdSyncLdaps();

            Log.Info("Get credentials for AD sync.");

            // Missing credentials leave Login and Password null rather than throwing; callers
            // check for empty values themselves.
            var credentials = DeviceSettingsHelper.GetCredentials(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.AdSyncCredentials);

            settings.Login = credentials?.Username;
            settings.Password = credentials?.Password;

            return settings;
        }

        /// <summary>
        /// Both flags are stored first. When sync is disabled, null credentials are passed to
        /// SetCredentials instead of the supplied login and password.
        /// </summary>
        public void SaveAdSyncSettings(AdSyncSettings settings)
        {
            Singleton<DeviceSettings>.Inst[DeviceSettingKeys.AdSyncEnabled] = settings.IsEnabled.ToString();
            Singleton<DeviceSettings>.Inst[DeviceSettingKeys.AdLdapsEnabled] = settings.IsLdapsEnabled.ToString();

            Log.Info("Check credentials for AD sync.");

            TalleRex.Desktop.Agent.Common.Model.CredentialModel cred = null;

            if (settings.IsEnabled)
            {
                cred = new TalleRex.Desktop.Agent.Common.Model.CredentialModel(settings.Login, settings.Password);
            }

            Log.Info("Create credentials for AD sync");

            DeviceSettingsHelper.SetCredentials(
                Singleton<DeviceSettings>.Inst,
                DeviceSettingKeys.AdSyncCredentials,
                cred
            );
        }

        /// <summary>
        /// Reads every user in the sync account's container and maps each into an AdSyncUser. Users
        /// without a UPN are skipped, and any failure is logged and rethrown.
        /// </summary>
        public AdSyncUser[] GetAdUsers()
        {
            Log.Info("GetAdUsers started.");

            try
            {
                var setting = GetAdSyncSettings();
                // Resolves the parent container of the sync account, which is then the search
                // base. Users outside it are not returned; with a null path the whole domain is
                // searched.
                var adminPath = GetAdminPath();

                if (string.IsNullOrEmpty(setting.Login) || string.IsNullOrEmpty(setting.Password))
                {
                    throw new Exception("Login or Password is empty.");
                }

                var users = new List<AdSyncUser>();

                var domain = GetDomainFromLogin(setting.Login);

                Log.Info($"Search started for domain {domain}.");

                // The context authenticates with the stored credentials and is scoped to adminPath
                // because filterOu is true.
                using (
                    var context = GetPrincipalContext(setting, true, adminPath)
                )
                using (
                    var searcher = new PrincipalSearcher(
                        new UserPrincipal(context)
                    )
                )
                {
                    // The empty UserPrincipal query matches every user object in the context's
                    // container.
                    foreach (var principal in searcher.FindAll())
                    {
                        // The raw DirectoryEntry is needed because GetUserData reads LDAP
                        // attributes and ADSI properties that UserPrincipal does not expose.
                        var entry = (DirectoryEntry)principal.GetUnderlyingObject();

                        var adUser = GetUserData(entry, domain);

                        // A blank UPN would break the cache comparison and the server-side
                        // matching, which both key on UPN, so such users are logged by DN and left
                        // out.
                        if (string.IsNullOrWhiteSpace(adUser.UserPrincipalName))
                        {
                            Log.Info($"Skip user with null UPN: {adUser.DistinguishedName}.");

                            continue;
                        }

                        users.Add(adUser);
                    }
                }

                Log.Info($"{users.Count} objects found.");

                return users.ToArray();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Find users failed.");

                throw;
            }
        }

        /// <summary>
        /// Builds a context for the domain in the login, authenticating as that login. When
        /// filterOu is true, adminPath becomes the container; a null adminPath has the same effect
        /// as filterOu false.
        /// </summary>
        private PrincipalContext GetPrincipalContext(
            AdSyncSettings settings, bool filterOu, string adminPath)
        {
            var domain = GetDomainFromLogin(settings.Login);

            // Without LDAPS, the channel is protected with Negotiate signing and sealing.
            var ctxOption = ContextOptions.Negotiate | ContextOptions.Signing | ContextOptions.Sealing;

            if (settings.IsLdapsEnabled)
            {
                // LDAPS replaces signing and sealing with SecureSocketLayer rather than adding to
                // them.
                ctxOption = ContextOptions.Negotiate | ContextOptions.SecureSocketLayer;
            }

            if (filterOu)
            {
                return new PrincipalContext(
                    ContextType.Domain,
                    domain, // domain
                    adminPath, // base OU
                    ctxOption, // context options
                    settings.Login, // Username
                    settings.Password  // Password
                );
            }
            else
            {
                return new PrincipalContext(
                    ContextType.Domain,
                    domain, // domain
                    null, // base OU
                    ctxOption, // context options
                    settings.Login, // Username
                    settings.Password  // Password
                );
            }
        }

        /// <summary>
        /// Finds a user's DirectoryEntry by UPN or by login, returning null when both search forms
        /// miss. It re-reads the settings and throws when credentials are empty, even if upn itself
        /// is valid.
        /// </summary>
        private DirectoryEntry GetAdUser(string upn, bool filterOu, string adminPath)
        {
            Log.Info("GetAdUserByUpn started.");

            try
            {
                var setting = GetAdSyncSettings();

                if (string.IsNullOrEmpty(setting.Login) || string.IsNullOrEmpty(setting.Password))
                {
                    throw new Exception("Login or Password is empty.");
                }

                Log.Info($"Search started for domain {GetDomainFromLogin(setting.Login)}.");

                using (
                    var context = GetPrincipalContext(setting, filterOu, adminPath)
                )
                {
                    // With no '@', the first search uses the wildcard form "svc@*" and the
                    // fallback tries the bare "svc". A UPN containing '@' is searched as-is both
                    // times.
                    return FindUserByUpn(upn, context, true) ?? FindUserByUpn(upn, context, false);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Find user with upn {upn} failed.");

                throw;
            }
            finally
            {
                Log.Info("GetAdUserByUpn ended.");
            }
        }

        /// <summary>
        /// Runs one UPN search and returns the first match, or null. Input "DOM\svc" becomes
        /// "svc@*" when addAtSign is true and "svc" when it is false.
        /// </summary>
        private DirectoryEntry FindUserByUpn(string upn, PrincipalContext context, bool addAtSign)
        {
            var userPrincipal = new UserPrincipal(context) { UserPrincipalName = upn.Contains("@") ? upn : (upn.Split(new[] { '\\' }).Last() + (addAtSign ? "@*" : "")) };

            using (
                var searcher = new PrincipalSearcher(userPrincipal)
            )
            {
                // FindOne returns only the first hit, so a wildcard matching several users yields
                // whichever one the directory returns first.
                var principal = searcher.FindOne();

                if (principal == null)
                {
                    Log.Warn($"Upn {userPrincipal.UserPrincipalName} not found.");

                    return null;
                }

                var userDirectoryEntry = (DirectoryEntry)principal.GetUnderlyingObject();

                Log.Info($"Upn {upn} found. Path: {userDirectoryEntry?.Path}");

                return userDirectoryEntry;
            }
        }

        /// <summary>
        /// Splits on '@' when present, otherwise on '\' or '/'. A login without any of these comes
        /// back unchanged as the domain.
        /// </summary>
        private string GetDomainFromLogin(string login)
        {
            // For example, DOMAIN\user
            if (!login.Contains("@"))
            {
                return login.Split(new[] { '\\', '/' }).FirstOrDefault();
            }

            // For example, user@DOMAIN.LOCAL
            return login.Split(new[] { '@' }).LastOrDefault();
        }

        /// <summary>
        /// The mirror of GetDomainFromLogin. A login without a separator comes back unchanged as
        /// the user name.
        /// </summary>
        private string GetUsernameFromLogin(string login)
        {
            // For example, DOMAIN\user
            if (!login.Contains("@"))
            {
                return login.Split(new[] { '\\', '/' }).LastOrDefault();
            }

            // For example, user@DOMAIN.LOCAL
            return login.Split(new[] { '@' }).FirstOrDefault();
        }

        /// <summary>
        /// Maps LDAP attributes to AdSyncUser fields, mostly through GetADObjectStringProperty.
        /// Disabled, Locked and UserPrincipalName come from ADSI properties via InvokeGet instead,
        /// and Manager costs an extra lookup per user. The domain argument is not read.
        /// </summary>
        private TalleRex.EnterpriseServer.Base.WindowsAgent.Base.AdSyncUser GetUserData(DirectoryEntry entry, string domain)
        {
            return new TalleRex.EnterpriseServer.Base.WindowsAgent.Base.AdSyncUser()
            {
                FirstName = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "givenName"),
                LastName = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "sn"),
                DisplayName = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "displayName"),
                Initials = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "initials"),
                JobTitle = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "title"),
                Company = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "company"),
                Department = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "department"),
                Office = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "physicalDeliveryOfficeName"),
                BusinessPhone = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "telephoneNumber"),
                Fax = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "facsimileTelephoneNumber"),
                HomePhone = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "homePhone"),
                MobilePhone = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "mobile"),
                Pager = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "pager"),
                WebPage = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "wWWHomePage"),
                Address = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "streetAddress"),
                City = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "l"),
                State = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "st"),
                Zip = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "postalCode"),
                Country = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "c"),
                Notes = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "info"),
                ExternalEmail = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "mail"),
                Disabled = (bool)entry.InvokeGet("AccountDisabled"),
                Manager = GetManager(entry, "manager"),
                SamAccountName = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "sAMAccountName"),
                DistinguishedName = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "distinguishedName"),
                Locked = (bool)entry.InvokeGet("IsAccountLocked"),

                UserPrincipalName = (string)entry.InvokeGet("UserPrincipalName"),
                UserMustChangePassword = GetUserMustChangePassword(entry),
                PasswordNeverExpires = GetUserPasswordNeverExpires(entry)
            };
        }

        /// <summary>
        /// Builds the settings object used by ActiveDirectoryUtils from the stored login, splitting
        /// it into bare user name and root domain, with AuthenticationTypes.None and SSL following
        /// the LDAPS flag.
        /// </summary>
        private ActiveDirectoryUtilsSettings GetAdSettings()
        {
            var setting = GetAdSyncSettings();

            var username = GetUsernameFromLogin(setting.Login);
            var domain = GetDomainFromLogin(setting.Login);

            return new ActiveDirectoryUtilsSettings
            {
                ADEnabled = true,
                ADSslEnabled = setting.IsLdapsEnabled,
                ADAuthenticationType = AuthenticationTypes.None,
                ADRootDomain = domain,
                ADUsername = username,
                ADPassword = setting.Password
            };
        }

        private string GetAdminPath()
        {
            var adUser = GetAdUser(GetAdSyncSettings().Login, false, null);

            // When the path has no ",OU=" or ",CN=" after its first segment, null is returned, so
            // searches and creation fall back to the domain default.
            if (
                !adUser.Path.Contains(",OU=")
                && !adUser.Path.Contains(",CN=")
                )
            {
                return null;
            }

            return string.Join(",", adUser.Path.Split(',').Skip(1));
        }

        /// <summary>
        /// Creates the user in the admin container when no match is found, then always applies
        /// userData through SyncAdUser, so an existing user is updated instead of duplicated.
        /// </summary>
        public void CreateAdUser(string upn, AdSyncUser userData, string password)
        {
            Log.Info("Start CreateAdUser");

            var adminPath = GetAdminPath();

            Log.Info("AdminPath " + adminPath);

            if (GetAdUser(upn, true, adminPath) == null)
            {
                Log.Info($"DirectoryEntry with Upn {upn} not found.");

                var adSettings = GetAdSettings();
                var ad = new ActiveDirectoryUtils(adSettings, null);
                
                // CreateUser gets a full LDAP path built from adminPath, or null when there is
                // none.
                string createUserPath = adminPath != null ? "LDAP://" + adminPath : null;

                Log.Info($"Creating user (CN: {userData.DisplayName}): AdminPath {adminPath}, {adSettings.ADRootDomain}, {adSettings.ADAuthenticationType}, {adSettings.ADUsername}, {!string.IsNullOrEmpty(adSettings.ADPassword)}, {adSettings.ADSslEnabled}.");

                try
                {
                    // The first attempt passes DisplayName as the last argument. If it throws, it
                    // is retried once with the upn in that position, and a second failure
                    // propagates before SyncAdUser runs.
                    ad.CreateUser(createUserPath, upn, upn.Split('@').First(), userData.DisplayName, password, true, true, userData.DisplayName);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"CreateUser {upn} {userData.DisplayName}");

                    ad.CreateUser(createUserPath, upn, upn.Split('@').First(), userData.DisplayName, password, true, true, upn);
                }

            }

            // Runs for both new and existing users and looks the user up again, so newly created
            // accounts get all remaining attributes.
            SyncAdUser(upn, userData, adminPath);

            Log.Info("Stop CreateAdUser");
        }

        /// <summary>
        /// Removes the matched user together with any child objects; a missing user is only logged.
        /// userData is not read.
        /// </summary>
        public void DeleteAdUser(string upn, AdSyncUser userData)
        {
            Log.Info("Start DeleteAdUser");

            var adminPath = GetAdminPath();

            var user = GetAdUser(upn, true, adminPath);

            if (user == null)
            {
                Log.Warn($"DirectoryEntry with Upn {upn} not found.");

                return;
            }

            user.DeleteTree();

            user.CommitChanges();

            Log.Info("Stop DeleteAdUser");
        }

        /// <summary>
        /// Public overload that resolves the admin container itself. CreateAdUser calls the private
        /// overload with the path it already has, which saves a second lookup.
        /// </summary>
        public void SyncAdUser(string upn, AdSyncUser userData)
        {
            var adminPath = GetAdminPath();

            SyncAdUser(upn, userData, adminPath);
        }

        /// <summary>
        /// Writes userData onto the matched AD user and commits once at the end. Properties set
        /// before a later exception stay uncommitted.
        /// </summary>
        private void SyncAdUser(string upn, AdSyncUser userData, string adminPath)
        {
            Log.Info("Start SyncAdUser");

            var user = GetAdUser(upn, true, adminPath);

            if (user == null)
            {
                Log.Warn($"DirectoryEntry with Upn {upn} not found.");

                return;
            }

            // Some Attributes : https://helpcenter.gsx.com/hc/en-us/articles/204651929-AD-Attributes-Referenced-by-Active-Directory-Utilities
            ActiveDirectoryUtils.SetADObjectProperty(user, "givenName", userData.FirstName);
            ActiveDirectoryUtils.SetADObjectProperty(user, "sn", userData.LastName);
            ActiveDirectoryUtils.SetADObjectProperty(user, "displayName", userData.DisplayName);
            // A failed rename is logged and ignored, so the attribute updates and the commit still
            // proceed.
            try
            {
                var newName = "CN=" + userData.DisplayName;

                Log.Info("SyncAdUser Checking need for renaming ('" + user.Name + "' to '" + newName + "')");

                // user.Name holds the relative name with its "CN=" prefix, so comparing against
                // "CN=" plus the display name avoids a rename when nothing changed.
                if (user.Name != newName)
                {
                    Log.Info("SyncAdUser renaming");
                    user.Rename(newName);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SyncAdUser rename");
            }

            ActiveDirectoryUtils.SetADObjectProperty(user, "initials", userData.Initials);
            ActiveDirectoryUtils.SetADObjectProperty(user, "title", userData.JobTitle);
            ActiveDirectoryUtils.SetADObjectProperty(user, "company", userData.Company);
            ActiveDirectoryUtils.SetADObjectProperty(user, "department", userData.Department);
            ActiveDirectoryUtils.SetADObjectProperty(user, "physicalDeliveryOfficeName", userData.Office);
            ActiveDirectoryUtils.SetADObjectProperty(user, "telephoneNumber", userData.BusinessPhone);
            ActiveDirectoryUtils.SetADObjectProperty(user, "facsimileTelephoneNumber", userData.Fax);
            ActiveDirectoryUtils.SetADObjectProperty(user, "homePhone", userData.HomePhone);
            ActiveDirectoryUtils.SetADObjectProperty(user, "mobile", userData.MobilePhone);
            ActiveDirectoryUtils.SetADObjectProperty(user, "pager", userData.Pager);
            ActiveDirectoryUtils.SetADObjectProperty(user, "wWWHomePage", userData.WebPage);
            ActiveDirectoryUtils.SetADObjectProperty(user, "streetAddress", userData.Address);
            ActiveDirectoryUtils.SetADObjectProperty(user, "l", userData.City);
            ActiveDirectoryUtils.SetADObjectProperty(user, "st", userData.State);
            ActiveDirectoryUtils.SetADObjectProperty(user, "postalCode", userData.Zip);
            ActiveDirectoryUtils.SetADObjectProperty(user, "c", userData.Country);
            ActiveDirectoryUtils.SetADObjectProperty(user, "info", userData.Notes);
            ActiveDirectoryUtils.SetADObjectProperty(user, "mail", userData.ExternalEmail);
            // The UPN attribute is always overwritten with the upn argument, not with
            // userData.UserPrincipalName.
            ActiveDirectoryUtils.SetADObjectProperty(user, "UserPrincipalName", upn);

            // A null manager clears the attribute. A manager whose UPN is empty leaves the
            // attribute untouched. A manager that cannot be found is written with an empty path
            // passed through RemoveADPrefix.
            if (userData.Manager == null)
            {
                ActiveDirectoryUtils.SetADObjectProperty(user, "manager", "");
            }
            else if (!string.IsNullOrEmpty(userData.Manager.UserPrincipalName))
            {
                // The manager is searched in the same admin container as the user, so a manager
                // stored elsewhere is not found.
                var managerEntry = GetAdUser(userData.Manager.UserPrincipalName, true, adminPath);
                var managerPath = managerEntry?.Path ?? string.Empty;

                ActiveDirectoryUtils.SetADObjectProperty(user, "manager", ActiveDirectoryUtils.RemoveADPrefix(managerPath));
            }

            // The Disabled value from userData is always applied.
            user.InvokeSet("AccountDisabled", userData.Disabled);

            // Only unlocking is applied: a locked account is unlocked when userData.Locked is
            // false, and a true Locked value never locks an account.
            if (userData.Locked == false && (bool)user.InvokeGet("IsAccountLocked"))
            {
                user.InvokeSet("IsAccountLocked", userData.Locked);
            }

            // Runs before CommitChanges, so the UserAccountControl change is written in the same
            // commit as the other attributes.
            SetUserPasswordNeverExpires(user, userData.PasswordNeverExpires);
            
            // Job done, commit it.
            user.CommitChanges();

            Log.Info("End SyncAdUser");
        }

        /// <summary>
        /// Sets a new password when one is given. An empty or null password skips SetPassword but
        /// still commits the entry.
        /// </summary>
        public void SyncAdUserPassword(string upn, string password)
        {
            Log.Info("Start SyncAdUserPassword");

            var adminPath = GetAdminPath();

            var user = GetAdUser(upn, true, adminPath);

            if (user == null)
            {
                Log.Warn($"DirectoryEntry with Upn {upn} not found.");

                return;
            }

            if (!string.IsNullOrEmpty(password))
            {
                user.Invoke("SetPassword", password);
            }

            user.CommitChanges();

            Log.Info("End SyncAdUserPassword");
        }

        /// <summary>
        /// Sets or clears bit 0x10000 of UserAccountControl in the property cache; the caller
        /// commits. With no UserAccountControl value nothing changes.
        /// </summary>
        private void SetUserPasswordNeverExpires(DirectoryEntry user, bool passwordNeverExpires)
        {
            int flags;

            if (user.Properties["UserAccountControl"] != null && user.Properties["UserAccountControl"].Value != null)
            {
                flags = (int)user.Properties["UserAccountControl"].Value;
            }
            else
            {
                return;
            }

            if (passwordNeverExpires)
            {
                // For example, 514 (0x202) becomes 66050 (0x10202).
                user.Properties["UserAccountControl"].Value = flags | 0x10000;
            }
            else
            {
                // For example, 66050 (0x10202) goes back to 514 (0x202); the other bits are left
                // as they are.
                user.Properties["UserAccountControl"].Value = flags & ~0x10000;
            }
        }

        /// <summary>
        /// Resolves the manager attribute, which holds a DN, into a partial AdSyncUser with only
        /// display name, UPN, name and SAM account name filled in. Returns null when the attribute
        /// is empty or the object cannot be found.
        /// </summary>
        private AdSyncUser GetManager(DirectoryEntry entry, string adAttribute)
        {
            AdSyncUser user = null;

            var managerPath = ActiveDirectoryUtils.GetADObjectStringProperty(entry, adAttribute);

            if (!string.IsNullOrEmpty(managerPath))
            {
                managerPath = ActiveDirectoryUtils.AddADPrefix(managerPath, null);

                // GetAdSettings re-reads the stored settings, so each user with a manager costs a
                // settings read, a new ActiveDirectoryUtils instance and an extra directory
                // lookup.
                var ad = new ActiveDirectoryUtils(GetAdSettings(), null);

                if (ad.AdObjectExists(managerPath))
                {
                    var managerEntry = ad.GetADObject(managerPath);

                    user = new AdSyncUser();
                    user.DisplayName = ActiveDirectoryUtils.GetADObjectStringProperty(managerEntry, "displayName");
                    user.UserPrincipalName = (string)managerEntry.InvokeGet("UserPrincipalName");
                    user.AccountName = ActiveDirectoryUtils.GetADObjectStringProperty(managerEntry, "Name");
                    user.SamAccountName = ActiveDirectoryUtils.GetADObjectStringProperty(managerEntry, "sAMAccountName");
                }
                else
                {
                    Log.Warn($"Path {managerPath} for Manager of user {entry.Path} not found, or you do not have access to the OU or object.");
                }
            }

            return user;
        }

        /// <summary>
        /// Returns true only when pwdLastSet converts to zero and bit 0x10000 of UserAccountControl
        /// is clear. A missing value for either property gives false.
        /// </summary>
        private bool GetUserMustChangePassword(DirectoryEntry user)
        {
            long pwdLastSetValue;
            if (user.Properties["pwdLastSet"] != null && user.Properties["pwdLastSet"].Value != null)
            {
                pwdLastSetValue = ConvertADSLargeIntegerToInt64(user.Properties["pwdLastSet"].Value);
            }
            else
            {
                return false;
            }

            int flags;
            if (user.Properties["UserAccountControl"] != null && user.Properties["UserAccountControl"].Value != null)
            {
                flags = (int)user.Properties["UserAccountControl"].Value;
            }
            else
            {
                return false;
            }

            // to make sure, but maybe only last expr is enought
            return (pwdLastSetValue == 0 && ((flags & 0x10000) == 0));
        }

        /// <summary>
        /// Reports whether bit 0x10000 of UserAccountControl is set, the same bit
        /// SetUserPasswordNeverExpires writes. A missing value gives false.
        /// </summary>
        private bool GetUserPasswordNeverExpires(DirectoryEntry user)
        {
            int flags;
            if (user.Properties["UserAccountControl"] != null && user.Properties["UserAccountControl"].Value != null)
            {
                flags = (int)user.Properties["UserAccountControl"].Value;
            }
            else
            {
                return false;
            }

            return ((flags & 0x10000) == 0x10000);
        }

        /// <summary>
        /// Reads HighPart and LowPart through reflection and combines them as high times 2^32 plus
        /// low. For example, HighPart 1 and LowPart 5 give 4294967301.
        /// </summary>
        private long ConvertADSLargeIntegerToInt64(object adsLargeInteger)
        {
            int highPart = (int)adsLargeInteger.GetType().InvokeMember("HighPart", System.Reflection.BindingFlags.GetProperty, null, adsLargeInteger, null);
            int lowPart = (int)adsLargeInteger.GetType().InvokeMember("LowPart", System.Reflection.BindingFlags.GetProperty, null, adsLargeInteger, null);

            return (long)highPart * 0x100000000 + (long)lowPart;
        }

        /// <summary>
        /// The last status pair delivered to the server, compared field by field to skip repeated
        /// reports.
        /// </summary>
        private class ConnectResult
        {
            public string Message { get; set; }
            public bool Result { get; set; }
        }
    }
}
