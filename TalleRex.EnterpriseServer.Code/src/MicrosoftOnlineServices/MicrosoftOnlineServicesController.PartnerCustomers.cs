/*
 * Partner-customer operations for Microsoft online services, run against an organization picked by
 * item id. Most public methods follow one pattern. They look up the organization, return a failed
 * result if it is missing, open a task-manager task, and reach the tenant through a proxy built
 * from the package's service id. Failures are caught and reported in the returned result object,
 * except in the local cleanup, which rethrows. The private helpers handle removing a partner
 * customer. They cancel the orders that block the relationship deletion, remove the local
 * pending-delete record, ask for termination of active GDAP relationships, and delete the tenant
 * application with its vault secret and certificate.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using Utils = TalleRex.Providers.Base.Common.Utils;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.SharePointOnline;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.Reports;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using NodaTime;
using UserInfo = TalleRex.EnterpriseServer.Base.Users.UserInfo;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Two fixed operating-system names held in a read-only array on each controller instance.
        /// </summary>
        private readonly string[] _supportedOperatingSystems = { "Windows 10", "Windows 11" };

        /// <summary>
        /// The constructor only stores the injected services and reads the default country code.
        /// Most dependencies arrive wrapped in Defer and are reached through their Value member
        /// when they are used. It then tries to load an embedded Aspose.Email license.
        /// </summary>
        public MicrosoftOnlineServicesController(
            SecurityContext securityContext,
            Defer<IServerController> serverController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IPackageController> packageController,
            Defer<IUserController> userController,
            Defer<ISchedulerController> schedulerController,
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Defer<IOrganizationController> organizationController,
            Defer<IOffice365LicensesController> office365LicensesController,
            Defer<IAzureSubscriptionsController> azureSubscriptionsController,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<ISystemController> systemController,
            ITaskManager taskManager,
            IDataProvider dataProvider,
            TalleRex.Base.BaseProxy.Helpers.ApiEnviromentHelper apiEnviromentHelper,
            Defer<IOffice365SyncController> office365SyncController,
            Defer<IMicrosoftCloudAgreementController> microsoftCloudAgreementController,
            Defer<IPasswordsController> passwordsController,
            Defer<IMailHelper> mailHelper,
            Defer<IVaultCertificatesController> vaultCertificateController,
            IDbContextFactory dbContextFactory,
            AzureDataProvider azureDataProvider,
            IClock clock,
            Defer<IWindowsAgentController> windowsAgentController,
            Defer<IEmsComplianceReportLogic> emsComplianceReportLogic,
            IConnectWiseController connectWiseController,
            IConnectWisePolicy connectWisePolicy,
            IConnectWiseSyncTaskLogic connectWiseSyncService,
            Defer<IGuestUsersController> guestUsersController,
            IAzureIndexTicketImporter azureIndexTicketImporter,
            IMemoryCache memoryCacher,
            Defer<ISharePointOnlineController> sharePointOnlineController,
            IIntuneAppSyncService intuneAppSyncService,
            IIntuneAppSyncMembershipsService intuneAppSyncMembershipsService,
            Defer<IObjectAuditLogController> objectAuditLogController,
            IHttpClientFactory httpClientFactory,
            IReportBlobService reportBlobService,
            IBackupReportAiSummaryService backupReportAiSummaryService,
            Defer<IPublicLinksController> publicLinksController,
            ISubscriptionQuantityService subscriptionQuantityService
        )
        {
            _publicLinksController = publicLinksController;
            _subscriptionQuantityService = subscriptionQuantityService;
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
            _systemController = systemController;
            _taskManager = taskManager;
            _passwordsController = passwordsController;
            _mailHelper = mailHelper;
            _vaultCertificateController = vaultCertificateController;
            _dbContextFactory = dbContextFactory;
            _azureDataProvider = azureDataProvider;
            _clock = clock;
            _windowsAgentController = windowsAgentController;
            _emsComplianceReportLogic = emsComplianceReportLogic;
            _connectWiseController = connectWiseController;
            _connectWisePolicy = connectWisePolicy;
            _connectWiseSyncService = connectWiseSyncService;
            _guestUsersController = guestUsersController;
            _azureIndexTicketImporter = azureIndexTicketImporter;
            _sharePointOnlineController = sharePointOnlineController;
            _intuneAppSyncService = intuneAppSyncService;
            _intuneAppSyncMembershipsService = intuneAppSyncMembershipsService;
            _objectAuditLogController = objectAuditLogController;
            _httpClientFactory = httpClientFactory;
            _reportBlobService = reportBlobService;
            _backupReportAiSummaryService = backupReportAiSummaryService;
            // This line reaches systemController.Value during construction. The null-conditional
            // operator guards only a null wrapper, not a null result of GetDefaultCountry.
            _defaultCountryCode = systemController?.Value.GetDefaultCountry();

            try // If the license file missed Aspose.Email will condider that inst license is trial license (max 500kb of email)
            {
                // The license is read from a manifest resource in this assembly. If the resource
                // is absent, GetManifestResourceStream gives null and SetLicense is skipped. Any
                // exception is swallowed by the empty catch, so the license step never stops the
                // controller from being constructed.
                Assembly asmbl = Assembly.GetExecutingAssembly();

                string resourceName = "TalleRex.EnterpriseServer.Code.Aspose.Email.lic";

                using (Stream stream = asmbl.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        var license = new Aspose.Email.License();
                        license.SetLicense(stream);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The user is first resolved through the online-service utils. AzurePolicyParameters is
        /// then built from that user's Id, not from the raw userId argument, and the method returns
        /// only its PartnerType.
        /// </summary>
        public CloudSolutionPartnerType GetCloudSolutionPartnerType(int userId)
        {
            var azurePolicyParameters = new AzurePolicyParameters(
                _microsoftOnlineServiceUtils.Value.GetUser(userId).Id, _userController.Value);

            return azurePolicyParameters.PartnerType;
        }

        #region ManageOrganization

        /// <summary>
        /// Formats each subscription as "FriendlyName (Id) StatusStr" and joins them with "; ". For
        /// example, two subscriptions give "Exchange (1) Active; Teams (2) Suspended", and an empty
        /// sequence gives an empty string.
        /// </summary>
        private static string FormatEntitlements(IEnumerable<Providers.Base.MicrosoftOnlineServices.PartnerCenter.PartnerSubscription> entitlements)
        {
            return string.Join("; ", entitlements.Select(s => $"{s.FriendlyName} ({s.Id}) {s.StatusStr}"));
        }

        #endregion ManageOrganization

        /// <summary>
        /// The result starts as a success and is only used for failure paths. When the lookup
        /// works, the proxy's own BoolResult is returned unchanged.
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
                // The proxy is chosen by the MOS service id of the organization's package and then
                // bound to this item. CustomerExist is asked about the given tenant.
                return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).CustomerExist(tenantId);
            }
            catch (Exception ex)
            {
                // The exception is recorded on the local result, whose Value was never set.
                // Callers must read the errors rather than trust Value.
                result.AddError("", ex);
            }

            return result;
        }

        /// <summary>
        /// Same shape as O365CustomerExist, but the proxy call is wrapped in a retry helper.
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
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                var isAllowedDelegateAccessForCustomer = new BoolResult();

                // The call is handed to Utils.RepeatingRunAttempts with 5 and 30000. The lambda
                // overwrites the captured local, so the method returns whatever the last completed
                // call assigned. An exception that escapes the helper lands in the catch below.
                Utils.RepeatingRunAttempts(5, 30000,
                    () => { isAllowedDelegateAccessForCustomer = mos.IsAllowedDelegateAccessForCustomer(tenantId); });
                return isAllowedDelegateAccessForCustomer;
            }
            catch (Exception ex)
            {
                result.AddError("", ex);
            }

            return result;
        }

        /// <summary>
        /// Picks the Direct or indirect profile lookup and returns its profile in result.Value. The
        /// organization check happens before the task is started, so a missing organization writes
        /// nothing to the task log.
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

            // The task is disposed when the using block ends, including on the early return after
            // an error.
            using (_taskManager.StartTask(MicrosoftOnlineServices, "O365_GET_PROFILE_BY_TENANT_ID", itemId))
            {
                try
                {
                    // The partner type comes from the current security context's effective user,
                    // not from the organization's owner.
                    var usePartnerType = AzurePolicyParameters.Inst(_securityContext.User.EffectiveUserId, _userController.Value).PartnerType;

                    var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                    var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    // The Direct call is used only when the partner is Direct and the tenant is
                    // not marked external. For example, a Direct partner with IsExternalTenantBool
                    // true takes the indirect call, as does any non-Direct partner.
                    result.Value = usePartnerType == CloudSolutionPartnerType.Direct && !organizationO365Settings.IsExternalTenantBool
                        ? mos.GetProfileByTenantId(tenantId)
                        : mos.GetProfileByTenantIdForInDirectPartner(tenantId);

                }
                catch (Exception ex)
                {
                    result.IsSuccess = false;
                    _taskManager.WriteError(ex);
                    result.AddError("", ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Uses the same Direct-or-indirect choice as the profile lookup and returns the proxy's
        /// result object directly. Unlike the sibling methods, the organization check runs inside
        /// the task.
        /// </summary>
        public ResultObject O365UpdateProfile(int itemId, Guid tenantId,
            Providers.Base.MicrosoftOnlineServices.Office365.O365Profile profile)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "O365_UPDATE_PROFILE"))
            {
                try
                {
                    if (_organizationController.Value.GetOrganization(itemId) == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    var usePartnerType = AzurePolicyParameters.Inst(_securityContext.User.EffectiveUserId, _userController.Value).PartnerType;

                    // This overload of GetMicrosoftOnlineService returns the proxy and also fills
                    // the organization's O365 settings through the out parameter. That is why no
                    // separate settings lookup is needed here.
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
                    
                    // A non-Direct partner, or an external tenant, routes to
                    // UpdateProfileForIndirectPartner.
                    return usePartnerType == CloudSolutionPartnerType.Direct && !o365Settings.IsExternalTenantBool
                        ? mos.UpdateProfile(tenantId, profile)
                        : mos.UpdateProfileForIndirectPartner(tenantId, profile);
                }
                catch (Exception ex)
                {
                    // The error is added under a named code. IsSuccess is not set to false here as
                    // it is in the profile lookup.
                    result.AddError("MICROSOFT_ONLINE_SERVICES_O365_UPDATE_PROFILE", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Only the organization's stored admin account is handled. If upn does not match
        /// o365Settings.Username, the method returns the initial success result and changes
        /// nothing. The password is set remotely with up to ten tries. After a success it is stored
        /// locally when the matching account asks for renewal or vault storage.
        /// </summary>
        public ResultObject SetO365CustomerPassword(int itemId, string upn, string password, string azureObjectId, bool isNewCustomer = true)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "SET_O365_CUSTOMER_PASSWORD"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    // Only the item id and the UPN are written as task parameters; the password is
                    // not.
                    _taskManager.WriteParameter("itemId", itemId);
                    _taskManager.WriteParameter("upn", upn);

                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                    if (string.Equals(o365Settings.Username, upn, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // There are ten attempts, numbered i = 0 to 9. A success leaves the loop
                        // through break. Each failed try sleeps ten seconds before the next, and
                        // that includes the tenth.
                        for (var i = 0; i < 10; i++)
                        {
                            try
                            {
                                // result is replaced by the proxy's result on every try. A later
                                // success therefore discards an earlier failed result.
                                result = mos.SetO365UserPassword(o365Settings, upn, password, azureObjectId);
                                // A failed result is turned into an exception that carries the
                                // first error code. This sends it down the same logging and retry
                                // path as a thrown error.
                                if (result.IsSuccess)
                                    _taskManager.Write("SetO365UserPassword success");
                                else
                                    throw new Exception("SetO365UserPassword. UserPrincipalName: " + upn + "; Error: " + result.ErrorCodes[0]);
                                break;
                            }
                            catch (Exception ex)
                            {
                                _taskManager.WriteWarning(ex.Message);
                                // For an existing customer, a "User Not Found" message stops
                                // retrying at once. For a new customer the same message is retried
                                // like any other failure.
                                if (ex.Message.Contains("User Not Found") && !isNewCustomer)
                                {
                                    result.AddError("User Not Found", ex);
                                    break;
                                }
                                // After the last failed try the loop ends, and the error of that
                                // try is added to result, so it is never left as a success.
                                if (i == 9)
                                {
                                    result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_CUSTOMER_PASSWORD", ex);
                                }
                                // The sleep also runs after the final attempt has recorded its
                                // error, so a fully failed call takes about ten tries plus ten
                                // sleeps.
                                Thread.Sleep(10000);
                            }
                        }

                        // All local writes depend on the final result being a success.
                        if (result.IsSuccess)
                        {
                            // This saves the same settings object that was passed to
                            // SetO365UserPassword.
                            _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
                            var account = _exchangeServerController.Value.GetAccountByAccountName(upn);
                            if (account != null)
                            {
                                var user = _organizationController.Value.GetAccount(itemId, account.AccountId);
                                // The password is stored only if the local account exists and has
                                // AutoRenewPassword or SavePasswordToVault set. Otherwise it is
                                // kept only in the tenant.
                                if (user.AutoRenewPassword || user.SavePasswordToVault)
                                {
                                    var package = _packageController.Value.GetPackage(org.PackageId);
                                    // The stored password is recorded under the package's owner
                                    // id, not under the caller's id.
                                    _passwordsController.Value.AddOrUpdateRenewedUserPassword(user, password, package.UserId);
                                }
                            }
                        }
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_CUSTOMER_PASSWORD", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Applies the never-expires flag to the organization's stored admin username, using the
        /// same proxy selection as the password setter.
        /// </summary>
        public ResultObject SetO365CustomerPasswordNeverExpires(int itemId, bool passwordNeverExpires)
        {
            ResultObject result = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SET_O365_CUSTOMER_PASSWORD_AS_EXPIRED"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId, false);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);

                    // The proxy's result replaces the local one. On an exception, the error is
                    // added to whichever result was current at that point.
                    result = mos.SetO365UserPasswordNeverExpire(o365Settings.Username, o365Settings, passwordNeverExpires);
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_CUSTOMER_PASSWORD_NEVER_EXPIRES", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        #region Synchronization

        /// <summary>
        /// Deletes the partner relationship. If Partner Center reports that orders must be
        /// cancelled first, it cancels the listed orders and tries once more. Exceptions with any
        /// other message, and any failure on the second try, propagate to the caller.
        /// </summary>
        private void DeletePartnerCustomerRelationshipsGeneral(MicrosoftOnlineServicesProxy mos, CustomersPendingForDeleteEntity customerPendingForDelete,
            ResultObject result, TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db, string tenant)
        {
            try
            {
                DeletePartnerCustomerRelationship(mos, customerPendingForDelete, result, db, tenant);
            }
            catch (Exception exception) when (exception.Message.Contains("cancel the following orders:", StringComparison.InvariantCultureIgnoreCase))
            {
                // The "D" format gives the 36-character hyphenated GUID form, which is what the
                // order calls take.
                var tenantId = customerPendingForDelete.TenantId.ToString("D", CultureInfo.InvariantCulture);

                CancelOrders(exception.Message, mos, tenantId);

                // This second attempt is not guarded, so a further refusal throws out of this
                // method.
                DeletePartnerCustomerRelationship(mos, customerPendingForDelete, result, db, tenant);
            }
        }

        /// <summary>
        /// Cancels each order id parsed from the error text, one proxy call per id and in the order
        /// they appear. The first failing cancellation stops the loop and propagates.
        /// </summary>
        private static void CancelOrders(string exceptionMessage, MicrosoftOnlineServicesProxy mos, string tenantId)
        {
            var ordersIds = GetOrdersIds(exceptionMessage);

            foreach (var orderId in ordersIds)
                mos.CancelOrder(tenantId, orderId);
        }

        /// <summary>
        /// The match is the phrase, then a run of whitespace, word characters and commas, then a
        /// literal period. The character class has no colon, so the matched text holds exactly one
        /// colon, the one in the phrase.
        /// </summary>
        [GeneratedRegex(@"cancel the following orders:[\s\w\d,]+\.", RegexOptions.Singleline)]
        private static partial Regex OrdersForCancelRegex();

        /// <summary>
        /// Worked example: "... cancel the following orders: a1, b2." matches as "cancel the
        /// following orders: a1, b2.". TrimEnd('.') removes the period, and Split(':')[1] gives "
        /// a1, b2". Splitting on commas and trimming yields ["a1", "b2"]. With no match, Value is
        /// empty and indexing [1] throws.
        /// </summary>
        public static string[] GetOrdersIds(string exceptionMessage) =>
            OrdersForCancelRegex().Match(exceptionMessage)
                .Value
                .TrimEnd('.')
                .Split(':')[1]
                .Split(',')
                .Select(id => id.Trim())
                .ToArray();

        /// <summary>
        /// Cancels all pending orders for the tenant. A failure is recorded as an info message, as
        /// an error on the result and in the task log, and is not rethrown, so the caller
        /// continues.
        /// </summary>
        private void CancelPendingOrders(MicrosoftOnlineServicesProxy mos, Guid tenantId, ResultObject result, string tenant)
        {
            try
            {
                mos.CancelPendingOrders(tenantId.ToString("D", CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                // The message carries the tenant label and the exception type so that the info
                // message and the log entry identify the failed tenant.
                var message = "Attempt to cancel pending orders error. " +
                              $"For Tenant '{tenant}' eType:'{ex.GetType()}' {ex.Message}";
                _taskManager.WriteError(ex, message);
                result.InfoMessages.Add(message);
                result.AddError("", ex);
            }
        }

        /// <summary>
        /// The deletion is sent only if the proxy reports that the customer still exists. When the
        /// customer is already gone, the call is a silent no-op, with no message added.
        /// </summary>
        private void DeletePartnerCustomerRelationship(MicrosoftOnlineServicesProxy mos,
            CustomersPendingForDeleteEntity customerPendingForDelete, ResultObject result, TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db, string tenant)
        {
            // Reading .Value assumes CustomerExist returned a usable result; a failed check reads
            // as whatever Value holds.
            if (mos.CustomerExist(customerPendingForDelete.TenantId).Value)
            {
                mos.DeletePartnerCustomerRelationship(customerPendingForDelete.TenantId);
                var resultMessage = "Partner Customer Relationship was deleted for Tenant '" + tenant +
                                    "' from Partner Center";
                _taskManager.Write(resultMessage);
                result.InfoMessages.Add(resultMessage);
            }
        }

        /// <summary>
        /// Removes the pending-delete record and saves at once. Each call commits on its own rather
        /// than joining a later batch.
        /// </summary>
        private void DeleteCustomerFromDb(CustomersPendingForDeleteEntity customerPendingForDelete,
            ResultObject result, TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db, string tenant)
        {
            db.CustomersPendingForDelete.Remove(customerPendingForDelete);
            // SaveChanges runs before the message is written, so the "from DB" message appears
            // only after the save succeeded.
            db.SaveChanges();
            var resultMessage = "Partner Customer Relationship was deleted for Tenant '" + tenant + "' from DB";
            _taskManager.Write(resultMessage);
            result.InfoMessages.Add(resultMessage);
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Asks for termination of every Active relationship and only reports the others. For
        /// example, one Active and two Terminated relationships produce a single termination
        /// request and three messages. result is optional.
        /// </summary>
        private void TerminateGdapAdminRelationships(IEnumerable<DelegatedAdminRelationship> tenantRelationships, string tenant, ResultObject result = null)
        {
            foreach (var relationship in tenantRelationships)
            {
                // Only Active relationships get a request; any other status is logged with its
                // value.
                if (relationship.StatusType == DelegatedAdminRelationshipStatus.Active)
                {
                    CreateAdminRelationshipTerminateRequest(relationship.Id);

                    // Without a result, an Active relationship is terminated but nothing is
                    // written to the task log. Non-active ones are still logged below.
                    if (result != null)
                    {
                        var message = $"Tenant '{tenant}' " +
                                      $"GDAP relationship '{relationship.DisplayName}' " +
                                      $"was requested for terminate";
                        result.InfoMessages.Add(message);
                        _taskManager.Write(message);
                    }
                }
                else
                {
                    // This branch always writes to the task log, and writes to result only when
                    // one was passed.
                    var message =
                        $"Tenant '{tenant}' " +
                        $"GDAP relationship '{relationship.DisplayName}' " +
                        $"in '{relationship.StatusType}' status";
                    result?.InfoMessages.Add(message);
                    _taskManager.Write(message);
                }
            }
        }

        /// <summary>
        /// Unbinds the organization from its tenant in local data. It resets the sync schedules,
        /// per-user and domain flags, the admin account and the stored tenant settings, and clears
        /// the agreement acceptance. The tenant application removal is its one tenant-side step,
        /// and that step only warns on failure. Unlike the other methods, an error is rethrown
        /// after logging instead of being returned.
        /// </summary>
        public ResultObject CleanUpO365LocalOnly(int itemId)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "CLEAN_UP_LOCAL_ONLY"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    // Scheduled user sync tasks are removed first, before the account and domain
                    // data they use is reset.
                    _organizationController.Value.RemoveUserSyncTaskSchedulesForOrg(itemId, org.PackageId);

                    var users = _organizationController.Value.GetOrganizationO365Users(itemId);
                    // For each O365 user, the MOS flags are cleared, the password-synced flag is
                    // cleared, the Azure object id is set to null, and the roles and licenses are
                    // removed.
                    foreach (var user in users)
                    {
                        _dataProvider.UpdateMosExchangeAccountSettings(itemId, user.AccountId, false);
                        _dataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, user.AccountId, false);
                        _dataProvider.UpdateExchangeAccountAzureObjectId(user.AccountId, null);
                        _dataProvider.DeleteO365UserRoles(user.AccountId);
                        _dataProvider.RemoveAllO365UserLicenses(user.AccountId);
                    }

                    // The local account whose UPN equals the stored admin username is deleted, if
                    // it exists.
                    var adminUser = _organizationController.Value.GetAccountByUserPrincipalName(o365Settings.Username);
                    if (adminUser != null)
                    {
                        _organizationController.Value.DeleteUser(itemId, adminUser.AccountId, true, false);
                    }

                    // Every O365 domain is set to MosDomainTypes.None with its flag false.
                    var domains = _organizationController.Value.GetOrganizationO365Domains(itemId);
                    foreach (var domain in domains)
                    {
                        _dataProvider.UpdateDomainMosSettings(itemId, domain.DomainId, MosDomainTypes.None, false);
                    }

                    // This must run before the settings are replaced. It reads TenantId and
                    // TenantApplicationClientId from the settings fetched above, which the next
                    // step overwrites.
                    DeleteTenantApplication(itemId, o365Settings);

                    // A new settings object is saved, with Username, TenantId and
                    // OrganizationAzureSettings null. Its other properties keep their default
                    // values.
                    var orgO365Settings = new OrganizationO365Settings
                    {
                        Username = null,
                        TenantId = null,
                        OrganizationAzureSettings = null
                    };

                    _organizationController.Value.UpdateOrganizationO365Settings(itemId, orgO365Settings);

                    _microsoftCloudAgreementController.Value.ClearAcceptance(itemId);

                    return result;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_CLEAN_UP", ex);
                    // The caller receives the exception that WriteError returns, not the result
                    // object. The error added to result just before is therefore never returned.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Removes the tenant application and its stored credentials, doing nothing when either the
        /// tenant id or the application client id is missing. Every failure, including getting the
        /// proxy, is reduced to a warning.
        /// </summary>
        private void DeleteTenantApplication(int itemId, OrganizationO365Settings o365Settings)
        {
            try
            {
                // The proxy is obtained before the guard, so failing to build it also ends in the
                // warning.
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out _, itemId);
                // The steps run in order: the remote app, then the vault secret, then the
                // certificate. If an earlier step throws, the later ones are skipped.
                if (o365Settings.TenantId.HasValue && !o365Settings.TenantApplicationClientId.IsNullOrEmpty())
                {
                    var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
                    mos.DeleteTenantApplication(tenantId, o365Settings.TenantApplicationClientId);

                    // The secret name is derived from the application client id and the item id.
                    // The certificate below is removed by the tenant id string, both on behalf of
                    // the effective user.
                    var secretName = Documentation.Passwords.PasswordsController.GetVaultKey(o365Settings.TenantApplicationClientId, itemId);
                    _vaultCertificateController.Value.DeleteSecret(secretName, _securityContext.User.EffectiveUserId);
                    _vaultCertificateController.Value.DeleteCertificate(tenantId, _securityContext.User.EffectiveUserId);
                }
            }
            catch (Exception ex)
            {
                // The warning tells the operator that the organization is unbound anyway, so the
                // cleanup continues after it.
                _taskManager.WriteWarning(ex, $"The TalleRex application could not be deleted from tenant '{o365Settings.TenantId}'. The organization is unbound; the customer's admin can delete the app in their tenant if it is still there.");
            }
        }

        #endregion Cleanup
    }
}
