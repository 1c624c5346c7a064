/*
 * Routes Microsoft Online (Office 365 / Azure AD) operations for a hosted organization to the
 * MicrosoftOnlineServices instance bound to that organization's package. Most methods follow one
 * path: load the Organization by item id, resolve the service through
 * GetMosServiceId(org.PackageId), read the organization's stored O365 settings, then delegate to
 * the service. Many methods run inside a TaskManager result task, which is closed in a finally
 * block. Several calls are wrapped in repeat-with-delay loops because the remote tenant may not
 * reflect a change at once. ChangeTenantAzureAdmin chains CreateUserInAAD and
 * SetO365CustomerPassword, so their order and the shared settings record matter there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Helpers;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;
using TalleRex.EnterpriseServer.Code.ServiceLevels;
using TalleRex.EnterpriseServer.Code.StorageSpaces;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.StorageSpaces;
using Aspose.Email;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController
    {
        private const string ENGLISH_LOCALE = "en-US";
        private const int PAST_DAYS = 7;

        private static readonly object LockObject;

        #region static constructor

        /// <summary>
        /// Loads the Aspose.Email license from a resource embedded in this assembly once, when the
        /// type is first used. Any exception is swallowed so that a missing or unreadable license
        /// does not raise a TypeInitializationException, which would make every member of this
        /// controller unusable.
        /// </summary>
        static MicrosoftOnlineServicesController()
        {
            LockObject = new object();
            Assembly assembly = Assembly.GetExecutingAssembly();
            var resourceName = "TalleRex.EnterpriseServer.Code.Aspose.Email.lic";
            try
            {
                using (var str = assembly.GetManifestResourceStream(resourceName))
                {
                    // GetManifestResourceStream returns null when no resource has that name, so
                    // without the file the license step is skipped.
                    if (str != null)
                    {
                        var l = new License();
                        l.SetLicense(str);
                    }
                }
            }
            catch (Exception)
            {}
        }

        #endregion

        #region Partner Center

        /// <summary>
        /// Reads the partner type from the Azure policy parameters built for the id of the user
        /// that MicrosoftOnlineServiceUtils.GetUser returns for userId.
        /// </summary>
        public static CloudSolutionPartnerType GetCloudSolutionPartnerType(int userId)
        {
            var data = new AzurePolicyParameters(MicrosoftOnlineServiceUtils.GetUser(userId).Id);
            return data.PartnerType;
        }

        #endregion

        /// <summary>
        /// Asks the package's service whether a customer with the given tenant id exists. An
        /// unknown organization yields a failed result. A thrown exception is recorded on a result
        /// that was created with IsSuccess = true and is returned that way.
        /// </summary>
        public static BoolResult O365CustomerExist(int itemId, Guid tenantId)
        {
            BoolResult result = new BoolResult {IsSuccess = true};

            Organization org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                result.IsSuccess = false;
                result.AddError("", new NullReferenceException("Organization not found"));
                return result;
            }

            try
            {
                MicrosoftOnlineServices mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                return mos.CustomerExist(tenantId);
            }
            catch (Exception ex)
            {
                result.AddError("", ex);
            }

            return result;
        }

        /// <summary>
        /// Checks whether delegated admin access is allowed for the tenant, with the same
        /// organization lookup and error handling as O365CustomerExist.
        /// </summary>
        public static BoolResult IsAllowedDelegateAccessForCustomer(int itemId, Guid tenantId)
        {
            BoolResult result = new BoolResult { IsSuccess = true };

            Organization org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                result.IsSuccess = false;
                result.AddError("", new NullReferenceException("Organization not found"));
                return result;
            }

            try
            {
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                var boolResult = new BoolResult();
                // The call runs through Utils.RepeatingRunAttempts with 5 and 30*1000 = 30,000.
                // The lambda overwrites boolResult on every run, so the outcome of the last run is
                // what the method returns.
                Utils.RepeatingRunAttempts(5, 30*1000, () => { boolResult = mos.IsAllowedDelegateAccessForCustomer(tenantId); });

                return boolResult;
            }
            catch (Exception ex)
            {
                result.AddError("", ex);
            }

            return result;
        }

        /// <summary>
        /// Wraps the tenant's profile in a ProfileResult. Exceptions are added as errors rather
        /// than thrown.
        /// </summary>
        public static ProfileResult O365GetProfileByTenantId(int itemId, Guid tenantId)
        {
            ProfileResult result = new ProfileResult { IsSuccess = true };

            Organization org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                result.IsSuccess = false;
                result.AddError("", new NullReferenceException("Organization not found"));
                return result;
            }

            try
            {
                MicrosoftOnlineServices mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                result.Value = mos.GetProfileByTenantId(tenantId);
            }
            catch (Exception ex)
            {
                result.AddError("", ex);
            }

            return result;
        }

        /// <summary>
        /// Creates a new Office 365 customer through the package's service and logs the request
        /// profile as a task parameter.
        /// </summary>
        public static O365CustomerCreateResult O365CreateCustomer(int itemId, O365CreateCustomer profile)
        {
            var result = TaskManager.StartResultTask<O365CustomerCreateResult>("MICROSOFT_ONLINE_SERVICES", "O365_CREATE_CUSTOMER");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // The password is swapped for "***" only while the profile is serialized for the
                // task log, then put back so that CreateCustomer still receives the real value.
                // Moving the serialization after the restore would write the password into the
                // log.
                var profilePassword = profile.Password;
                profile.Password = "***";
                var prfile = JsonConvert.SerializeObject(profile, Formatting.None);
                profile.Password = profilePassword;
                TaskManager.WriteParameter("profile", prfile);

                MicrosoftOnlineServices mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                return mos.CreateCustomer(profile);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_O365_CREATE_CUSTOMER", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                // Closes the task started above. The result object is attached only when it
                // reports failure.
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Updates the tenant's profile through the package's service, inside a logged task that
        /// follows the same open/complete pattern as O365CreateCustomer.
        /// </summary>
        public static ResultObject O365UpdateProfile(int itemId, Guid tenantId, O365Profile profile)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "O365_UPDATE_PROFILE");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                MicrosoftOnlineServices mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                return mos.UpdateProfile(tenantId, profile);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_O365_UPDATE_PROFILE", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the password of the tenant admin account recorded in the organization's O365
        /// settings. It then stores the password encrypted in those settings and, for an
        /// organization user with auto-renew enabled, records it with PasswordsController. If upn
        /// is not the stored admin user name (ignoring case), the service is never called and the
        /// task's initial result is returned.
        /// </summary>
        public static ResultObject SetO365CustomerPassword(int itemId, string upn, string password, string azureObjectId, bool isNewCustomer = true)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_O365_CUSTOMER_PASSWORD");
            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                TaskManager.WriteParameter("itemId", itemId);
                TaskManager.WriteParameter("upn", upn);

                var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                if (string.Equals(settings.Username, upn, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Makes up to 10 attempts: the do/while exits when ++attemts reaches 10. There
                    // is a 10-second sleep after every failed attempt, including the last, so a
                    // call that always fails takes at least 100 seconds.
                    var attemts = 0;
                    do
                    {
                        try
                        {
                            result = mos.SetO365UserPassword(settings, upn, password, azureObjectId);
                            if (result.IsSuccess)
                            {
                                TaskManager.Write("SetO365UserPassword success");
                                break;
                            }
                            else
                            {
                                // A failed result is turned into an exception so that the success
                                // path and the thrown-exception path share the same warning, sleep
                                // and retry handling below.
                                throw new Exception($"SetO365UserPassword. UserPrincipalName: {upn}; Error: {result.ErrorCodes[0]}");
                            }
                        }
                        catch (Exception ex)
                        {
                            result.IsSuccess = false;
                            TaskManager.WriteWarning(ex.Message);
                            // For an existing customer (isNewCustomer false), "User Not Found" is
                            // final and stops the loop at once. For a new customer it is retried,
                            // since a just-created account may not be visible yet.
                            if (ex.Message.Contains("User Not Found") && !isNewCustomer)
                            {
                                result.AddError("User Not Found", ex);
                                break;
                            }
                            System.Threading.Thread.Sleep(10000);
                        }
                    } while (++attemts < 10);

                    // The settings and the renewed-password record are written only after the
                    // remote change succeeded, so the stored password is never ahead of the
                    // tenant.
                    if (result.IsSuccess)
                    {
                        settings.Password = CryptoUtils.Encrypt(password);
                        OrganizationController.UpdateOrganizationO365Settings(itemId, settings);

                        var account = ExchangeServerController.GetAccountByAccountName(upn);
                        // GetAccountByAccountName returns null when the admin is not an Exchange
                        // account of this system; then only the O365 settings are updated.
                        if (account != null) // org user
                        {
                            var user = OrganizationController.GetAccount(itemId, account.AccountId, true);
                            if (user.AutoRenewPassword)
                            {
                                var pkg = PackageController.GetPackage(org.PackageId);

                                PasswordsController.AddOrUpdateRenewedUserPassword(user, password, pkg.UserId);
                            }
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_CUSTOMER_PASSWORD", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Sets or clears "password never expires" on the tenant admin named in the stored O365
        /// settings. The service's result replaces the task result and decides how the task is
        /// completed.
        /// </summary>
        public static ResultObject SetO365CustomerPasswordNeverExpires(int itemId, bool passwordNeverExpires)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_O365_CUSTOMER_PASSWORD_AS_EXPIRED");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId, false);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                result = mos.SetO365UserPasswordNeverExpire(settings.Username, settings, passwordNeverExpires);
                
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_CUSTOMER_PASSWORD_AS_EXPIRED", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        private static bool IsGeneralTenantAdmin(string upn)
        {
            return upn.StartsWith("admin@", StringComparison.InvariantCultureIgnoreCase) &&
                upn.EndsWith("onmicrosoft.com", StringComparison.InvariantCultureIgnoreCase);
        }


        /// <summary>
        /// Makes upn the organization's tenant admin. It finds or creates the Azure AD user, then
        /// either renames a generic admin@…onmicrosoft.com account to upn or adds upn to the org
        /// admin list, ensures the OData service principal, saves upn as the stored admin name and
        /// finally sets its password. Each remote step is wrapped in repeated attempts.
        /// </summary>
        public static ResultObject ChangeTenantAzureAdmin(int itemId, string upn, string password)
        {

            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CHANGE_AZURE_ADMIN");
            try
            {              

                Organization org = OrganizationController.GetOrganization(itemId, false);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                TaskManager.WriteParameter("itemId", itemId);
                TaskManager.WriteParameter("upn", upn);

                var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                OrganizationUser user = null;
                // Looks for the user among the organization's mailboxes using
                // MicrosoftOnlineServiceUtils.RepeatingRunAttempts with 10 and 10*1000. The lambda
                // leaves user null when nothing is found.
                MicrosoftOnlineServiceUtils.RepeatingRunAttempts(10, 10*1000, () =>
                {
                    user = GetOrganizationAdminUserFromMailboxes(itemId, upn);
                });

                string adminObjectId = user?.AzureObjectId;
                // With no existing mailbox user, the admin is created in Azure AD with a password
                // that never expires. Its object id is used further down for the service
                // principal.
                if (user == null)
                {
                    var createInAD = CreateUserInAAD(itemId, upn, true);
                    adminObjectId = createInAD.AzureObjectId;
                    if (!createInAD.Result.IsSuccess)
                    {
                        // Joins the error codes with a leading separator; for codes ["A", "B"] the
                        // logged text is ", A, B".
                        TaskManager.WriteError(createInAD.Result.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1) ?? "");
                        result.AddError("USER_IS_NOT_EXISTS", new ApplicationException(" User was not created in Azure AD"));
                        return result;
                    }
                }


                // The body throws when the admin change fails, which hands control back to the
                // repeat helper (arguments 10 and 5*1000). When no admin name is stored yet, the
                // body does nothing and no remote change is made.
                MicrosoftOnlineServiceUtils.RepeatingRunAttempts(10, 5*1000, () =>
                {
                    var settingsCheck = settings.Username;
                    if (!string.IsNullOrEmpty(settingsCheck))
                    {
                        ResultObject adminRes;
                        if (IsGeneralTenantAdmin(settingsCheck))
                        {
                            // A generic tenant admin is renamed in place to upn. Only on success
                            // is the impersonation role assignment checked, since that assignment
                            // is tied to the admin account.
                            adminRes = mos.SetO365UserPrincipalName(settings.Username, upn, settings);
                            if (adminRes.IsSuccess)
                            {
                                TaskManager.Indent();
                                mos.OrgAdminImpersonationAssignmentIfNotYet(settings);
                                TaskManager.Unindent();
                            }
                        }
                        else
                        {
                            adminRes = mos.AddOrgAdminNameToList(settings, upn);
                        }

                        if (adminRes.IsSuccess)
                        {
                            TaskManager.Indent();
                            mos.AddOdataServicePrincipalIfNotYet(settings, adminObjectId);
                            TaskManager.Unindent();
                        }
                        else
                        {
                            throw new Exception($"Tenant admin was not changed. UserPrincipalName: {upn}");
                        }
                    }
                });              


                // The stored admin name must be upn before SetO365CustomerPassword runs, because
                // that method reloads the settings and does nothing unless the stored user name
                // equals upn.
                settings.Username = upn;
                OrganizationController.UpdateOrganizationO365Settings(itemId, settings);

                // The password may arrive encrypted or plain. When decryption yields an empty
                // value, IsNullOrEmptyThen falls back to the raw argument. isNewCustomer false
                // makes "User Not Found" stop the password retries at once.
                var descryptedPassword = CryptoUtils.Decrypt(password);
                result = SetO365CustomerPassword(itemId, upn, descryptedPassword.IsNullOrEmptyThen(password), adminObjectId, false);
            }
            catch (Exception ex)
            {
                result.AddError("MOS_CHANGE_AZURE_ADMIN", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Creates an Azure AD user for the organization, passing the country of its first location
        /// (null when it has none). The task's IntResult is wrapped in a CreateUserInAADResult,
        /// which also carries the new user's AzureObjectId.
        /// </summary>
        public static CreateUserInAADResult CreateUserInAAD(int itemId, string userPrincipalName, bool passwordNeverExpired)
        {
            var result = TaskManager.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "CREATE_USER_IN_AAD");
            var createResult = new CreateUserInAADResult {Result = result};
            try
            {
                Organization org = OrganizationController.GetOrganization(itemId, false);
                if (org == null)
                {
                    createResult.Result.IsSuccess = false;
                    createResult.Result.AddError("", new NullReferenceException("Organization not found"));
                    return createResult;
                }

                var country = OrganizationController.GetOrganizationLocations(itemId).FirstOrDefault()?.Country;

                var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                // The service's result replaces the wrapper, so the finally block completes the
                // task according to the service's own success flag.
                createResult = mos.CreateUserInAAD(settings, userPrincipalName, country, passwordNeverExpired);
                if (!createResult.Result.IsSuccess)
                {
                    TaskManager.WriteError(createResult.Result.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1) ?? "");
                }

                return createResult;
            }
            catch (Exception ex)
            {
                createResult.Result.AddError("MOS_CREATE_USER_IN_AAD", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!createResult.Result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(createResult.Result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return createResult;
        }


        public static ResultObject SetO365UserPrincipalName(int itemId, OrganizationUser user, string newUserPrincipalName)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_O365_USER_PRINCIPAL_NAME");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                if (string.IsNullOrEmpty(settings.Password))
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("O365 admin password is not set"));
                    return result;
                }

                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                // Decrypts the stored admin password in the settings object loaded just above.
                // These settings are not saved back here, so the decrypted value is only passed to
                // the service.
                settings.Password = CryptoUtils.Decrypt(settings.Password);
                result = mos.SetO365UserPrincipalName(user, newUserPrincipalName.ToLower(), settings);
                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_USER_PRINCIPAL_NAME", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns OneDrive details for the given principal names, using the settings with the
        /// admin password already decrypted. Unlike the result-returning methods, a missing
        /// organization is thrown to the caller.
        /// </summary>
        public static List<O365OneDriveInfo> GetO365OneDrivesInfo(int itemId, string[] usersPrincipalNames)
        {
            Organization org = OrganizationController.GetOrganization(itemId) as Organization;
            if (org == null) throw new NullReferenceException("Organization not found");

            var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

            OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

            return mos.GetO365OneDrivesInfo(settings, usersPrincipalNames).ToList();
        }

        /// <summary>
        /// Maps the first OneDrive entry for one principal name into the base OneDriveInfo type. An
        /// empty lookup yields an entry built from a default O365OneDriveInfo.
        /// </summary>
        public static EnterpriseServer.Base.o365.OneDriveInfo GetOneDriveInfo(int organizationItemId, string userPrincipalName)
        {
            var result = GetO365OneDrivesInfo(organizationItemId, new string[] { userPrincipalName });
            var oneDriveInfo = result.Count > 0 ? result[0] : new O365OneDriveInfo();

            return new EnterpriseServer.Base.o365.OneDriveInfo
            {
                StorageQuotaMB = oneDriveInfo.StorageQuotaMB,
                StorageUsageCurrentMB = oneDriveInfo.StorageUsageCurrentMB,
                Url = oneDriveInfo.Url,
                Owner = oneDriveInfo.Owner,
                UrlTitle = oneDriveInfo.UrlTitle
            };
        }

        /// <summary>
        /// Same lookup as GetO365OneDrivesInfo, but through the service call that also returns item
        /// counts.
        /// </summary>
        public static List<O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber(int itemId, string[] usersPrincipalNames)
        {
            Organization org = OrganizationController.GetOrganization(itemId) as Organization;
            if (org == null) throw new NullReferenceException("Organization not found");

            var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

            OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

            return mos.GetO365OneDrivesInfoWithItemsNumber(settings, usersPrincipalNames).ToList();
        }

        /// <summary>
        /// A serviceId of 0 means "use the first Microsoft Online service of the current effective
        /// user". If that user has none, an empty expiry info object is returned instead of an
        /// error.
        /// </summary>
        public static MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo(int serviceId)
        {
            if (serviceId == 0)
            {
                serviceId = MicrosoftOnlineServiceUtils.GetFirstMsolServiceId(SecurityContext.User.EffectiveUserId);
                if (serviceId == 0)
                {
                    return new MsolUserPasswordExpiryInfo();
                }
            }

            MicrosoftOnlineServices mos = GetMicrosoftOnlineServices(serviceId);

            return mos.GetPartnerPasswordExpiryInfo();
        }

        /// <summary>
        /// Returns false when the current user has no Microsoft Online service. Otherwise the token
        /// check runs through Utils.RepeatingRunAttempts with 3 and 500, and the lambda returns
        /// each outcome to the helper.
        /// </summary>
        public static bool VerifyRefreshToken()
        {
            var serviceId = MicrosoftOnlineServiceUtils.GetFirstMsolServiceId(SecurityContext.User.EffectiveUserId);

            if (serviceId == 0) return false;

            var mos = GetMicrosoftOnlineServices(serviceId);
            var isValid = false;
            Utils.RepeatingRunAttempts(3, 500, () =>
            {
                isValid = mos.VerifyRefreshToken();
                return isValid;
            });

            return isValid;
        }

        /// <summary>
        /// Any exception from reading the billing profile turns into an empty profile. Resolving
        /// the service happens outside the try, so a failure there still propagates.
        /// </summary>
        public static PartnerBillingProfile GetPartnerBillingProfile(int packageId)
        {
            var mos = GetMicrosoftOnlineServices(GetMosServiceId(packageId));

            try
            {
                return mos.GetPartnerBillingProfile();
            }
            catch (Exception)
            {
                return new PartnerBillingProfile();
            }
        }

        /// <summary>
        /// Builds a billing profile from the package's "AzureCurrency" and "AzureRegion" setting
        /// values without calling the remote service.
        /// </summary>
        public static PartnerBillingProfile GetPartnerBillingProfileFromServiceSettings(int packageId)
        {
            return new PartnerBillingProfile()
            {
                BillingCurrency = MicrosoftOnlineServiceUtils.GetMosSettingValue("AzureCurrency", packageId),
                Country = MicrosoftOnlineServiceUtils.GetMosSettingValue("AzureRegion", packageId)
            };
        }

        /// <summary>
        /// Exports an Exchange Online mailbox to a PST file and reports the number of bad items
        /// through the out parameter. All failures are collected into the returned result rather
        /// than thrown.
        /// </summary>
        public static ResultObject ExportExchangeOnlineMailbox(int itemId, string mailboxSmtpAddress, out int badItemsNumber, Action<string> logAction, string storeFilePath = null)
        {
            badItemsNumber = 0;
            var result = new ResultObject { IsSuccess = true };
            storeFilePath = (storeFilePath ?? "").Trim();

            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
                var folderIsEmpty = true;
                
                // With no target path given, the export goes to the organization's archiving
                // folder. A "<name>.pst.process" file left there marks an export in progress. If
                // one exists for this mailbox, its path without ".process" is reused. Otherwise a
                // new name of the form msol-<address>-yyyyMMdd-HHmmss.pst is built from the
                // current local time.
                if (storeFilePath.IsNullOrEmpty())
                {
                    var folder = OrganizationController.GetOrCreateSpaceFolder(org, null, FolderType.Archiving, null);
                    if (folder == null)
                    {
                        throw new Exception(string.Format("Can't get Archiving folder for {0}. Make sure quota enabled and Hosted Organization service exist.", org.OrganizationId));
                    }
                    var processFilePathPattern = string.Format("msol-{0}-*.pst.process", mailboxSmtpAddress);
                    var storeFileName = string.Format("msol-{0}-{1:yyyyMMdd-HHmmss}.pst", mailboxSmtpAddress, DateTime.Now);

                    TaskManager.Write("folder.Name '" + folder.Name + "'");
                    TaskManager.Write("folder.UncPath '" + folder.UncPath + "'");
                    TaskManager.Write("processFilePattern '" + processFilePathPattern + "'");

                    folderIsEmpty = !mos.FilesExists(folder.UncPath, processFilePathPattern);
                    var newStoreFilePath = !folderIsEmpty
                        ? mos.GetFiles(folder.UncPath, processFilePathPattern).First().Replace(".process", "") ?? ""
                        : Path.Combine(folder.UncPath, storeFileName);

                    storeFilePath = newStoreFilePath;
                    TaskManager.Write("storeFilePath '" + storeFilePath + "'");

                }

                
                // The ".process" path next to the store file is handed to the export manager as
                // its progress marker, which the folder check above relies on to resume.
                var processFilePath = storeFilePath + ".process";
                TaskManager.Write("processFilePath '" + processFilePath + "'");

                ExchangeAccount account = ExchangeServerController.GetAccountByAccountName(mailboxSmtpAddress);
                // An archive record is added only for a new export, so resuming an existing
                // .process file does not create a second record. When the caller passes
                // storeFilePath, folderIsEmpty stays true and a record is always added.
                if (folderIsEmpty)
                {
                    //add archive record to DB
                   
                    DataProvider.AddExchangeAccountArchive(account.AccountId, "msol-" + account.UserPrincipalName, storeFilePath, 
                        DateTime.UtcNow, ExchangeAccountArchiveTypes.PowerShellPstExport, 0);

                }

                OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                // A failed role assignment is only logged. The export still runs, and the
                // impersonation retry below covers a role that has not taken effect yet.
                if (!mos.OrgAdminImpersonationAssignmentIfNotYet(settings))
                {
                    TaskManager.Write("Fail adding Tenant Admin '" + settings.Username + "' to ApplicationImpersonation role");
                }

                var attempts = 0;
                var success = false;
                var maxAttempts = 3;
                // Only the impersonation-permission error is retried, after a 60-second wait.
                // Since attempts is incremented before the check and the loop repeats while
                // attempts <= 3, the export runs at most four times. The fourth failure is
                // rethrown to the outer catch.
                do
                {
                    attempts++;
                    var impersonationRetry = false;
                    var errors = new List<Exception>();
                    try
                    {
                        var exchangeOnlineMailboxManager = new ExchangeOnlineMailboxManager(mos);
                        badItemsNumber = exchangeOnlineMailboxManager.ExportMailboxToPst(settings.Username, settings.Password,
                            mailboxSmtpAddress, storeFilePath, errors, logAction, null, null, processFilePath);
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.Contains("The account does not have permission to impersonate the requested user") && attempts <= maxAttempts)
                        {
                            impersonationRetry = true;
                            System.Threading.Thread.Sleep(60000);
                        }
                        else
                        {
                            throw;
                        }

                    }
                    finally
                    {
                        // Errors gathered by the manager are copied into the result unless this
                        // attempt is about to be retried, so a discarded attempt adds nothing to
                        // the outcome.
                        if (!impersonationRetry || success)
                        {
                            foreach (var e in errors)
                            {
                                result.AddError(e.Message, e);
                            }
                        }
                    }

                } while (attempts <= maxAttempts && !success);

                
            }
            catch (Exception ex)
            {
                result.AddError(ex.Message, ex);
            }

            return result;
        }

        /// <summary>
        /// Asks the service whether the principal name has a mailbox, using decrypted admin
        /// credentials. A missing organization is thrown to the caller.
        /// </summary>
        public static bool O365UserHasMailbox(int itemId, string userPrincipalName)
        {
            var org = OrganizationController.GetOrganization(itemId, false);
            if (org == null) throw new NullReferenceException("Organization not found");

            var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

            var settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
            return mos.O365UserHasMailbox(settings, userPrincipalName);
        }
        
    }
}
