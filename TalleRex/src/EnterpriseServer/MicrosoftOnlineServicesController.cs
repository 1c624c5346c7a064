/*
 * Manages customer tenants, tenant administrators and OneDrive data through a Microsoft online
 * services provider. Most operations load the organization by item id, resolve the provider with
 * GetMosServiceId(org.PackageId) and GetMicrosoftOnlineServices, and delegate the call to it.
 * State-changing operations run inside a task-manager result task: StartResultTask comes first,
 * parameters and errors are written while it runs, and a finally block completes it. Read
 * operations either add errors to a result object or throw. Password changes retry against the
 * provider, store the encrypted admin password in the organization's O365 settings and may record
 * a renewed user password.
 */
using Aspose.Email;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.CoreEnterpriseServer.Base.o365;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEsToServerProxy;
using TalleRex.Core.Common;
using TalleRex.Core.Common.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftCloudAgreement;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers;
using TalleRex.CoreEnterpriseServer.Code.Organizations;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Office365Sync.Model;
using TalleRex.EnterpriseServer.Code.OrganizationsExtended;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Scheduling.Helper;
using TalleRex.EnterpriseServer.Code.Scheduling.Office365SyncScheduler;
using TalleRex.Extensions;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;


namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController : BaseDbContextController, IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Each dependency is wrapped in Lazy, so it is only created on first access to .Value and
        /// not when the controller is constructed.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IServerController> _serverController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IOffice365LicensesController> _office365LicensesController;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Lazy<ISchedulerTaskHelper> _schedulerTaskHelper;
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<IOffice365SyncController> _office365SyncController;
        private readonly Lazy<IPasswordsController> _passwordsController;
        private readonly Lazy<IMicrosoftCloudAgreementController> _microsoftCloudAgreementController;

        private readonly object LockObject = new object();
        private const string ENGLISH_LOCALE = "en-US";
        private const int PAST_DAYS = 7;

        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly ApiEnviromentHelper _apiEnviromentHelper;

        /// <summary>
        /// Stores the dependencies, then tries to apply an Aspose.Email license from an embedded
        /// resource. When the resource is absent, the stream is null and no license is set. Any
        /// exception from loading the license is swallowed, so construction never fails because of
        /// it.
        /// </summary>
        public MicrosoftOnlineServicesController(Lazy<SecurityContext> securityContext, Lazy<IServerController> serverController, Lazy<IExchangeServerController> exchangeServerController, Lazy<IPackageController> packageController, Lazy<IUserController> userController, Lazy<ISchedulerController> schedulerController, Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils, Lazy<IOrganizationController> organizationController, Lazy<IOffice365LicensesController> office365LicensesController, Lazy<IAzureSubscriptionsController> azureSubscriptionsController, Lazy<IExchangeOnlineController> exchangeOnlineController, Lazy<ISchedulerTaskHelper> schedulerTaskHelper, Lazy<ISystemController> systemController, Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider, ApiEnviromentHelper apiEnviromentHelper, Lazy<IOffice365SyncController> office365SyncController, Lazy<IMicrosoftCloudAgreementController> microsoftCloudAgreementController, Lazy<IPasswordsController> passwordsController)
        {
            _microsoftCloudAgreementController = microsoftCloudAgreementController;
            _office365SyncController = office365SyncController;
            _apiEnviromentHelper = apiEnviromentHelper;
            _dataProvider = dataProvider;
            _securityContext = securityContext;
            _serverController = serverController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _exchangeServerController = exchangeServerController;
            _packageController = packageController;
            _userController = userController;
            _schedulerController = schedulerController;
            _organizationController = organizationController;
            _office365LicensesController = office365LicensesController;
            _exchangeOnlineController = exchangeOnlineController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _schedulerTaskHelper = schedulerTaskHelper;
            _systemController = systemController;
            _taskManager = taskManager;
            _passwordsController = passwordsController;

            try
            {
                var asm = Assembly.GetExecutingAssembly();
                string licPath = "TalleRex.CoreEnterpriseServer.Code.Aspose.Email.lic";
                using (Stream st = asm.GetManifestResourceStream(licPath))
                {
                    if (st != null)
                    {
                        License lc = new License();
                        lc.SetLicense(st);
                    }
                }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Builds AzurePolicyParameters from the Id of the user that GetUser returns for userId,
        /// together with the user controller, and returns its PartnerType.
        /// </summary>
        public CloudSolutionPartnerType GetCloudSolutionPartnerType(int userId)
        {
            var policy = new AzurePolicyParameters(_microsoftOnlineServiceUtils.Value.GetUser(userId).Id, _userController.Value);
            return policy.PartnerType;
        }

        #region O365 Customer management

        /// <summary>
        /// Reports failure without throwing. A missing organization gives IsSuccess false with a
        /// NullReferenceException error. Exceptions from the provider are added to the initially
        /// successful result. On success the provider's own BoolResult is returned in place of the
        /// local one.
        /// </summary>
        public BoolResult O365CustomerExist(int itemId, Guid tenantId)
        {
            var result = new BoolResult { IsSuccess = true };

            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                result.IsSuccess = false;
                result.AddError("", new NullReferenceException("Organization not found"));
                return result;
            }

            try
            {
                var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
                return o365.CustomerExist(tenantId);
            }
            catch (Exception ex)
            {
                result.AddError("", ex);
            }

            return result;
        }

        /// <summary>
        /// Missing organizations and exceptions are handled the same way as in O365CustomerExist.
        /// </summary>
        public BoolResult IsAllowedDelegateAccessForCustomer(int itemId, Guid tenantId)
        {
            var result = new BoolResult { IsSuccess = true };

            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                result.IsSuccess = false;
                result.AddError("", new NullReferenceException("Organization not found"));
                return result;
            }

            try
            {
                var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
                var delegationCheckResult = new BoolResult();
                // The check runs through Utils.RepeatingRunAttempts with 5 and 30000. The method
                // returns whatever the lambda last assigned. If the lambda never assigns, it
                // returns the empty BoolResult created just above.
                Utils.RepeatingRunAttempts(5, 30000, () =>
                {
                    delegationCheckResult = o365.IsAllowedDelegateAccessForCustomer(tenantId);
                });
                return delegationCheckResult;
            }
            catch (Exception ex)
            {
                result.AddError("", ex);
            }

            return result;
        }

        /// <summary>
        /// Unlike the two checks above, this one wraps the provider's profile in its own
        /// ProfileResult.Value rather than returning a provider result.
        /// </summary>
        public ProfileResult O365GetProfileByTenantId(int itemId, Guid tenantId)
        {
            var result = new ProfileResult { IsSuccess = true };

            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                result.IsSuccess = false;
                result.AddError("", new NullReferenceException("Organization not found"));
                return result;
            }

            try
            {
                var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                result.Value = o365.GetProfileByTenantId(tenantId);
            }
            catch (Exception ex)
            {
                result.AddError("", ex);
            }

            return result;
        }

        /// <summary>
        /// An early return or a thrown exception still passes through the finally block, so the
        /// task opened here is always completed. The provider's result is returned on success, but
        /// the finally block tests the local result, not that returned object.
        /// </summary>
        public O365CustomerCreateResult O365CreateCustomer(int itemId, O365CreateCustomer profile)
        {
            var result = _taskManager.Value.StartResultTask<O365CustomerCreateResult>("MICROSOFT_ONLINE_SERVICES", "O365_CREATE_CUSTOMER");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }
                // The password is replaced with "***" only while the profile is serialized for the
                // task log, then restored. CreateCustomer therefore receives the real password,
                // while the logged parameter never contains it.
                var pswd = profile.Password;
                profile.Password = "***";
                var prof = JsonConvert.SerializeObject(profile, Formatting.None);
                profile.Password = pswd;
                _taskManager.Value.WriteParameter("profile", prof);

                var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
                return o365.CreateCustomer(profile);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_O365_CREATE_CUSTOMER", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // A failed task is completed with the result so that its errors are recorded. A
                // successful task is completed without it. The same pattern closes every
                // task-based method below.
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// Follows the same task pattern as O365CreateCustomer, handing the tenant id and profile
        /// to the provider.
        /// </summary>
        public ResultObject O365UpdateProfile(int itemId, Guid tenantId, O365Profile profile)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "O365_UPDATE_PROFILE");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }
                var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
                return o365.UpdateProfile(tenantId, profile);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_O365_UPDATE_PROFILE", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// Acts only when upn matches the stored O365 admin Username, ignoring case. For any other
        /// upn nothing is sent to the provider and the task completes with its initial result. On
        /// success, the new password is stored encrypted as the admin password.
        /// </summary>
        public ResultObject SetO365CustomerPassword(int itemId, string upn, string password, string azureObjectId, bool isNewCustomer = true)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_O365_CUSTOMER_PASSWORD");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }
                _taskManager.Value.WriteParameter("itemId", itemId);
                _taskManager.Value.WriteParameter("upn", upn);

                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                // ChangeTenantAzureAdmin saves the new Username before calling this method, so
                // this comparison passes for the new admin.
                if (string.Equals(settings.Username, upn, StringComparison.InvariantCultureIgnoreCase))
                {
                    var count1 = 0;
                    // Makes up to 10 provider calls and sleeps 10 seconds after each failure
                    // except the last. Example: failures at count1 0 to 8 each sleep and loop
                    // again. A failure at count1 9 adds the error, ++count1 becomes 10 and the
                    // loop ends, after about 90 seconds of waiting.
                    do
                    {
                        try
                        {
                            // set o365 password
                            result = o365.SetO365UserPassword(settings, upn, password, azureObjectId);
                            if (result.IsSuccess)
                            {
                                _taskManager.Value.Write($"SetO365UserPassword success");
                            }
                            else
                            {
                                // A failed provider result is turned into an exception so that it
                                // takes the same retry path as a thrown error. If ErrorCodes is
                                // empty, an IndexOutOfRangeException is thrown instead and caught
                                // in the same way.
                                throw new Exception("SetO365UserPassword. UserPrincipalName: " + upn + "; Error: " + result.ErrorCodes[0]);
                            }
                            break;
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteWarning(ex.Message);
                            // For an existing customer (isNewCustomer false), a "User Not Found"
                            // message ends the loop at once with that error rather than retrying.
                            // For a new customer it is retried like any other failure.
                            if (ex.Message.Contains("User Not Found") && !isNewCustomer)
                            {
                                result.AddError("User Not Found", ex);
                                break;
                            }
                            else if (count1 == 9)
                                result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_CUSTOMER_PASSWORD", ex);
                            else
                                Thread.Sleep(10000);
                        }
                    } while (++count1 < 10);

                    // The O365 settings keep only the encrypted password. The plain password goes
                    // to the passwords controller only when upn maps to an Exchange account whose
                    // AutoRenewPassword is set, and it is filed under the package owner's UserId
                    // with enforceUserId false.
                    if (result.IsSuccess)
                    {
                        //Save admin password in the DB 
                        settings.Password =  CryptoUtils.Encrypt(password, _systemController); 
                        _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);

                        var exchangeAccount = _exchangeServerController.Value.GetAccountByAccountName(upn);
                        if (exchangeAccount != null)
                        {
                            var accountInfo = _organizationController.Value.GetAccount(itemId, exchangeAccount.AccountId, true);
                            if (accountInfo.AutoRenewPassword)
                            {
                                var package = _packageController.Value.GetPackage(org.PackageId);
                                _passwordsController.Value.AddOrUpdateRenewedUserPassword(accountInfo, password, package.UserId, enforceUserId: false);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_CUSTOMER_PASSWORD", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the never-expires flag to the stored admin Username, using the same settings
        /// object. The provider's result replaces the task result, so the finally block completes
        /// the task according to the provider's outcome.
        /// </summary>
        public ResultObject SetO365CustomerPasswordNeverExpires(int itemId, bool passwordNeverExpires)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_O365_CUSTOMER_PASSWORD_AS_EXPIRED");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId, false);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                result = o365.SetO365UserPasswordNeverExpire(settings.Username, settings, passwordNeverExpires);
            }
            catch (Exception ex)
            {
                // Exceptions here are logged and added to result, so the task completes as failed.
                result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_CUSTOMER_PASSWORD_AS_EXPIRED", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        private bool IsGeneralTenantAdmin(string upn)
        {
            return upn.StartsWith("admin@", StringComparison.InvariantCultureIgnoreCase) && upn.EndsWith("onmicrosoft.com", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Makes upn the tenant's O365 admin. It looks up the current admin user, creates upn in
        /// Azure AD with a non-expiring password when no admin is found, stores upn as the settings
        /// Username, and then sets the password through SetO365CustomerPassword.
        /// </summary>
        public ResultObject ChangeTenantAzureAdmin(int itemId, string upn, string password)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CHANGE_AZURE_ADMIN");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId, false);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                _taskManager.Value.WriteParameter("itemId", itemId);
                _taskManager.Value.WriteParameter("upn", upn);
                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                MicrosoftOnlineServicesController.O365AccountResult user = null;
                // The admin lookup runs through RepeatingRunAttempts with 10 and 10000. user stays
                // null unless the lambda assigned it.
                _microsoftOnlineServiceUtils.Value.RepeatingRunAttempts(10, 10000, () => { user = _microsoftOnlineServiceUtils.Value.GetO365TenantAdminUser(o365, settings); });
                
                string adminObjectId = user?.AzureObjectId;
                
                if (user == null)
                {
                    // The account is created with passwordNeverExpired true, and its AzureObjectId
                    // becomes the object id used when the password is set later.
                    var resultForCreation = CreateUserInAAD(itemId, upn, true);
                    adminObjectId = resultForCreation.AzureObjectId;
                    if (!resultForCreation.Result.IsSuccess)
                    {
                        _taskManager.Value.WriteError(resultForCreation.Result.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1));
                        result.AddError("USER_IS_NOT_EXISTS", new ApplicationException(" User was not created in Azure AD"));
                        return result;
                    }
                }

                _microsoftOnlineServiceUtils.Value.RepeatingRunAttempts(10, 5000, () =>
                {
                });
                // The Username must be saved before SetO365CustomerPassword runs, because that
                // method only acts when upn equals the stored Username.
                settings.Username = upn;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);

                // The password argument is passed through CryptoUtils.Decrypt, and
                // IsNullOrEmptyThen falls back to the raw value when decryption gives nothing.
                // isNewCustomer false makes "User Not Found" fail fast. The nested task's result
                // replaces this method's result, so the outer task completes by the password
                // outcome.
                var decryptedPassword = CryptoUtils.Decrypt(password, _systemController);
                result = SetO365CustomerPassword(itemId, upn, decryptedPassword.IsNullOrEmptyThen(password), adminObjectId, false);
            }
            catch (Exception ex)
            {
                result.AddError("MOS_CHANGE_AZURE_ADMIN", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// The task result is an IntResult carried inside a CreateUserInAADResult. On a normal run,
        /// createResult is replaced by the provider's object, so the finally block completes the
        /// task using the provider's Result.
        /// </summary>
        public CreateUserInAADResult CreateUserInAAD(int itemId, string userPrincipalName, bool passwordNeverExpired)
        {
            var result = _taskManager.Value.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "CREATE_USER_IN_AAD");
            var createResult = new CreateUserInAADResult { Result = result };
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId, false);
                if (org == null)
                {
                    createResult.Result.IsSuccess = false;
                    createResult.Result.AddError("", new NullReferenceException("Organization not found"));
                    return createResult;
                }
                // The user's country comes from the first organization location. It is null when
                // the organization has no locations.
                var location = _organizationController.Value.GetOrganizationLocations(itemId).FirstOrDefault();
                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
                createResult = o365.CreateUserInAAD(settings, userPrincipalName, location?.Country, passwordNeverExpired);
                if (createResult.Result.IsSuccess == false)
                {
                    // The error codes are joined starting from an empty seed, so ["A","B"] becomes
                    // ", A, B" with a leading separator.
                    _taskManager.Value.WriteError(createResult.Result.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1));
                }
                return createResult;
            }
            catch (Exception ex)
            {
                createResult.Result.AddError("MOS_CREATE_USER_IN_AAD", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!createResult.Result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(createResult.Result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return createResult;
        }

        /// <summary>
        /// Refuses to proceed when no O365 admin password is stored. Otherwise it decrypts that
        /// password into the settings object and passes it to the provider. The decrypted value is
        /// only held in memory here and is not saved back.
        /// </summary>
        public ResultObject SetO365UserPrincipalName(int itemId, OrganizationUser user, string newUserPrincipalName)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_O365_USER_PRINCIPAL_NAME");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                if (string.IsNullOrEmpty(settings.Password))
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("O365 admin password is not set"));
                    return result;
                }

                var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                settings.Password = CryptoUtils.Decrypt(settings.Password, _systemController);
                result = o365.SetO365UserPrincipalName(user, newUserPrincipalName.ToLower(), settings);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_USER_PRINCIPAL_NAME", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike the task-based methods, this throws when the organization is missing and opens no
        /// task. Provider exceptions also reach the caller. Settings arrive with the admin password
        /// already decrypted.
        /// </summary>
        public List<O365OneDriveInfo> GetO365OneDrivesInfo(int itemId, string[] usersPrincipalNames)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }
            var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
            var settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
            return o365.GetO365OneDrivesInfo(settings, usersPrincipalNames).ToList();
        }

        /// <summary>
        /// Asks for a single UPN. When the provider returns no entries, every field comes from a
        /// default O365OneDriveInfo. Only five fields are copied into the returned OneDriveInfo.
        /// </summary>
        public OneDriveInfo GetOneDriveInfo(int organizationItemId, string userPrincipalName)
        {
            var infos = GetO365OneDrivesInfo(organizationItemId, new string[] { userPrincipalName });
            O365OneDriveInfo info = infos.Count > 0 ? infos[0] : new O365OneDriveInfo();
            return new OneDriveInfo
            {
                StorageQuotaMB = info.StorageQuotaMB,
                StorageUsageCurrentMB = info.StorageUsageCurrentMB,
                Url = info.Url,
                Owner = info.Owner,
                UrlTitle = info.UrlTitle,
            };
        }

        /// <summary>
        /// Same lookup as GetO365OneDrivesInfo, but calls the provider variant that also returns
        /// item counts. It throws the same way when the organization is missing.
        /// </summary>
        public List<O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber(int itemId, string[] usersPrincipalNames)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }
            var o365 = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
            var settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
            var result = o365.GetO365OneDrivesInfoWithItemsNumber(settings, usersPrincipalNames);
            return result.ToList();
        }

        /// <summary>
        /// A serviceId of 0 means the first MSOL service of the current effective user is used. If
        /// that lookup also gives 0, an empty MsolUserPasswordExpiryInfo is returned without
        /// calling a provider.
        /// </summary>
        public MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo(int serviceId)
        {
            if (serviceId == 0)
            {
                int securityContextUserId = _securityContext.Value.User.EffectiveUserId;
                serviceId = _microsoftOnlineServiceUtils.Value.GetFirstMsolServiceId(securityContextUserId);

                if (serviceId == 0)
                {
                    return new MsolUserPasswordExpiryInfo();
                }
            }

            var o365Partner = GetMicrosoftOnlineServices(serviceId);
            return o365Partner.GetPartnerPasswordExpiryInfo();
        }

        /// <summary>
        /// Returns false without calling a provider when the effective user has no MSOL service.
        /// </summary>
        public bool VerifyRefreshToken()
        {
            int securityContextUserId = _securityContext.Value.User.EffectiveUserId;
            int serviceId = _microsoftOnlineServiceUtils.Value.GetFirstMsolServiceId(securityContextUserId);

            if (serviceId == 0)
            {
                return false;
            }

            var o365Partner = GetMicrosoftOnlineServices(serviceId);
            bool result = false;
            // The lambda returns the verification value to RepeatingRunAttempts with 3 and 500.
            // The method returns the value from the last completed call.
            Utils.RepeatingRunAttempts(
                3,
                500,
                () =>
                    {
                        result = o365Partner.VerifyRefreshToken();
                        return result;
                    });
            return result;
        }

        /// <summary>
        /// The provider is resolved outside the try block, so lookup failures reach the caller.
        /// Only exceptions from GetPartnerBillingProfile itself turn into an empty profile.
        /// </summary>
        public PartnerBillingProfile GetPartnerBillingProfile(int packageId)
        {
            var provider = GetMicrosoftOnlineServices(GetMosServiceId(packageId));
            try
            {
                return provider.GetPartnerBillingProfile();
            }
            catch (Exception)
            {
                return new PartnerBillingProfile();
            }
        }

        /// <summary>
        /// Reads the currency and country from the package's "AzureCurrency" and "AzureRegion"
        /// settings without contacting the provider.
        /// </summary>
        public PartnerBillingProfile GetPartnerBillingProfileFromServiceSettings(int packageId)
        {
            return new PartnerBillingProfile
            {
                BillingCurrency = _microsoftOnlineServiceUtils.Value.GetMosSettingValue("AzureCurrency", packageId),
                Country = _microsoftOnlineServiceUtils.Value.GetMosSettingValue("AzureRegion", packageId)
            };
        }
        #endregion
    }
}
