/*
 * Manages Skype online user plans and their assignment to organization users. It combines plan
 * rows kept through the data provider with calls to a remote online-services proxy. Most public
 * methods follow the same path: resolve the organization from its package item id, read that
 * organization's O365 settings with a decrypted password, pick the proxy through the package's
 * service id, call the proxy, and log through the task manager. Plans are trimmed to package
 * quotas before they are stored. Legacy flag values are copied into their newer fields whenever a
 * plan is read. Plan lists and default-plan lookups walk up the chain of owning users, so plans
 * from parent accounts are offered too.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Core.Common.Exceptions;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Shared through the Singleton base. All dependencies are held as Lazy wrappers, so none is
    /// resolved until a method first reads its Value.
    /// </summary>
    public class SkypeOnlineController : Singleton<SkypeOnlineController>, ISkypeOnlineController
    {
        /// <summary>
        /// Supplies the account check used by the plan-editing methods, the current user for the
        /// policy search, and ExecuteBehalf for the lookup on behalf of user 1.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;

        /// <summary>
        /// Resolves package items into Organization objects and supplies package quota contexts and
        /// package lists per user.
        /// </summary>
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        /// <summary>
        /// Maps a package to its online-services id and returns the proxy used for every remote
        /// Skype call in this class.
        /// </summary>
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<CoreEnterpriseServer.IUserController> _userController;
        private readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        /// <summary>
        /// Every public operation opens and closes a task entry through this manager. Result tasks
        /// collect error codes in the returned result, while plain tasks rethrow the error that
        /// WriteError returns.
        /// </summary>
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;

        /// <summary>
        /// Only stores the Lazy wrappers. Nothing is resolved here, so building the controller does
        /// not touch the database or any remote service.
        /// </summary>
        public SkypeOnlineController(Lazy<SecurityContext> securityContext,
                            Lazy<IPackageController> packageController,
                            Lazy<IOrganizationController> organizationController,
                            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
                            Lazy<IExchangeServerController> exchangeServerController,
                            Lazy<CoreEnterpriseServer.IUserController> userController,
                            Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
                            Lazy<ITaskManager> taskManager, 
                            Lazy<IDataProvider> dataProvider)
        {
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _securityContext = securityContext;
            _packageController = packageController;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _exchangeServerController = exchangeServerController;
            _userController = userController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
        }

        /// <summary>
        /// Applies a stored plan to one user on the remote tenant, then records the assignment in
        /// the database. A failure from the proxy returns the proxy's own result. A database
        /// failure returns this method's result with CANNOT_ADD_SKYPE_ONLINE_USER_TO_DATABASE. Any
        /// other exception yields CANNOT_SET_USERS_PLAN, with IsSuccess left false.
        /// </summary>
        public BoolResult SetSkypeOnlineUserPlan(int itemId, int? planItemId, int accountId, int planId)
        {
            var result = _taskManager.Value.StartResultTask<BoolResult>("MICROSOFT_ONLINE_SERVICES", "SET_SKYPE_ONLINE_USER_PLAN");
            try
            {
                // Writes the raw arguments into the task log; a null planItemId prints as an empty
                // value.
                _taskManager.Value.Write(string.Format("itemId={0}; planItemId={1}; accountId={2}; planId={3}", itemId, planItemId, accountId, planId));

                // The cast throws if the package item is not an Organization, and the outer catch
                // reports that as CANNOT_SET_USERS_PLAN.
                var org = (Organization) _packageController.Value.GetPackageItem(itemId);
                if (org == null)
                {
                    throw new ApplicationException(string.Format("Organization is null. ItemId={0}", itemId));
                }

                var settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);

                var microsoftOnlineServices = GetMicrosoftOnlineServices(org);

                // A null planItemId falls back to the organization's item id.
                // GetSkypeOnlineUserPlan reads the row by planId alone, so this value does not
                // change which plan is loaded.
                var corePlan = GetSkypeOnlineUserPlan(planItemId ?? itemId, planId);
                var organizationUser = _organizationController.Value.GetAccount(itemId, accountId);

                var tenatToAddUser = settings;

                // The remote change happens first. If the database write below then fails, the
                // remote plan stays applied and only the stored assignment is missing.
                var resSetUserPlan = microsoftOnlineServices.SetSkypeOnlineUserPlan(tenatToAddUser, org.OrganizationId, organizationUser.UserPrincipalName, organizationUser.AzureObjectId, corePlan);
                if (!resSetUserPlan.IsSuccess)
                {
                    // The proxy's result already carries its error codes, so that result is used
                    // to complete the task and is returned in place of the local one.
                    _taskManager.Value.CompleteResultTask(resSetUserPlan);
                    return resSetUserPlan;
                }

                try
                {
                    // Stores the link between the account and the plan id;
                    // GetSkypeOnlineUserPlanByAccountId later reads it back.
                    _dataProvider.Value.SetSkypeOnlineUserSkypeOnlineUserPlan(accountId, planId);
                }
                catch (Exception ex)
                {
                    _taskManager.Value.CompleteResultTask(result, "CANNOT_ADD_SKYPE_ONLINE_USER_TO_DATABASE", ex);
                    return result;
                }

                result.IsSuccess = true;

                _taskManager.Value.CompleteResultTask();
                return result;
            }
            catch (Exception ex)
            {
                _taskManager.Value.CompleteResultTask(result, "CANNOT_SET_USERS_PLAN", ex);
                return result;
            }
        }

        /// <summary>
        /// Sends a caller-supplied plan object to the remote tenant for one user without touching
        /// the database. The plan is not checked against quotas here, unlike AddSkypeOnlineUserPlan
        /// and UpdateSkypeOnlineUserPlan.
        /// </summary>
        public BoolResult SetSkypeOnlineUserGeneralSettings(int itemId, int accountId, SkypeOnlineUserPlan plan)
        {
            var result = _taskManager.Value.StartResultTask<BoolResult>("MICROSOFT_ONLINE_SERVICES", "SET_SKYPE_ONLINE_USER_PLAN");
            try
            {
                var org = (Organization)_packageController.Value.GetPackageItem(itemId);
                if (org == null)
                {
                    throw new ApplicationException(string.Format("Organization is null. ItemId={0}", itemId));
                }
                var settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);

                var microsoftOnlineServices = GetMicrosoftOnlineServices(org);
                
                var organizationUser = _organizationController.Value.GetAccount(itemId, accountId);

                // Uses the same proxy call as SetSkypeOnlineUserPlan. The only difference is that
                // the plan comes from the caller rather than from a stored row.
                var resSetUserPlan = microsoftOnlineServices.SetSkypeOnlineUserPlan(settings, org.OrganizationId, organizationUser.UserPrincipalName, organizationUser.AzureObjectId, plan);
                if (!resSetUserPlan.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(resSetUserPlan);
                    return resSetUserPlan;
                }


                
                result.IsSuccess = true;

                _taskManager.Value.CompleteResultTask();
                return result;
            }
            catch (Exception ex)
            {
                _taskManager.Value.CompleteResultTask(result, "CANNOT_SET_USERS_PLAN", ex);
                return result;
            }
        }

        /// <summary>
        /// Two steps are needed because the proxy is chosen by the online-services id of the
        /// organization's package together with the organization's item id.
        /// </summary>
        private MicrosoftOnlineServices GetMicrosoftOnlineServices(Organization org)
        {
            var mosId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
            return _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosId, org.Id);
        }

        /// <summary>
        /// Loads one plan row by planId and upgrades its legacy flags. The itemID argument is not
        /// used. Errors are logged through the task manager and rethrown, and the finally block
        /// always closes the task.
        /// </summary>
        public SkypeOnlineUserPlan GetSkypeOnlineUserPlan(int itemID, int planId)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_SKYPE_ONLINE_USERPLAN", planId);

            try
            {
                // FillObjectFromDataReader builds one object from the reader. If no row exists the
                // result can be null, and RestoreObsoleteValuesIfNeed skips nulls.
                var plan = ObjectUtils.FillObjectFromDataReader<SkypeOnlineUserPlan>(_dataProvider.Value.GetSkypeOnlineUserPlan(planId));

                RestoreObsoleteValuesIfNeed(plan);

                return plan;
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
        /// Copies older flag fields into their newer fields, but only in one direction. A newer
        /// flag is only ever switched from false to true and is never cleared here. Example:
        /// EnterpriseVoice true and EnterpriseVoiceEnabled false give EnterpriseVoiceEnabled true,
        /// while EnterpriseVoice false leaves the newer flag as it was.
        /// </summary>
        private void RestoreObsoleteValuesIfNeed(SkypeOnlineUserPlan plan)
        {
            if (plan != null)
            {
                if (!plan.EnterpriseVoiceEnabled && plan.EnterpriseVoice)
                {
                    plan.EnterpriseVoiceEnabled = plan.EnterpriseVoice;
                }
                if (!plan.EnableOutsideVoice && plan.MobilityEnableOutsideVoice)
                {
                    plan.EnableOutsideVoice = plan.MobilityEnableOutsideVoice;
                }
                if (!plan.EnableMobility && plan.Mobility)
                {
                    plan.EnableMobility = plan.Mobility;
                }
                // The single legacy Federation flag feeds three newer flags: AllowIPVideo,
                // EnableFederationAccess and EnableOutsideAccess. A plan with Federation true
                // therefore gets all three set.
                if (!plan.AllowIPVideo && plan.Federation)
                {
                    plan.AllowIPVideo = plan.Federation;
                }
                if(!plan.EnableFederationAccess && plan.Federation)
                {
                    plan.EnableFederationAccess = plan.Federation;
                }
                if (!plan.EnableOutsideAccess && plan.Federation)
                {
                    plan.EnableOutsideAccess = plan.Federation;
                }
            }
        }

        /// <summary>
        /// Stores a new plan for the organization after trimming it to the package quotas, and
        /// returns the id from the data provider. A negative account-check code is returned before
        /// any task starts. A missing organization returns -1, and the finally block still closes
        /// the task.
        /// </summary>
        public int AddSkypeOnlineUserPlan(int itemID, SkypeOnlineUserPlan plan)
        {
            // check account
            int accountCheck = _securityContext.Value.CheckAccount(CoreEnterpriseServer.DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            // start task
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "ADD_SKYPE_ONLINE_USERPLAN", itemID);

            try
            {
                var org = GetOrganization(itemID);
                if (org == null)
                {
                    return -1;
                }

                var cntx = _packageController.Value.GetPackageContext(org.PackageId);
                // Mutates the caller's plan object in place, so the caller sees the quota-trimmed
                // values after this call.
                CorrectingPlanAccordingQuotaAndEtc(plan, cntx);

                return _dataProvider.Value.AddSkypeOnlineUserPlan(itemID, plan);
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
        /// Trims a plan to what the package allows. Each feature stays on only if it was requested
        /// and its quota converts to true, so a numeric quota of 0 turns it off and any nonzero
        /// value keeps it. Example: AllowIPVideo true with a conferencing quota of 0 ends false.
        /// </summary>
        private void CorrectingPlanAccordingQuotaAndEtc(SkypeOnlineUserPlan plan, CoreEnterpriseServer.PackageContext cntx)
        {
            plan.AllowIPVideo = plan.AllowIPVideo && Convert.ToBoolean(cntx.Quotas["Mos.SkypeOnlineConferencing"].QuotaAllocatedValue);
            plan.EnterpriseVoiceEnabled = plan.EnterpriseVoiceEnabled &&
                                          Convert.ToBoolean(cntx.Quotas["Mos.SkypeOnlineEnterpriseVoice"].QuotaAllocatedValue);
            // Without enterprise voice the voice policy and the dial plan policy are meaningless,
            // so both are cleared to null.
            if (!plan.EnterpriseVoiceEnabled)
            {
                plan.TelephonyVoicePolicy = null;
            }
            if (!plan.EnterpriseVoiceEnabled)
            {
                plan.TelephonyDialPlanPolicy = null;
            }
            // IM is forced on for every stored plan, whatever the caller sent.
            plan.IM = true;
        }

        /// <summary>
        /// Returns null when the package item is missing; the cast throws if the item is of another
        /// type.
        /// </summary>
        private Organization GetOrganization(int itemId)
        {
            return (Organization) _packageController.Value.GetPackageItem(itemId);
        }

        /// <summary>
        /// Same quota trimming as AddSkypeOnlineUserPlan, but it overwrites the existing row.
        /// Returns 0 on success, -1 for a missing organization, and the negative account-check code
        /// when the account check fails.
        /// </summary>
        public int UpdateSkypeOnlineUserPlan(int itemID, SkypeOnlineUserPlan plan)
        {
            // check account
            int accountCheck = _securityContext.Value.CheckAccount(CoreEnterpriseServer.DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            // start task
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "UPDATE_SKYPE_ONLINE_USERPLAN", itemID);
            
            try
            {
                var org = GetOrganization(itemID);
                if (org == null)
                {
                    return -1;
                }

                var cntx = _packageController.Value.GetPackageContext(org.PackageId);
                CorrectingPlanAccordingQuotaAndEtc(plan, cntx);

                _dataProvider.Value.UpdateSkypeOnlineUserPlan(itemID, plan);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
            return 0;
        }

        /// <summary>
        /// Deletes by planId alone; itemID is only used as the task's item. It returns 0, and any
        /// database error is logged and rethrown.
        /// </summary>
        public int DeleteSkypeOnlineUserPlan(int itemID, int planId)
        {
            // check account
            int accountCheck = _securityContext.Value.CheckAccount(CoreEnterpriseServer.DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            // task started
            _taskManager.Value.StartTask("SKYPE_ONLINE", "DELETE_SKYPE_ONLINE_USERPLAN", itemID);

            try
            {
                _dataProvider.Value.DeleteSkypeOnlineUserPlan(planId);

                return 0;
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
        /// Passes Int32.MaxValue as the page size and an empty sort column, so every user comes
        /// back sorted by DisplayName in ascending order.
        /// </summary>
        public SkypeOnlineUsersPagedResult GetSkypeOnlineUsers(int itemId)
        {
            return GetSkypeOnlineUsersPaged(itemId, string.Empty, "asc", 0, Int32.MaxValue);
        }

        /// <summary>
        /// Reads all Skype users from the remote tenant, links each one to a local O365 account by
        /// user principal name, and attaches that account's stored plan id and name. Then it sorts
        /// and pages the list into result.Value. On failure the error is added both through the
        /// task manager and directly to the result, and result.Value stays unset.
        /// </summary>
        public SkypeOnlineUsersPagedResult GetSkypeOnlineUsersPaged(int itemId, string sortColumn, string sortDirection, int startRow, int count)
        {
            var result = _taskManager.Value.StartResultTask<SkypeOnlineUsersPagedResult>("MICROSOFT_ONLINE_SERVICES", "GET_SKYPE_ONLINE_USERS");
            try
            {
                var org = (Organization)_packageController.Value.GetPackageItem(itemId);
                if (org == null)
                {
                    throw new ApplicationException(string.Format("Organization is null. ItemId={0}", itemId));
                }

                var settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);

                var microsoftOnlineServices = GetMicrosoftOnlineServices(org);

                var skypeOnlineUsers = microsoftOnlineServices.GetSkypeOnlineUsers(settings);

                var orgUsers = _organizationController.Value.GetOrganizationAllUsers(itemId);
                foreach (var skypeOnlineUser in skypeOnlineUsers)
                {
                    // Matching ignores case and considers only accounts marked IsO365Account. A
                    // remote user with no such account keeps its default AccountID and plan
                    // fields.
                    var orgUser = orgUsers.FirstOrDefault(user => user.IsO365Account && String.Equals(user.UserPrincipalName, skypeOnlineUser.UserPrincipalName, StringComparison.CurrentCultureIgnoreCase));
                    if (orgUser != null)
                    {
                        skypeOnlineUser.AccountID = orgUser.AccountId;
                        var lyncUserPlan = GetSkypeOnlineUserPlan(orgUser);
                        if (lyncUserPlan != null)
                        {
                            skypeOnlineUser.LyncUserPlanId = lyncUserPlan.PlanId;
                            skypeOnlineUser.LyncUserPlanName = lyncUserPlan.PlanName;
                        }
                    }
                }

                // The filter is always empty here, so the Where clause keeps every user and only
                // sorting and paging apply.
                PrepareUsersListWithSortingAndFiltering(sortColumn, sortDirection, string.Empty, startRow, count, result,
                    skypeOnlineUsers);

                // Records the full remote count, not the page size, which lets callers compute the
                // number of pages.
                result.Value.RecordsCount = skypeOnlineUsers.Length;
            }
            catch (Exception ex)
            {
                _taskManager.Value.CompleteResultTask(result, "GET_SKYPE_ONLINE_USERS", ex);
                result.AddError("GET_SKYPE_ONLINE_USERS", ex);
                return result;
            }
            _taskManager.Value.CompleteResultTask();
            return result;
        }

        /// <summary>
        /// Fetches one remote user by principal name and Azure object id, and decorates it the same
        /// way as the paged list. Any exception returns null. If withLogging is true, the error is
        /// first recorded in a new result task; the polling loop in AssignSkypeOnlineUserPlanIfNeed
        /// passes false so that repeated misses are not logged.
        /// </summary>
        public SkypeOnlineUser GetSkypeOnlineUser(int itemId, int accountId, bool withLogging = true)
        {
            try
            {
                var org = (Organization)_packageController.Value.GetPackageItem(itemId);
                if (org == null)
                {
                    throw new ApplicationException(String.Format("Organization is null. ItemId={0}", itemId));
                }

                var settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);

                var microsoftOnlineServices = GetMicrosoftOnlineServices(org);

                // The third argument passes false for this account lookup. If no account is found,
                // reading UserPrincipalName throws and the catch returns null.
                var orgUser = _organizationController.Value.GetAccount(itemId, accountId, false);
                var skypeOnlineUsers = microsoftOnlineServices.GetSkypeOnlineUser(settings,
                    orgUser.UserPrincipalName, orgUser.AzureObjectId);

                var orgUsers = _organizationController.Value.GetOrganizationAllUsers(itemId);
                foreach (var skypeOnlineUser in skypeOnlineUsers)
                {
                    // Unlike the paged list, this match does not require IsO365Account; only the
                    // principal names are compared, ignoring case.
                    var orgUs = orgUsers.FirstOrDefault(user => string.Equals(user.UserPrincipalName, skypeOnlineUser.UserPrincipalName,
                            StringComparison.CurrentCultureIgnoreCase));
                    if (orgUs != null)
                    {
                        skypeOnlineUser.AccountID = orgUs.AccountId;
                        var lyncUserPlan = GetSkypeOnlineUserPlan(orgUs);
                        if (lyncUserPlan != null)
                        {
                            skypeOnlineUser.LyncUserPlanId = lyncUserPlan.PlanId;
                            skypeOnlineUser.LyncUserPlanName = lyncUserPlan.PlanName;
                        }
                    }
                }

                // Returns null when the proxy finds no user, which the polling loop treats as not
                // yet provisioned.
                return skypeOnlineUsers.FirstOrDefault();
            }
            catch (Exception ex)
            {
                if (withLogging)
                {
                    var result = _taskManager.Value.StartResultTask<SkypeOnlineUsersPagedResult>("MICROSOFT_ONLINE_SERVICES",
                        "GET_SKYPE_ONLINE_USER");
                    _taskManager.Value.CompleteResultTask(result, "GET_SKYPE_ONLINE_USERS", ex);
                    result.AddError("GET_SKYPE_ONLINE_USERS", ex);
                }

                return null;
            }
        }

        /// <summary>
        /// Filters, sorts and pages the users into result.Value. Any sortDirection other than
        /// "asc", ignoring case, sorts descending. The column can be empty or DisplayName,
        /// UserPrincipalName or SipAddress; any other name sorts by LyncUserPlanName. Example:
        /// startRow 20 and count 10 give items 21 to 30 of the sorted list. RecordsCount is the
        /// unfiltered total.
        /// </summary>
        private void PrepareUsersListWithSortingAndFiltering(string sortColumn, string sortDirection, string filter, int startRow, int count,
            SkypeOnlineUsersPagedResult result, SkypeOnlineUser[] skypeOnlineUsers)
        {
            // ToLower throws on a null sortDirection, so callers must pass a value;
            // GetSkypeOnlineUsers passes "asc".
            if (sortDirection.ToLower() == "asc")
            {
                result.Value = new SkypeOnlineUsersPaged
                {
                    PageUsers = skypeOnlineUsers
                        .Where(user => string.IsNullOrEmpty(filter)
                                       || (string.IsNullOrEmpty(sortColumn) || sortColumn == "DisplayName" ? user.DisplayName.Contains(filter)
                                           : (sortColumn == "UserPrincipalName" ? user.UserPrincipalName.Contains(filter)
                                                : (sortColumn == "SipAddress" ? user.SipAddress.Contains(filter)
                                                    : !string.IsNullOrEmpty(user.LyncUserPlanName) && user.LyncUserPlanName.Contains(filter)))))
                        .OrderBy(user => string.IsNullOrEmpty(sortColumn) || sortColumn == "DisplayName" ? user.DisplayName
                                            : (sortColumn == "UserPrincipalName" ? user.UserPrincipalName
                                                : (sortColumn == "SipAddress" ? user.SipAddress
                                                    : user.LyncUserPlanName))).Skip(startRow).Take(count).ToArray(),
                    RecordsCount = skypeOnlineUsers.Length
                };
            }
            else
            {
                // Identical to the ascending branch except for OrderByDescending, so both branches
                // must be kept in step when columns are added.
                result.Value = new SkypeOnlineUsersPaged
                {
                    PageUsers = skypeOnlineUsers
                        .Where(user => string.IsNullOrEmpty(filter)
                                       || (string.IsNullOrEmpty(sortColumn) || sortColumn == "DisplayName" ? user.DisplayName.Contains(filter)
                                           : (sortColumn == "UserPrincipalName" ? user.UserPrincipalName.Contains(filter)
                                               : (sortColumn == "SipAddress" ? user.SipAddress.Contains(filter)
                                                    : !string.IsNullOrEmpty(user.LyncUserPlanName) && user.LyncUserPlanName.Contains(filter)))))
                        .OrderByDescending(user => string.IsNullOrEmpty(sortColumn) || sortColumn == "DisplayName" ? user.DisplayName
                                            : (sortColumn == "UserPrincipalName" ? user.UserPrincipalName
                                                : (sortColumn == "SipAddress" ? user.SipAddress
                                                    : user.LyncUserPlanName))).Skip(startRow).Take(count).ToArray(),
                    RecordsCount = skypeOnlineUsers.Length
                };
            }
        }

        /// <summary>
        /// Reads the remote general settings of one user and adds that account's stored plan id and
        /// name. If the account lookup returns null, no remote call is made and null is returned.
        /// Errors are logged and rethrown through WriteError.
        /// </summary>
        public SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(int itemId, int accountId)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_SKYPE_ONLINE_USER_GENERAL_SETTINGS");

            SkypeOnlineUser skypeOnlineUser = null;

            try
            {
                var org = (Organization)_packageController.Value.GetPackageItem(itemId);
                if (org == null)
                {
                    throw new ApplicationException(String.Format("Organization is null. ItemId={0}", itemId));
                }

                var settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);

                var microsoftOnlineServices = GetMicrosoftOnlineServices(org);

                var organizationUser = _organizationController.Value.GetAccount(itemId, accountId);
                if (organizationUser != null)
                {
                    skypeOnlineUser = microsoftOnlineServices.GetSkypeOnlineUserGeneralSettings(settings, org.OrganizationId, organizationUser.UserPrincipalName, organizationUser.AzureObjectId);
                }

                if (skypeOnlineUser != null)
                {
                    skypeOnlineUser.AccountID = organizationUser.AccountId;
                    // Reads the plan by account id without restoring legacy flags, because only
                    // PlanId and PlanName are copied onto the user.
                    var lyncUserPlan = ObjectUtils.FillObjectFromDataReader<SkypeOnlineUserPlan>(_dataProvider.Value.GetSkypeOnlineUserPlanByAccountId(accountId));
                    if (lyncUserPlan != null)
                    {
                        skypeOnlineUser.LyncUserPlanId = lyncUserPlan.PlanId;
                        skypeOnlineUser.LyncUserPlanName = lyncUserPlan.PlanName;
                    }
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.CompleteTask();

            return skypeOnlineUser;
        }

        /// <summary>
        /// Used by both user-listing methods to look up the stored plan of a matched account.
        /// </summary>
        private SkypeOnlineUserPlan GetSkypeOnlineUserPlan(OrganizationUser organizationUser)
        {
            return GetSkypeOnlineUserPlanByAccountId(organizationUser.AccountId);
        }

        /// <summary>
        /// Returns the first stored plan linked to the account, with legacy flags restored, or null
        /// when the account has no plan row.
        /// </summary>
        public SkypeOnlineUserPlan GetSkypeOnlineUserPlanByAccountId(int accountId)
        {
           var dr = _dataProvider.Value.GetSkypeOnlineUserPlanByAccountId(accountId);

            var plans = new List<SkypeOnlineUserPlan>();
            ObjectUtils.FillCollectionFromDataReader(plans, dr);

            var plan = plans.FirstOrDefault();
            RestoreObsoleteValuesIfNeed(plan);

            return plan;
        }

        /// <summary>
        /// Builds the plans visible to an organization. If the organization's user is a reseller,
        /// that organization's own plans come first. Otherwise the walk starts from the first
        /// organization of the user's first package. Plans of every owner up the chain are then
        /// appended. Each plan's IsDefault is set by comparing its id with the organization's
        /// stored default plan id.
        /// </summary>
        public List<SkypeOnlineUserPlan> GetSkypeOnlineUserPlans(int itemId)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_SKYPE_ONLINE_USERPLANS", itemId);

            try
            {
                var plans = new List<SkypeOnlineUserPlan>();
                // Reads the user linked to the organization item; a null user would throw on the
                // Role check below.
                var user = ObjectUtils.FillObjectFromDataReader<CoreEnterpriseServer.UserInfo>(_dataProvider.Value.GetUserByExchangeOrganizationIdInternally(itemId));

                if (user.Role == CoreEnterpriseServer.UserRole.Reseller)
                {
                    GetSkypeOnlineUserPlansByCustomer(itemId, user, ref plans);
                }
                else
                {
                    GetSkypeOnlineUserPlansByCustomer(0, user, ref plans);
                }

                var organization = ObjectUtils.FillObjectFromDataReader<ExchangeOrganization>(_dataProvider.Value.GetExchangeOrganization(itemId));

                if (organization != null)
                {
                    foreach (var skypeOnlineUserPlan in plans)
                    {
                        // At most the plans whose id equals SkypeOnlineUserPlanID are marked
                        // default, and all others are explicitly set to false. If the organization
                        // row is missing, IsDefault keeps its loaded values.
                        skypeOnlineUserPlan.IsDefault = skypeOnlineUserPlan.PlanId == organization.SkypeOnlineUserPlanID;
                    }
                }

                return plans;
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
        /// Appends one customer's plans and then recurses into the customer's owner. The recursion
        /// stops only when the owner lookup yields null. A positive itemId reads that
        /// organization's plans. Otherwise the first organization found for the customer is used,
        /// and -1 means no organization, so no plans are added.
        /// </summary>
        private void GetSkypeOnlineUserPlansByCustomer(int itemId, CoreEnterpriseServer.UserInfo customer, ref List<SkypeOnlineUserPlan> plans)
        {
            if (customer != null)
            {
                List<Organization> exchangeOrgs = null;

                // User id 1 reads the organizations of package 1 directly. Any other user goes
                // through the first package returned for that user.
                if (customer.UserId != 1)
                {
                    List<CoreEnterpriseServer.PackageInfo> userPackages = _packageController.Value.GetPackages(customer.UserId);

                    if (userPackages != null && userPackages.Count >= 1)
                    {
                        exchangeOrgs = _exchangeServerController.Value.GetExchangeOrganizationsInternal(userPackages[0].PackageId, false);
                    }
                }
                else
                {
                    exchangeOrgs = _exchangeServerController.Value.GetExchangeOrganizationsInternal(1, false);
                }

                int itemIdLookFor = -1;
                if (itemId > 0)
                {
                    itemIdLookFor = itemId;
                }
                else
                {
                    if (exchangeOrgs != null && exchangeOrgs.Count > 0)
                    {
                        itemIdLookFor = exchangeOrgs[0].Id;
                    }
                }

                if (itemIdLookFor != -1)
                {
                    // Legacy flags are restored on each plan before it is added, matching what the
                    // single-plan readers return.
                    var plansForUser = ObjectUtils.CreateListFromDataReader<SkypeOnlineUserPlan>(_dataProvider.Value.GetSkypeOnlineUserPlans(itemIdLookFor));

                    foreach (var userPlan in plansForUser)
                    {
                        RestoreObsoleteValuesIfNeed(userPlan);
                    }

                    plans.AddRange(plansForUser);
                }

                //call recursion
                var owner = _userController.Value.GetUserInternally(customer.OwnerId);
                // Always passes 0, so owners contribute the plans of their first organization
                // rather than of the original item.
                GetSkypeOnlineUserPlansByCustomer(0, owner, ref plans);
            }
        }



        /// <summary>
        /// Returns policy names of the given type and name. A non-negative itemId queries that one
        /// organization's tenant. A negative itemId searches the tenants of all organizations in
        /// the current user's packages and stops at the first tenant that yields any policy. Any
        /// exception is swallowed, so the result can be null.
        /// </summary>
        public string[] GetPolicyList(int itemId, LyncPolicyType type, string name)
        {
            string[] skypeOnlinePolicies = null;
            try
            {
                if (itemId >= 0)
                {
                    var org = (Organization) _packageController.Value.GetPackageItem(itemId);
                    if (org == null)
                    {
                        throw new ApplicationException(String.Format("Organization is null. ItemId={0}", itemId));
                    }
                    var settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                    skypeOnlinePolicies = GetMicrosoftOnlineServices(org).GetSkypeOnlinePolicyList(settings, type, name);

                }
                else
                {
                    var resultList = new List<string>();
                    // The package list is taken from the user in the security context, not from
                    // any argument.
                    var packages = _packageController.Value.GetMyPackages(_securityContext.Value.User.UserId);

                    foreach (var package in packages)
                    {
                        var orgList = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);

                        foreach (var org in orgList)
                        {
                            var settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(org.Id);
                            if (settings != null)
                            {
                                // Only organizations whose settings carry a TenantId are queried;
                                // the others are skipped.
                                if (settings.TenantId != null)
                                {
                                    // Drops names already collected. Because the loop returns as
                                    // soon as the list is not empty, this step only matters if an
                                    // earlier tenant returned an empty list.
                                    var polList = GetMicrosoftOnlineServices(org).GetSkypeOnlinePolicyList(settings, type, name).Where(s => !resultList.Contains(s)).ToList();
                                    resultList.AddRange(polList);

                                    if (resultList.Any())
                                    {
                                        return resultList.ToArray();
                                    }
                                }
                            }
                        }
                    }

                    // Reached only when no tenant returned a policy, so this is an empty array.
                    skypeOnlinePolicies = resultList.ToArray();
                }
            }
            catch (Exception)
            {
            }

            return skypeOnlinePolicies;
        }



        /// <summary>
        /// Stores the organization's default plan id, which GetSkypeOnlineUserPlans later compares
        /// to set IsDefault. Returns 1 on success and the negative account-check code when the
        /// check fails.
        /// </summary>
        public int SetOrganizationDefaultSkypeOnlineUserPlan(int itemId, int planId)
        {
            // check account
            int accountCheck = _securityContext.Value.CheckAccount(CoreEnterpriseServer.DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            // start task
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "SET_SKYPE_ONLINE_DEFAULTPLAN", itemId);

            try
            {
                _dataProvider.Value.SetOrganizationDefaultSkypeOnlineUserPlan(itemId, planId);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }

            return 1;
        }


        /// <summary>
        /// A positive planId lists the stored users of that plan from the database. Zero or a
        /// negative planId lists the remote users that have no linked plan, which are those whose
        /// LyncUserPlanId is still 0 after decoration.
        /// </summary>
        public List<SkypeOnlineUser> GetSkypeOnlineUsersByPlanId(int itemId, int planId)
        {
            if (planId > 0)
            {
                return ObjectUtils.CreateListFromDataReader<SkypeOnlineUser>(_dataProvider.Value.GetSkypeOnlineUsersByPlanId(itemId, planId));
            }

            // Calls the full unpaged listing. If that listing failed, result.Value is null and
            // this line throws.
            return GetSkypeOnlineUsers(itemId).Value.PageUsers.Where(user => user.LyncUserPlanId == 0).ToList();
        }

        /// <summary>
        /// Assigns a plan to a new user, but only when the offer includes the
        /// SkypeForBusinessOnline resource group. It returns true once a plan has been set, and it
        /// throws with the joined error codes if the assignment fails. When the user and their
        /// organization have no plan, the search moves up the chain of owners until a default plan
        /// is found or the chain ends.
        /// </summary>
        public bool AssignSkypeOnlineUserPlanIfNeed(string offerId, int itemId, int accountId, CoreEnterpriseServer.UserInfo selectedUser)
        {
            var userPlanIsSet = false;

            var offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId);

            var hasLync = offer.ResourceGroups.Any(g => g.Name == @"SkypeForBusinessOnline");

            if (hasLync)
            {
                var user = new SkypeOnlineUser();
                int n = 0;
                // Polls for the remote user up to 10 times with 5 seconds between tries, which is
                // at most about 50 seconds. It continues whether or not the user appeared.
                do
                {
                    System.Threading.Thread.Sleep(5000);

                    user = GetSkypeOnlineUser(itemId, accountId, false);
                    if (user != null)
                    {
                        break;
                    }
                    n++;
                } while (n < 10);

                // An existing stored plan for the account takes priority over any organization
                // default on every pass of the loop below.
                var corePlan = GetSkypeOnlineUserPlanByAccountId(accountId);

                var myItemId = itemId;
                CoreEnterpriseServer.UserInfo organizationSelectedUser = selectedUser;


                do
                {
                    var plans = GetSkypeOnlineUserPlans(myItemId);

                    // When the account has a stored plan, the first pass always finds it. The
                    // owner walk therefore only runs when the account has no plan and the current
                    // organization has no default.
                    var local = corePlan ?? plans.FirstOrDefault(p => p.IsDefault);

                    if (local != null)
                    {
                        // itemId stays the user's own organization for the remote call, while
                        // myItemId is passed as the item where the plan was found.
                        var response = SetSkypeOnlineUserPlan(itemId, myItemId, accountId, local.PlanId);

                        if (response.IsSuccess == false)
                        {
                            // Joins the error codes as "a; b; " and trims the trailing semicolon.
                            // Example: codes X and Y give "X; Y".
                            throw new Exception(String.Join("; ", response.ErrorCodes.Aggregate("", (s, s1) => s + s1 + "; ")).Trim().TrimEnd(';'));
                        }
                        userPlanIsSet = true;
                        break;
                    }

                    if (organizationSelectedUser == null)
                    {
                        break;
                    }

                    // Moves one level up, to the owner user and the first organization of that
                    // owner.
                    if (organizationSelectedUser.OwnerId != 0)
                    {
                        var ownerId = organizationSelectedUser.OwnerId;
                        if (ownerId == 0)
                        {
                            break;
                        }

                        organizationSelectedUser = _userController.Value.GetUser(ownerId);
                        myItemId = GetItemId(ownerId);
                    }
                    else
                    {
                        // With no owner left, it tries the selected user's own first organization
                        // once. Setting the user to null makes the next failed pass end the loop.
                        myItemId = GetItemId(organizationSelectedUser.Id);
                        organizationSelectedUser = null;
                    }



                } while (true);
            }
            return userPlanIsSet;
        }

        /// <summary>
        /// Returns the item id of the first organization in the user's first package, or 0 when
        /// there is none. User id 1 is handled by reading package 1 inside ExecuteBehalf(1, ...),
        /// so the lookup runs in that user's context.
        /// </summary>
        private int GetItemId(int userId)
        {
            int myItemId = 0;
            Organization[] orgs = null;
            if (userId != 1)
            {
                var userPackages = _packageController.Value.GetPackages(userId);
                if (userPackages != null && userPackages.Any())
                {
                    orgs = _exchangeServerController.Value.GetExchangeOrganizations(userPackages[0].PackageId, false).ToArray();
                }
            }
            else
            {
                // temporary switch to the root user
                _securityContext.Value.ExecuteBehalf(1, () =>
                {
                    orgs = _exchangeServerController.Value.GetExchangeOrganizations(1, false).ToArray();
                });
            }

            // GetLength(0) on this one-dimensional array equals its Length.
            if (orgs != null && orgs.GetLength(0) > 0)
            {
                myItemId = orgs[0].Id;
            }

            return myItemId;
        }

        #region Federation

        /// <summary>
        /// Runs the function and returns its value. A task entry is created only when the function
        /// throws: the task is opened, the optional extra info is written, the error is recorded,
        /// and the task is closed. Then the original exception is rethrown by the bare throw, which
        /// keeps its stack trace.
        /// </summary>
        private T FuncWithErrorLoging<T>(string taskName, Func<T> function, object additionalInfo = null)
        {
            try
            {
                return function();
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask(@"MICROSOFT_ONLINE_SERVICES", taskName);
                if (additionalInfo != null)
                {
                    _taskManager.Value.Write(additionalInfo.ToString());
                }
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();

                throw;
            }
        }

        /// <summary>
        /// Same error-only logging as FuncWithErrorLoging, for calls that return nothing.
        /// </summary>
        private void ActionWithErrorLoging(string taskName, Action action, object additionalInfo = null)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask(@"MICROSOFT_ONLINE_SERVICES", taskName);
                if (additionalInfo != null)
                {
                    _taskManager.Value.Write(additionalInfo.ToString());
                }
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();

                throw;
            }
        }

        /// <summary>
        /// Reads the tenant's federation settings through the proxy. A missing organization throws
        /// from GetOrganizationWithException, and that error is logged.
        /// </summary>
        public TenantFederationSettings GetFederationSettings(int itemId)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_GET_FEDERATION_SETTINGS",
                () =>
                {
                    var org = GetOrganizationWithException(itemId);
                    var outerTenantSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                    return GetMicrosoftOnlineServices(org).GetFederationSettings(outerTenantSettings);
                });
        }

        /// <summary>
        /// Passes the settings object as extra info, so its ToString text appears in the log if the
        /// call fails.
        /// </summary>
        public TenantFederationSettings SetFederationSettings(int itemId, TenantFederationSettings federationSettings)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_SET_FEDERATION_SETTINGS",
                () =>
                {
                    var org = GetOrganizationWithException(itemId);
                    var outterTenantSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                    return GetMicrosoftOnlineServices(org).SetFederationSettings(outterTenantSettings, federationSettings);
                }, federationSettings);
        }

        /// <summary>
        /// Throws ApplicationException with the item id when the package item is null. The
        /// federation methods rely on this so that their logged error names the missing item.
        /// </summary>
        private Organization GetOrganizationWithException(int itemId)
        {
            var org = (Organization)_packageController.Value.GetPackageItem(itemId);
            if (org == null)
            {
                throw new ApplicationException(String.Format("Organization is null. ItemId={0}", itemId));
            }
            return org;
        }

        /// <summary>
        /// Returns the domain list the proxy reports after changing the access type. The access
        /// type is logged if the call fails.
        /// </summary>
        public FederationDomain[] SetFederationExternalAccessType(int itemId, FederationExternalAccessType accessType)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_SET_FEDERATION_ACCESS_TYPE",
                () =>
                {
                    Organization org = GetOrganizationWithException(itemId);
                    var outerTenantSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                    return GetMicrosoftOnlineServices(org).SetFederationExternalAccessType(outerTenantSettings, accessType);
                }, accessType);
        }


        /// <summary>
        /// Changes one tenant flag; the boolean value is logged if the call fails.
        /// </summary>
        public void SetFederationAllowPublicUsers(int itemId, bool allowPublicUsers)
        {
            ActionWithErrorLoging("SKYPE_ONLINE_SET_ALLOW_PUBLIC_USERS",
                                                () =>
                                                    {
                                                        var org = GetOrganizationWithException(itemId);
                                                        var outterTenantSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                                                        GetMicrosoftOnlineServices(org).SetFederationAllowPublicUsers(outterTenantSettings, allowPublicUsers);
                                                    }, allowPublicUsers);
        }

        public FederationDomain[] GetFederationDomains(int itemId)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_GET_FEDERATION_DOMAINS",
                                                () =>
                                                    {
                                                        var org = GetOrganizationWithException(itemId);
                                                        var outterTenantSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                                                        return GetMicrosoftOnlineServices(org).GetFederationDomains(outterTenantSettings);
                                                    });
        }

        /// <summary>
        /// Returns the domain list from the proxy after the add. The domain name is logged if the
        /// call fails.
        /// </summary>
        public FederationDomain[] AddFederationDomain(int itemId, string domainName)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_ADD_FEDERATION_DOMAIN",
                    () =>
                    {
                        var org = GetOrganizationWithException(itemId);
                        var outterTenantSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                        return GetMicrosoftOnlineServices(org).AddFederationDomain(outterTenantSettings, domainName);
                    }, domainName);
        }

        /// <summary>
        /// The domain object is logged through its ToString if the call fails.
        /// </summary>
        public FederationDomain[] RemoveFederationDomain(int itemId, FederationDomain domain)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_REMOVE_FEDERATION_DOMAIN",
                                                () =>
                                            {
                                                var org = GetOrganizationWithException(itemId);
                                                var outerTenantSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                                                return GetMicrosoftOnlineServices(org).RemoveFederationDomain(outerTenantSettings, domain);
                                            }, domain);
        }

        /// <summary>
        /// On failure it logs "old -&gt; new status". Example: domainOld a, domainNew b and status
        /// S give "a -&gt; b S".
        /// </summary>
        public FederationDomain[] ChangeFederationDomain(int itemId, string domainOld, string domainNew, DomainStatus status)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_CHANGE_FEDERATION_DOMAIN",
                                                () =>
                                                    {
                                                        var org = GetOrganizationWithException(itemId);
                                                        var outerTenantSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                                                        return GetMicrosoftOnlineServices(org).ChangeFederationDomain(outerTenantSettings, domainOld, domainNew, status);
                                                    }, string.Format(@"{0} -> {1} {2}", domainOld, domainNew, status));
        }

        #endregion
    }
}
