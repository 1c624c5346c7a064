/*
 * Reads and writes Active Directory user accounts using a sync login and password that are stored
 * outside the code. The on/off flag is kept in an HKLM registry value and the login and password
 * in the Windows credential store, and GetAdSyncSettingsInternal joins the two. The directory read
 * and write methods then split that login into domain and user name and bind a PrincipalContext to
 * the domain. GetAdUsersInternal maps every user found into an OrganizationUser for the portal.
 * SyncAdUserInternal and SyncAdUserPasswordInternal go the other way: they find one user by UPN,
 * change it, and commit the changes.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using CredentialManagement;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Desktop.Agent.Common.Helpers
{
    /// <summary>
    /// Помошник активной директории
    /// </summary>
    public class AdHelper
    {
        /// <summary>
        /// Тестирование доступа.
        /// </summary>
        /// <param name="login">Логин.</param>
        /// <param name="password">Пароль.</param>
        /// <param name="throw">Если ошибка - выбрасывать.</param>
        /// <returns>Результат / Ошибка.</returns>
        public static bool TestAccess(string login, string password, bool @throw = false)
        {
            // Only the login is logged, never the password.
            Log.For(typeof(AdHelper)).Info("TestAccess");

            try
            {
                Log.For(typeof(AdHelper)).Info($"Login: {login}");

                var domainName = GetDomainFromLogin(login);
                var username = GetUsernameFromLogin(login);

                // Binding with only a domain name uses the current process identity to reach the
                // domain. The given credentials are then checked separately by
                // ValidateCredentials.
                var context = new PrincipalContext(ContextType.Domain, domainName);
                return context.ValidateCredentials(username, password);
            }
            catch (Exception e)
            {
                // Any exception from creating the context or validating is logged here, for
                // example when the domain cannot be reached. With @throw false, a caller gets the
                // same false as for a wrong password and cannot tell the two apart.
                Log.For(typeof(AdHelper)).Error("TestAccess failed", e);
                if (@throw)
                {
                    // A bare throw rethrows the original exception with its stack trace.
                    throw;
                }

                return false;
            }
        }

        /// <summary>
        /// Активна ли синхронизация AD.
        /// </summary>
        /// <returns>True / False.</returns>
        public static bool IsAdSyncEnabledInternal()
        {
            var adSyncEnabled = (string)RegistryHelper.GetHklmKey("SYSTEM\\\\CurrentControlSet\\\\Services\\\\WebClient\\\\Parameters", "AdSyncEnabled");
            // The comparison is ordinal and case-sensitive, so only the exact text "True" enables
            // sync. A missing value reads as null and gives false.
            return adSyncEnabled == "True";
        }

        /// <summary>
        /// Получает настройки для доступали синхронизации AD.
        /// </summary>
        /// <returns>Настройки.</returns>
        public static AdSyncSettings GetAdSyncSettingsInternal()
        {
            // Credentials are read only when sync is enabled. A disabled result therefore has null
            // Login and Password, and the directory methods reject that with "Login or Password is
            // empty."
            var settings = new AdSyncSettings { IsEnabled = IsAdSyncEnabledInternal() };

            if (!settings.IsEnabled)
            {
                return settings;
            }

            Log.For(typeof(AdHelper)).Info("Get credentials for AD sync.");

            var credentialService = new CredentialService();
            // Username and Password stay null when no credential exists under this target name,
            // because of the null-conditional access below.
            var manageCredentials = credentialService.Get("SyteraAdSync");

            settings.Login = manageCredentials?.Username;
            settings.Password = manageCredentials?.Password;

            return settings;
        }

        /// <summary>
        /// Сохраняет настройки для доступали синхронизации AD.
        /// </summary>
        /// <param name="settings">Настройки.</param>
        public static void SaveAdSyncSettingsInternal(AdSyncSettings settings)
        {
            // The enabled flag is written before the credential store is touched. A failure later
            // in this method still leaves the new flag in place.
            RegistryHelper.SetHklmKey("SYSTEM\\\\CurrentControlSet\\\\Services\\\\WebClient\\\\Parameters", "AdSyncEnabled", settings.IsEnabled);

            Log.For(typeof(AdHelper)).Info("Check credentials for AD sync.");

            var credentialService = new CredentialService();

            // Any existing entry is deleted and a new one created instead of updated. This also
            // means that disabling sync removes the stored login and password.
            if (credentialService.Get("SyteraAdSync") != null)
            {
                Log.For(typeof(AdHelper)).Info("Credentials is exists for AD sync. Deleting...");
                credentialService.Delete("SyteraAdSync");
            }

            //Если отключили синхронизацию, то дальше ничего делать не нужно
            if (!settings.IsEnabled)
            {
                return;
            }

            Log.For(typeof(AdHelper)).Info("Create credentials for AD sync");
            // The entry is written as a generic credential under the same target name that
            // GetAdSyncSettingsInternal reads.
            credentialService.Create("SyteraAdSync", CredentialType.Generic, settings.Login, settings.Password);
        }

        /// <summary>
        /// Получить всех пользователей из активной директории.
        /// </summary>
        /// <returns>Список пользователей.</returns>
        public static OrganizationUser[] GetAdUsersInternal()
        {
            Log.For(typeof(AdHelper)).Info("GetAdUsers started.");

            try
            {
                var settings = GetAdSyncSettingsInternal();
                // The check runs before any directory call, so a disabled or half-configured sync
                // fails fast with a plain exception.
                if (string.IsNullOrEmpty(settings.Login) || string.IsNullOrEmpty(settings.Password))
                {
                    throw new Exception("Login or Password is empty.");
                }

                var users = new List<OrganizationUser>();
                var username = GetUsernameFromLogin(settings.Login);
                var domainName = GetDomainFromLogin(settings.Login);

                Log.For(typeof(AdHelper)).Info($"Search started for domain {domainName}.");
                // The context binds with the user-name part and the stored password. The domain
                // part chooses the domain to contact.
                using (var context = new PrincipalContext(ContextType.Domain, domainName, username, settings.Password))
                {
                    // A UserPrincipal with no properties set works as a query-by-example filter
                    // that matches every user object the bound account can see.
                    using (var searcher = new PrincipalSearcher(new UserPrincipal(context)))
                    {
                        foreach (Principal item in searcher.FindAll())
                        {
                            // GetUnderlyingObject exposes the raw DirectoryEntry, so GetUserData
                            // can read LDAP attributes that UserPrincipal does not map.
                            var orgUser = GetUserData((DirectoryEntry)item.GetUnderlyingObject(), domainName);
                            // Users without a UPN are skipped because UPN is the key that
                            // SyncAdUserInternal later uses to find a user again.
                            if (string.IsNullOrWhiteSpace(orgUser.UserPrincipalName))
                            {
                                Log.For(typeof(AdHelper)).Info($"Skip user with null UPN: {orgUser.DistinguishedName}.");
                                continue;
                            }

                            users.Add(orgUser);
                        }
                    }
                }

                Log.For(typeof(AdHelper)).Info($"{users.Count} objects found.");
                // When nothing matches, the result is an empty array, not null.
                return users.ToArray();
            }
            catch (Exception ex)
            {
                Log.For(typeof(AdHelper)).Error("Find users failed.", ex);
                //Тут не сообщение об ошибке перебрасывам, а все исключение. 
                throw;
            }
        }

        /// <summary>
        /// Получаем пользователя из AD по UPN (User Principal Name)
        /// </summary>
        /// <returns>Данные пользователя</returns>
        private static DirectoryEntry GetAdUserInternal(string upn)
        {
            Log.For(typeof(AdHelper)).Info("GetAdUserByUpn started.");

            try
            {
                var settings = GetAdSyncSettingsInternal();
                if (string.IsNullOrEmpty(settings.Login) || string.IsNullOrEmpty(settings.Password))
                {
                    throw new Exception("Login or Password is empty.");
                }

                var username = GetUsernameFromLogin(settings.Login);
                var domainName = GetDomainFromLogin(settings.Login);

                Log.For(typeof(AdHelper)).Info($"Search started for domain {domainName}.");
                using (var context = new PrincipalContext(ContextType.Domain, domainName, username, settings.Password))
                {
                    // Setting only UserPrincipalName makes the searcher match on that one
                    // attribute.
                    var up = new UserPrincipal(context) { UserPrincipalName = upn };

                    using (var searcher = new PrincipalSearcher(up))
                    {
                        // FindOne returns the first match or null. A null result is passed back to
                        // the caller, which treats it as "user not found" and not as an error.
                        var item = searcher.FindOne();
                        if (item == null)
                        {
                            Log.For(typeof(AdHelper)).Warn($"Upn {upn} not found.");
                            return null;
                        }

                        var user = (DirectoryEntry)item.GetUnderlyingObject();
                        Log.For(typeof(AdHelper)).Info($"Upn {upn} found.");
                        return user;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.For(typeof(AdHelper)).Error($"Find user with upn {upn} failed.", ex);
                //Тут не сообщение об ошибке перебрасывам, а все исключение. 
                throw;
            }
            finally
            {
                // This runs on every exit path, including the null return and the rethrow.
                Log.For(typeof(AdHelper)).Info("GetAdUserByUpn ended.");
            }
        }

        /// <summary>
        /// Получить из логина доменную часть.
        /// </summary>
        /// <param name="login">Логин.</param>
        /// <returns>Доменная часть.</returns>
        private static string GetDomainFromLogin(string login)
        {
            // With "@" the text after the last "@" is used; otherwise the text before the first
            // "\" or "/" is used. A bare login such as "jdoe" has neither, so it comes back whole
            // as the domain.
            return login.Contains("@") ? login.Split('@').Last() : login.Split('\\', '/').FirstOrDefault();
        }

        /// <summary>
        /// Получить из логина не доменную часть.
        /// </summary>
        /// <param name="login">Логин.</param>
        /// <returns>Личная часть.</returns>
        private static string GetUsernameFromLogin(string login)
        {
            // This mirrors GetDomainFromLogin: the text before the first "@", or after the last
            // "\" or "/". A bare "jdoe" is returned unchanged, so domain and user name come out
            // equal.
            return login.Contains("@") ? login.Split('@').FirstOrDefault() : login.Split('\\', '/').Last();
        }

        /// <summary>
        /// Получить данные пользователя.
        /// </summary>
        /// <param name="entry">Объект из активной директории.</param>
        /// <param name="domain">Домен.</param>
        /// <returns>Пользователь.</returns>
        private static OrganizationUser GetUserData(DirectoryEntry entry, string domain)
        {
            // AccountDisabled and IsAccountLocked are unboxed straight to bool. The UPN is read as
            // a string property and may be empty, which GetAdUsersInternal filters out.
            return new OrganizationUser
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
                UserPrincipalName = ActiveDirectoryUtils.GetADObjectStringProperty(entry, "userPrincipalName"),
                UserMustChangePassword = GetUserMustChangePassword(entry),
                PasswordNeverExpires = GetUserPasswordNeverExpires(entry)
            };
        }

        /// <summary>
        /// Синхронизировать данные пользователя из портала в AD.
        /// </summary>
        /// <param name="upn">Upn пользователя.</param>
        /// <param name="userData">Данные пользователя из портала.</param>
        public static void SyncAdUserInternal(string upn, OrganizationUser userData)
        {
            // Fields are copied from the portal user onto the directory entry, and the changes are
            // saved by one CommitChanges at the end.
            Log.For(typeof(AdHelper)).Info("Start SyncAdUserInternal");

            // This does a full settings read and a new domain bind. If the user is missing, the
            // method returns without writing anything.
            var user = GetAdUserInternal(upn);
            if (user == null)
            {
                Log.For(typeof(AdHelper)).Warn($"DirectoryEntry with Upn {upn} not found.");
                return;
            }

            ActiveDirectoryUtils.SetADObjectProperty(user, "givenName", userData.FirstName);
            ActiveDirectoryUtils.SetADObjectProperty(user, "sn", userData.LastName);
            ActiveDirectoryUtils.SetADObjectProperty(user, "displayName", userData.DisplayName);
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
            // Специально при синхронизации выводим состояние "Disabled" еще и в поле extensionAttribute2
            // для того, чтобы позволить администратору организации исключить пользователей, помеченных как отключенные
            ActiveDirectoryUtils.SetADObjectProperty(user, "extensionAttribute2", userData.Disabled ? "disabled" : null);
            // There are three cases. A null Manager clears the attribute. A Manager with a UPN is
            // resolved to that user's directory path. A Manager with an empty UPN leaves the
            // attribute as it was.
            if (userData.Manager == null)
            {
                ActiveDirectoryUtils.SetADObjectProperty(user, "manager", "");
            }
            else if (!string.IsNullOrEmpty(userData.Manager.UserPrincipalName))
            {
                // If the manager's UPN is not found, Path is null and the empty string is used.
                // That empty string is passed through RemoveADPrefix and written.
                var manager = GetAdUserInternal(userData.Manager.UserPrincipalName)?.Path ?? string.Empty;

                ActiveDirectoryUtils.SetADObjectProperty(user, "manager", ActiveDirectoryUtils.RemoveADPrefix(manager));
            }

            // The disabled state is always overwritten from the portal value.
            user.InvokeSet("AccountDisabled", userData.Disabled);
            // A lock is only ever cleared: an account is unlocked when the portal says unlocked
            // and the directory says locked. This method never sets a lock.
            if (!userData.Locked && (bool)user.InvokeGet("IsAccountLocked"))
            {
                user.InvokeSet("IsAccountLocked", userData.Locked);
            }

            // This only changes the cached UserAccountControl value. The CommitChanges below is
            // what saves it together with the other writes.
            SetUserPasswordNeverExpires(user, userData.PasswordNeverExpires);

            user.CommitChanges();

            Log.For(typeof(AdHelper)).Info("End SyncAdUserInternal");
        }

        /// <summary>
        /// Синхронизировать пароль пользователя из портала в AD.
        /// </summary>
        /// <param name="upn">Upn пользователя.</param>
        /// <param name="password">Пароль с портала.</param>
        public static void SyncAdUserPasswordInternal(string upn, string password)
        {
            Log.For(typeof(AdHelper)).Info("Start SyncAdUserPasswordInternal");

            // The lookup uses the stored sync credentials, so SetPassword runs with the rights of
            // that account.
            var user = GetAdUserInternal(upn);
            if (user == null)
            {
                Log.For(typeof(AdHelper)).Warn($"DirectoryEntry with Upn {upn} not found.");
                return;
            }

            // An empty or null password skips SetPassword, but CommitChanges below still runs on
            // the unchanged entry.
            if (!string.IsNullOrEmpty(password))
            {
                user.Invoke("SetPassword", password);
            }

            user.CommitChanges();

            Log.For(typeof(AdHelper)).Info("End SyncAdUserPasswordInternal");
        }

        /// <summary>
        /// Установка свойства пользователя "Пароль не устаревает" в AD.
        /// </summary>
        /// <param name="user">пользователь в AD</param>
        /// <param name="passwordNeverExpires">свойство</param>
        private static void SetUserPasswordNeverExpires(DirectoryEntry user, bool passwordNeverExpires)
        {
            // flags is read from the cached entry. The method returns without changes when the
            // property or its value is missing.
            int flags;

            if (user.Properties["UserAccountControl"] != null)
            {
                if (user.Properties["UserAccountControl"].Value != null)
                {
                    flags = (int)user.Properties["UserAccountControl"].Value;
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // 0x10000 is the UserAccountControl bit that this class treats as "password never
            // expires"; GetUserPasswordNeverExpires tests the same bit. Only that bit is changed.
            // For example, flags 0x200 gives 0x10200 when setting it, and 0x10200 gives 0x200 when
            // clearing it.
            if (passwordNeverExpires)
            {
                user.Properties["UserAccountControl"].Value = flags | 0x10000;
            }
            else
            {
                user.Properties["UserAccountControl"].Value = flags & ~0x10000;
            }
        }

        /// <summary>
        /// Получить данные менеджера пользователя.
        /// </summary>
        /// <param name="entry">Объект AD.</param>
        /// <param name="adAttribute">атрибут AD</param>
        /// <returns>Данные менеджера пользователя.</returns>
        private static OrganizationUser GetManager(DirectoryEntry entry, string adAttribute)
        {
            // The result stays null when the manager attribute is empty or the referenced object
            // cannot be found.
            OrganizationUser manager = null;
            string managerdn = ActiveDirectoryUtils.GetADObjectStringProperty(entry, adAttribute);

            if (!string.IsNullOrEmpty(managerdn))
            {
                // The stored DN gets the prefix added by AddADPrefix so it can be opened as a
                // directory object. SyncAdUserInternal applies RemoveADPrefix before writing a
                // path back.
                managerdn = ActiveDirectoryUtils.AddADPrefix(managerdn);

                if (ActiveDirectoryUtils.AdObjectExists(managerdn))
                {
                    // Only DisplayName, UPN and AccountName are filled in. SyncAdUserInternal uses
                    // the UPN to resolve the manager again.
                    DirectoryEntry deManager = ActiveDirectoryUtils.GetADObject(managerdn);
                    manager = new OrganizationUser();

                    manager.DisplayName = ActiveDirectoryUtils.GetADObjectStringProperty(deManager, "displayName");
                    // The UPN is read through ADSI InvokeGet and cast straight to string, unlike
                    // the other fields, which use GetADObjectStringProperty.
                    manager.UserPrincipalName = (string)deManager.InvokeGet("UserPrincipalName");
                    manager.AccountName = ActiveDirectoryUtils.GetADObjectStringProperty(deManager, "Name");
                }
                else
                {
                    Log.For(typeof(AdHelper)).Warn($"Path {managerdn} for Manager of user {entry.Path} not found, or you do not have access to the OU or object.");
                }
            }

            return manager;
        }

        /// <summary>
        /// Получить свойство пользователя "Сменить пароль при следующем входе в учетную запись" из AD.
        /// </summary>
        /// <param name="user">пользователь в AD</param>
        /// <returns>свойство</returns>
        private static bool GetUserMustChangePassword(DirectoryEntry user)
        {
            long pwdLastSetValue;

            // If pwdLastSet or its value is missing, the user is reported as not having to change
            // the password.
            if (user.Properties["pwdLastSet"] != null)
            {
                if (user.Properties["pwdLastSet"].Value != null)
                {
                    // pwdLastSet is returned as an ADSI large integer COM object, not a .NET long,
                    // so it goes through ConvertADSLargeIntegerToInt64.
                    pwdLastSetValue = ConvertADSLargeIntegerToInt64(user.Properties["pwdLastSet"].Value);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            int flags;

            if (user.Properties["UserAccountControl"] != null)
            {
                if (user.Properties["UserAccountControl"].Value != null)
                {
                    flags = (int)user.Properties["UserAccountControl"].Value;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // True only when pwdLastSet is zero and the never-expires bit is clear. For example,
            // pwdLastSet 0 with flags 0x10200 gives false.
            return pwdLastSetValue == 0 && (flags & 0x10000) == 0;
        }

        /// <summary>
        /// Получить свойство пользователя "Пароль не устаревает" из AD.
        /// </summary>
        /// <param name="user">пользователь в AD</param>
        /// <returns>свойство</returns>
        private static bool GetUserPasswordNeverExpires(DirectoryEntry user)
        {
            int flags;

            if (user.Properties["UserAccountControl"] != null)
            {
                if (user.Properties["UserAccountControl"].Value != null)
                {
                    flags = (int)user.Properties["UserAccountControl"].Value;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // The check is on the single 0x10000 bit. For example, flags 0x10200 gives true and
            // 0x200 gives false.
            return (flags & 0x10000) == 0x10000;
        }

        /// <summary>
        /// Reads the HighPart and LowPart properties by late binding, because the COM large-integer
        /// type is not referenced at compile time.
        /// </summary>
        private static long ConvertADSLargeIntegerToInt64(object adsLargeInteger)
        {
            int high = (int)adsLargeInteger.GetType().InvokeMember("HighPart", System.Reflection.BindingFlags.GetProperty, null, adsLargeInteger, null);
            int low = (int)adsLargeInteger.GetType().InvokeMember("LowPart", System.Reflection.BindingFlags.GetProperty, null, adsLargeInteger, null);
            // High is shifted into the upper 32 bits and low is added. For example, high 1 and low
            // 5 give 4294967296 + 5 = 4294967301.
            return ((long)(high) << 32) + low;
        }
    }
}
