/*
 * Manages Skype for Business Online for hosted organizations. It stores per-organization user
 * plans in the database, pushes a chosen plan to the remote service for one account, lists remote
 * users joined with local accounts and their plans, and reads or changes tenant federation
 * settings. Most remote calls follow the same order: load the organization package item (throwing
 * when it is missing), read its Office 365 settings with the password decrypted, then resolve the
 * MicrosoftOnlineServices proxy from the package's service id. Plans read from the database pass
 * through RestoreObsoleteValuesIfNeed, and plans being saved pass through quota correction first.
 * AssignSkypeOnlineUserPlanIfNeed ties these together: it waits for the remote user to appear,
 * then climbs the owner chain until a plan can be assigned.
 */
namespace TalleRex.EnterpriseServer
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	using TalleRex.EnterpriseServer.Code.HostedSolution;
	using TalleRex.Providers;
	using TalleRex.Providers.Common;
	using TalleRex.Providers.HostedSolution;
	using TalleRex.Providers.ResultObjects;
	using TalleRex.Server.Client;
	using System.Threading;
	using TalleRex.Providers.MicrosoftOnline;
	using TalleRex.Providers.MicrosoftOnlineServices.Office365;
	using Skype4BOnline = TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
    /// <summary>
    /// Instances come through the Singleton base. The class has no fields, so its state lives in
    /// the database, the remote service and the TaskManager log.
    /// </summary>
    public class SkypeOnlineController : Code.Common.Singleton<SkypeOnlineController>
    {
        /// <summary>
        /// Assigns a stored plan to one account in two steps: the plan is applied on the remote
        /// service first, and only after that succeeds is the account-to-plan link written to the
        /// database. planItemId picks the item the plan is looked up under and falls back to itemId
        /// when it is null.
        /// </summary>
        public BoolResult SetSkypeOnlineUserPlan(int itemId, int? planItemId, int accountId, int planId)
        {
            // This task result is what the database-failure and outer-exception paths return. A
            // remote failure returns the service's own result instead.
            BoolResult result = TaskManager.StartResultTask<BoolResult>("MICROSOFT_ONLINE_SERVICES", "SET_SKYPE_ONLINE_USER_PLAN");

            try
            {
                TaskManager.Write(string.Format("itemId={0}; planItemId={1}; accountId={2}; planId={3}", itemId, planItemId, accountId, planId));

                var org = (Organization)PackageController.GetPackageItem(itemId);
                if (org == null)
                {
                    throw new ApplicationException(string.Format("Organization is null. ItemId={0}", itemId));
                }

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                MicrosoftOnlineServices microsoftOnlineServices = GetMicrosoftOnlineServices(org);

                // GetSkypeOnlineUserPlan reads the plan by planId alone, so the item id passed
                // here does not affect which row is found.
                var userPlan = GetSkypeOnlineUserPlan(planItemId ?? itemId, planId);

                var user = OrganizationController.GetAccount(itemId, accountId, true);

                // The account is loaded with its Azure object id because the remote call
                // identifies the user by both UPN and that id.
                BoolResult boolResult = microsoftOnlineServices.SetSkypeOnlineUserPlan(o365Settings, org.OrganizationId, user.UserPrincipalName, user.AzureObjectId, userPlan);

                // On a remote failure the service's BoolResult is completed and returned as it is,
                // so the caller sees the remote error codes rather than a local code.
                if (!boolResult.IsSuccess)
                {
                    TaskManager.CompleteResultTask(boolResult);
                    return boolResult;
                }

                try
                {
                    // This runs only after the remote assignment succeeded. If it throws, the
                    // remote side already holds the new plan while the database still holds the
                    // old link, and the caller gets CANNOT_ADD_SKYPE_ONLINE_USER_TO_DATABASE.
                    DataProvider.SetSkypeOnlineUserSkypeOnlineUserPlan(accountId, planId);
                }
                catch (Exception ex)
                {
                    TaskManager.CompleteResultTask(result, "CANNOT_ADD_SKYPE_ONLINE_USER_TO_DATABASE", ex);
                    return result;
                }

                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                TaskManager.CompleteResultTask(result, "CANNOT_SET_USERS_PLAN", ex);
                return result;
            }

            // The task is completed without arguments on success, after IsSuccess has been set.
            TaskManager.CompleteResultTask();
            return result;
        }

        /// <summary>
        /// Same remote flow as SetSkypeOnlineUserPlan, but it sends the caller's plan object as
        /// given. It does not load a plan from the database, correct it against quotas, or write
        /// any account-to-plan link.
        /// </summary>
        public BoolResult SetSkypeOnlineUserGeneralSettings(int itemId, int accountId, Skype4BOnline.SkypeOnlineUserPlan plan)
        {
            BoolResult result = TaskManager.StartResultTask<BoolResult>("MICROSOFT_ONLINE_SERVICES", "SET_SKYPE_ONLINE_USER_PLAN");

            try
            {
                var org = (Organization)PackageController.GetPackageItem(itemId);
                if (org == null)
                {
                    throw new ApplicationException(string.Format("Organization is null. ItemId={0}", itemId));
                }

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                MicrosoftOnlineServices microsoftOnlineServices = GetMicrosoftOnlineServices(org);

                var user = OrganizationController.GetAccount(itemId, accountId, true);


                BoolResult boolResult = microsoftOnlineServices.SetSkypeOnlineUserPlan(o365Settings, org.OrganizationId, user.UserPrincipalName, user.AzureObjectId, plan);

                if (!boolResult.IsSuccess)
                {
                    // The remote result is returned directly, so its error codes reach the caller
                    // unchanged.
                    TaskManager.CompleteResultTask(boolResult);
                    return boolResult;
                }

                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                TaskManager.CompleteResultTask(result, "CANNOT_SET_USERS_PLAN", ex);
                return result;
            }

            TaskManager.CompleteResultTask();
            return result;
        }

        /// <summary>
        /// Resolves the remote proxy from the service id bound to the organization's package,
        /// together with the organization's item id.
        /// </summary>
        private static MicrosoftOnlineServices GetMicrosoftOnlineServices(Organization org)
        {
            return MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(
                MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId),
                org.Id);
        }

        /// <summary>
        /// Loads one plan row by planId, logging under a task that is completed whether the read
        /// succeeds or throws. The itemID parameter is not used.
        /// </summary>
        public Skype4BOnline.SkypeOnlineUserPlan GetSkypeOnlineUserPlan(int itemID, int planId)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_SKYPE_ONLINE_USERPLAN", planId);

            try
            {
                var plan = ObjectUtils.FillObjectFromDataReader<Skype4BOnline.SkypeOnlineUserPlan>(
                            DataProvider.GetSkypeOnlineUserPlan(planId));

                // Upgrades legacy flag values before the plan leaves the controller.
                RestoreObsoleteValuesIfNeed(plan);

                return plan;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Carries old flag columns into their newer counterparts. A newer flag is only ever
        /// switched on, never off. Example: with EnterpriseVoice true and EnterpriseVoiceEnabled
        /// false, EnterpriseVoiceEnabled becomes true, but a true newer flag stays true whatever
        /// the legacy value is. A null plan is ignored, so callers can pass the result of
        /// FirstOrDefault directly.
        /// </summary>
        private void RestoreObsoleteValuesIfNeed(Skype4BOnline.SkypeOnlineUserPlan plan)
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

                // The legacy Federation flag feeds three newer flags: AllowIPVideo,
                // EnableFederationAccess and EnableOutsideAccess.
                if (!plan.AllowIPVideo && plan.Federation)
                {
                    plan.AllowIPVideo = plan.Federation;
                }

                if (!plan.EnableFederationAccess && plan.Federation)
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
        /// Creates a plan for an organization and returns the new id from the data layer. It
        /// returns the negative account-check code for demo accounts, and -1 when itemID is not an
        /// organization.
        /// </summary>
        public int AddSkypeOnlineUserPlan(int itemID, Skype4BOnline.SkypeOnlineUserPlan plan)
        {
            // The account check runs before any task starts, so a rejected call leaves no task
            // entry.
            int accountCheck = SecurityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADD_SKYPE_ONLINE_USERPLAN", itemID);

            try
            {
                var org = GetOrganization(itemID);
                if (org == null) return -1;

                var cntx = PackageController.GetPackageContext(org.PackageId);

                // The plan is changed in place, so the caller's object also holds the corrected
                // values after the call.
                CorrectingPlanAccordingQuotaAndEtc(plan, cntx);

                return DataProvider.AddSkypeOnlineUserPlan(itemID, plan);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Clears plan features the package quotas do not allow. Each quota value is converted to
        /// bool and ANDed with the requested flag, so a zero allocated value forces the flag off.
        /// Example: AllowIPVideo true with a conferencing quota of 0 gives false, while a false
        /// flag stays false whatever the quota.
        /// </summary>
        private static void CorrectingPlanAccordingQuotaAndEtc(Skype4BOnline.SkypeOnlineUserPlan plan, PackageContext cntx)
        {
            plan.AllowIPVideo = plan.AllowIPVideo & Convert.ToBoolean(cntx.Quotas["Mos.SkypeOnlineConferencing"].QuotaAllocatedValue);
            plan.EnterpriseVoiceEnabled = plan.EnterpriseVoiceEnabled & Convert.ToBoolean(cntx.Quotas["Mos.SkypeOnlineEnterpriseVoice"].QuotaAllocatedValue);
            // Without enterprise voice, the voice and dial-plan policy names are dropped so no
            // policy is stored for a feature the plan lacks.
            if (!plan.EnterpriseVoiceEnabled)
            {
                plan.TelephonyVoicePolicy = null;
            }
            if (!plan.EnterpriseVoiceEnabled)
            {
                plan.TelephonyDialPlanPolicy = null;
            }
            // IM is set on every plan that passes through here, whatever the caller sent.
            plan.IM = true;
        }

        private Organization GetOrganization(int itemId)
        {
            return ((Organization)PackageController.GetPackageItem(itemId));
        }

        /// <summary>
        /// Same correction as AddSkypeOnlineUserPlan, then an update keyed by itemID. It returns 0
        /// on success, the negative account-check code for demo accounts, and -1 for a missing
        /// organization.
        /// </summary>
        public int UpdateSkypeOnlineUserPlan(int itemID, Skype4BOnline.SkypeOnlineUserPlan plan)
        {
            int accountCheck = SecurityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "UPDATE_SKYPE_ONLINE_USERPLAN", itemID);

            try
            {
                var org = GetOrganization(itemID);
                if (org == null) return -1;

                var cntx = PackageController.GetPackageContext(org.PackageId);

                CorrectingPlanAccordingQuotaAndEtc(plan, cntx);

                DataProvider.UpdateSkypeOnlineUserPlan(itemID, plan);

            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }

            return 0;
        }

        /// <summary>
        /// Deletes the plan row by planId alone. itemID only labels the task.
        /// </summary>
        public int DeleteSkypeOnlineUserPlan(int itemID, int planId)
        {
            // check account
            int accountCheck = SecurityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            TaskManager.StartTask("SKYPE_ONLINE", "DELETE_SKYPE_ONLINE_USERPLAN", itemID);

            try
            {
                DataProvider.DeleteSkypeOnlineUserPlan(planId);


                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the whole list: an empty sort column means DisplayName ascending, start row 0,
        /// and Int32.MaxValue as the page size.
        /// </summary>
        public SkypeOnlineUsersPagedResult GetSkypeOnlineUsers(int itemId)
        {
            return GetSkypeOnlineUsersPaged(itemId, String.Empty, "asc", 0, Int32.MaxValue);
        }

        /// <summary>
        /// Lists the tenant's remote Skype users and enriches each with the local account id and
        /// assigned plan before sorting and paging. Errors are not thrown: they are recorded on the
        /// returned result under GET_SKYPE_ONLINE_USERS.
        /// </summary>
        public SkypeOnlineUsersPagedResult GetSkypeOnlineUsersPaged(int itemId, string sortColumn,
            string sortDirection, int startRow, int count)
        {
            var result = TaskManager.StartResultTask<SkypeOnlineUsersPagedResult>("MICROSOFT_ONLINE_SERVICES", "GET_SKYPE_ONLINE_USERS");
            try
            {
                var org = (Organization)PackageController.GetPackageItem(itemId);
                if (org == null)
                {
                    throw new ApplicationException(string.Format("Organization is null. ItemId={0}", itemId));
                }

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                // The user list comes from the remote service, so its contents reflect the tenant
                // rather than the local database.
                Skype4BOnline.SkypeOnlineUser[] users = GetMicrosoftOnlineServices(org).GetSkypeOnlineUsers(o365Settings);
                OrganizationUser[] organizationUsers = OrganizationController.GetOrganizationAllUsers(itemId);

                // A remote user is linked only to a local account flagged IsO365Account with the
                // same UPN under a case-insensitive comparison. Users without such a match keep
                // AccountID and plan fields unset.
                foreach (var skypeOnlineUser in users)
                {
                    OrganizationUser user = organizationUsers.FirstOrDefault(user1 => user1.IsO365Account 
                        && String.Equals(user1.UserPrincipalName, skypeOnlineUser.UserPrincipalName, StringComparison.CurrentCultureIgnoreCase));
                    if (user != null)
                    {
                        skypeOnlineUser.AccountID = user.AccountId;
                        Skype4BOnline.SkypeOnlineUserPlan plan = GetSkypeOnlineUserPlan(user);
                        if (plan != null)
                        {
                            skypeOnlineUser.LyncUserPlanId = plan.PlanId;
                            skypeOnlineUser.LyncUserPlanName = plan.PlanName;
                        }
                    }
                }

                // The filter is an empty string, and Contains("") is true for any non-null value.
                // So only users with no plan name are dropped, and only when the sort column is
                // not one of the three named columns.
                PrepareUsersListWithSortingAndFiltering(sortColumn, sortDirection, "", startRow, count, result, users);

                // RecordsCount is the total number of remote users, not the number left after
                // filtering or paging.
                result.Value.RecordsCount = users.Length;
            }
            catch (Exception ex)
            {
                TaskManager.CompleteResultTask(result, "GET_SKYPE_ONLINE_USERS", ex);

                result.AddError("GET_SKYPE_ONLINE_USERS", ex);

                return result;
            }

            TaskManager.CompleteResultTask();
            return result;
        }

        /// <summary>
        /// Reads one remote user and enriches it like the paged list. It returns null on any
        /// exception, and writes an error task only when withLogging is true, which lets a polling
        /// caller retry quietly.
        /// </summary>
        public Skype4BOnline.SkypeOnlineUser GetSkypeOnlineUser(int itemId, int accountId, bool withLogging = true)
        {
            try
            {
                var org = (Organization)PackageController.GetPackageItem(itemId);
                if (org == null)
                {
                    throw new ApplicationException(string.Format("Organization is null. ItemId={0}", itemId));
                }

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                MicrosoftOnlineServices microsoftOnlineServices = GetMicrosoftOnlineServices(org);

                // The account is loaded with false for the third argument, unlike the set methods,
                // which pass true.
                OrganizationUser user = OrganizationController.GetAccount(itemId, accountId, false);

                var users = microsoftOnlineServices.GetSkypeOnlineUser(o365Settings, user.UserPrincipalName, user.AzureObjectId);

                var organizationUsers = OrganizationController.GetOrganizationAllUsers(itemId);

                foreach (var skypeOnlineUser in users)
                {
                    // Unlike the paged list, this match does not require IsO365Account, so any
                    // local user with the same UPN is linked.
                    var user1 = organizationUsers.FirstOrDefault(user2 =>
                        String.Equals(user2.UserPrincipalName, skypeOnlineUser.UserPrincipalName,
                            StringComparison.CurrentCultureIgnoreCase));

                    if (user1 != null)
                    {
                        skypeOnlineUser.AccountID = user1.AccountId;

                        Skype4BOnline.SkypeOnlineUserPlan plan = GetSkypeOnlineUserPlan(user1);
                        if (plan != null)
                        {
                            skypeOnlineUser.LyncUserPlanId = plan.PlanId;
                            skypeOnlineUser.LyncUserPlanName = plan.PlanName;
                        }
                    }
                }

                // The remote call returns a collection. Only its first element is returned, or
                // null when it is empty.
                return users.FirstOrDefault();
            }
            catch (Exception ex)
            {
                if (withLogging)
                {
                    // The task is started here, only after the failure, so successful calls leave
                    // no log entry.
                    var res = TaskManager.StartResultTask<SkypeOnlineUsersPagedResult>("MICROSOFT_ONLINE_SERVICES", "GET_SKYPE_ONLINE_USER");
                    TaskManager.CompleteResultTask(res, "GET_SKYPE_ONLINE_USERS", ex);
                    res.AddError("GET_SKYPE_ONLINE_USERS", ex);
                }

                return null;
            }
        }

        /// <summary>
        /// Builds the page in result.Value by filtering on the column chosen by sortColumn,
        /// ordering by that same column, then skipping startRow and taking count. An empty
        /// sortColumn or DisplayName selects DisplayName, UserPrincipalName and SipAddress select
        /// themselves, and any other value selects the plan name. Example: startRow 20 and count 10
        /// return the 21st to 30th users in sort order.
        /// </summary>
        private static void PrepareUsersListWithSortingAndFiltering(string sortColumn, string sortDirection, string filter, int startRow,
            int count, SkypeOnlineUsersPagedResult result, Skype4BOnline.SkypeOnlineUser[] skypeOnlineUsers)
        {
            // Only a case-insensitive "asc" sorts ascending. Any other direction string sorts
            // descending.
            if (sortDirection.ToLower() == "asc")
            {
                result.Value = new Skype4BOnline.SkypeOnlineUsersPaged
                {
                    PageUsers =
                        skypeOnlineUsers.Where(
                            user =>
                                String.IsNullOrEmpty(sortColumn) || sortColumn == "DisplayName"
                                    ? user.DisplayName.Contains(filter)
                                    : (sortColumn == "UserPrincipalName"
                                        ? user.UserPrincipalName.Contains(filter)
                                        : (sortColumn == "SipAddress"
                                            ? user.SipAddress.Contains(filter)
                                            : (!String.IsNullOrEmpty(user.LyncUserPlanName) && user.LyncUserPlanName.Contains(filter))))).
                            OrderBy(
                                user =>
                                    String.IsNullOrEmpty(sortColumn) || sortColumn == "DisplayName"
                                        ? user.DisplayName
                                        : (sortColumn == "UserPrincipalName"
                                            ? user.UserPrincipalName
                                            : (sortColumn == "SipAddress" ? user.SipAddress : user.LyncUserPlanName))).
                            Skip(startRow).Take(count).ToArray(),

                    RecordsCount = skypeOnlineUsers.Length
                };
            }
            else
            {
                // Same filter and key as the ascending branch, ordered descending.
                result.Value = new Skype4BOnline.SkypeOnlineUsersPaged
                {
                    PageUsers = skypeOnlineUsers.Where(
                        user =>
                            String.IsNullOrEmpty(sortColumn) || sortColumn == "DisplayName"
                                ? user.DisplayName.Contains(filter)
                                : (sortColumn == "UserPrincipalName"
                                    ? user.UserPrincipalName.Contains(filter)
                                    : (sortColumn == "SipAddress"
                                        ? user.SipAddress.Contains(filter)
                                        : (!String.IsNullOrEmpty(user.LyncUserPlanName) && user.LyncUserPlanName.Contains(filter))))).
                        OrderByDescending(
                            user =>
                                String.IsNullOrEmpty(sortColumn) || sortColumn == "DisplayName"
                                    ? user.DisplayName
                                    : (sortColumn == "UserPrincipalName"
                                        ? user.UserPrincipalName
                                        : (sortColumn == "SipAddress" ? user.SipAddress : user.LyncUserPlanName))).
                        Skip(startRow).Take(count).ToArray(),

                    RecordsCount = skypeOnlineUsers.Length
                };
            }
        }

        /// <summary>
        /// Reads one user's general settings from the remote service and attaches the local account
        /// id and plan. It returns null when the account or the remote user is not found.
        /// Exceptions are rethrown through TaskManager.WriteError.
        /// </summary>
        public Skype4BOnline.SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(int itemId, int accountId)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_SKYPE_ONLINE_USER_GENERAL_SETTINGS");

            Skype4BOnline.SkypeOnlineUser user = null;

            try
            {
                var org = (Organization)PackageController.GetPackageItem(itemId);
                if (org == null)
                {
                    throw new ApplicationException(string.Format("Organization is null. ItemId={0}", itemId));
                }

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                MicrosoftOnlineServices microsoftOnlineServices = GetMicrosoftOnlineServices(org);

                var user1 = OrganizationController.GetAccount(itemId, accountId, true);

                // The remote call is skipped when the account lookup returns null, leaving user
                // null.
                if (user1 != null)
                {
                    user = microsoftOnlineServices.GetSkypeOnlineUserGeneralSettings(
                    o365Settings,
                    org.OrganizationId, user1.UserPrincipalName, user1.AzureObjectId);
                }

                if (user != null)
                {
                    user.AccountID = user1.AccountId;
                    // The plan row is read straight from the data reader here, without
                    // RestoreObsoleteValuesIfNeed.
                    var plan = ObjectUtils.FillObjectFromDataReader<Skype4BOnline.SkypeOnlineUserPlan>(DataProvider.GetSkypeOnlineUserPlanByAccountId(accountId));
                    if (plan != null)
                    {
                        user.LyncUserPlanId = plan.PlanId;
                        user.LyncUserPlanName = plan.PlanName;
                    }
                }

            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }

            TaskManager.CompleteTask();

            return user;
        }

        /// <summary>
        /// Looks up the plan by the organization user's account id.
        /// </summary>
        private Skype4BOnline.SkypeOnlineUserPlan GetSkypeOnlineUserPlan(OrganizationUser organizationUser)
        {
            return GetSkypeOnlineUserPlanByAccountId(organizationUser.AccountId);
        }

        /// <summary>
        /// Returns the account's plan with legacy flags restored, or null when the account has no
        /// plan row. Only the first row is used when the reader yields several.
        /// </summary>
        public Skype4BOnline.SkypeOnlineUserPlan GetSkypeOnlineUserPlanByAccountId(int accountId)
        {
            IDataReader reader = DataProvider.GetSkypeOnlineUserPlanByAccountId(accountId);

            var userPlans = new List<Skype4BOnline.SkypeOnlineUserPlan>();
            ObjectUtils.FillCollectionFromDataReader(userPlans, reader);
            var plan = userPlans.FirstOrDefault();

            RestoreObsoleteValuesIfNeed(plan);

            return plan;
        }

        /// <summary>
        /// Collects the plans visible to an organization: its own plans when the organization's
        /// owner has the User role, otherwise plans found by walking up the owner chain. Each plan
        /// is then marked IsDefault when its id equals the organization's default plan id.
        /// </summary>
        public List<Skype4BOnline.SkypeOnlineUserPlan> GetSkypeOnlineUserPlans(int itemId)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_SKYPE_ONLINE_USERPLANS", itemId);

            try
            {
                var result = new List<Skype4BOnline.SkypeOnlineUserPlan>();
                var customer = ObjectUtils.FillObjectFromDataReader<UserInfo>(DataProvider.GetUserByExchangeOrganizationIdInternally(itemId));

                // For the User role the organization's own item id is used. Other roles pass 0,
                // which makes the collector use the first organization of the customer's first
                // package.
                if (customer.Role == UserRole.User)
                {
                    GetSkypeOnlineUserPlansByCustomer(itemId, customer, ref result);
                }
                else
                {
                    GetSkypeOnlineUserPlansByCustomer(0, customer, ref result);
                }

                var org = ObjectUtils.FillObjectFromDataReader<ExchangeOrganization>(DataProvider.GetExchangeOrganization(itemId));
                // When no organization row is found, every plan keeps the IsDefault value it was
                // read with.
                if (org != null)
                    foreach (var r in result)
                    {
                        r.IsDefault = r.PlanId == org.SkypeOnlineUserPlanID;
                    }

                return result;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Appends plans for this customer, then recurses into the owner and stops when a lookup
        /// returns null. Example: for a user owned by a reseller owned by UserId 1, plans are added
        /// for the given item, then for the reseller's first organization, then for the first
        /// organization of package 1, in that order. Duplicates across levels are not removed.
        /// </summary>
        private void GetSkypeOnlineUserPlansByCustomer(int itemId, UserInfo customer, ref List<Skype4BOnline.SkypeOnlineUserPlan> plans)
        {
            if (customer != null)
            {
                List<Organization> orgs = null;
                // Organizations come from the first package of the customer. UserId 1 is instead
                // read from package 1 directly.
                if (customer.UserId != 1)
                {
                    var packages = PackageController.GetPackages(customer.UserId);
                    if (packages != null && packages.Count > 0)
                    {
                        orgs = ExchangeServerController.GetExchangeOrganizationsInternal(packages[0].PackageId, false);
                    }
                }
                else
                {
                    orgs = ExchangeServerController.GetExchangeOrganizationsInternal(1, false);
                }

                // An explicit itemId wins. Otherwise the first organization found is used, and -1
                // means no plans are added at this level, although the walk to the owner
                // continues.
                int orgId = -1;
                if (itemId > 0)
                {
                    orgId = itemId;
                }
                else if (orgs != null && orgs.Count > 0)
                {
                    orgId = orgs[0].Id;
                }

                if (orgId != -1)
                {
                    var orgPlans = ObjectUtils.CreateListFromDataReader<Skype4BOnline.SkypeOnlineUserPlan>(
                        DataProvider.GetSkypeOnlineUserPlans(
                            orgId));

                    foreach (var pl in orgPlans)
                    {
                        RestoreObsoleteValuesIfNeed(pl);
                    }

                    plans.AddRange(orgPlans);
                }


                // The owner is always visited with itemId 0, so only the starting level can use a
                // specific organization.
                var parent = UserController.GetUserInternally(customer.OwnerId);
                GetSkypeOnlineUserPlansByCustomer(0, parent, ref plans);
            }
        }

        /// <summary>
        /// Returns remote policy names of the given type and name. A non-negative itemId queries
        /// that organization. A negative one searches the organizations of the current user's
        /// packages and returns the list from the first organization that yields any names. Any
        /// exception is swallowed, so the result is whatever resArray held, null unless it was
        /// assigned.
        /// </summary>
        public string[] GetPolicyList(int itemId, LyncPolicyType type, string name)
        {
            string[] resArray = null;
            try
            {
                if (itemId >= 0)
                {
                    var org = (Organization)PackageController.GetPackageItem(itemId);
                    if (org == null)
                    {
                        throw new ApplicationException(string.Format("Organization is null. ItemId={0}", itemId));
                    }

                    OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                    resArray = GetMicrosoftOnlineServices(org).GetSkypeOnlinePolicyList(o365Settings, type, name);
                }
                else
                {
                    var resultList = new List<string>();
                    var packages = PackageController.GetMyPackages(SecurityContext.User.UserId);

                    foreach (var package in packages)
                    {
                        var orgs = ExchangeServerController.GetExchangeOrganizations(package.PackageId, true);

                        foreach (var org in orgs)
                        {
                            var o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(org.Id);

                            // Organizations without Office 365 settings or without a tenant id are
                            // skipped, not treated as errors.
                            if (o365Settings == null)
                                continue;

                            if (o365Settings.TenantId == null) continue;

                            // Names already collected are filtered out before being added.
                            var res = GetMicrosoftOnlineServices(org).GetSkypeOnlinePolicyList(o365Settings, type, name).Where(s => !resultList.Contains(s)).ToList();

                            resultList.AddRange(res);

                            // Returns on the first organization that contributes a name, so later
                            // packages and organizations are not queried.
                            if (resultList.Any())
                                return resultList.ToArray();
                        }
                    }

                    // Reached only when no organization returned any name, so this is an empty
                    // array.
                    resArray = resultList.ToArray();
                }

            }
            catch (Exception)
            {
            }

            return resArray;
        }

        /// <summary>
        /// Stores planId as the organization's default plan. It returns 1 on success and the
        /// negative account-check code for demo accounts.
        /// </summary>
        public int SetOrganizationDefaultSkypeOnlineUserPlan(int itemId, int planId)
        {
            int accountCheck = SecurityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SET_SKYPE_ONLINE_DEFAULTPLAN", itemId);

            try
            {
                DataProvider.SetOrganizationDefaultSkypeOnlineUserPlan(itemId, planId);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }

            return 1;
        }

        /// <summary>
        /// A positive planId reads that plan's users from the database. Zero or a negative value
        /// instead returns remote users whose LyncUserPlanId stayed 0, which means no local account
        /// or plan was matched to them.
        /// </summary>
        public List<Skype4BOnline.SkypeOnlineUser> GetSkypeOnlineUsersByPlanId(int itemId, int planId)
        {
            if (planId > 0)
            {
                IDataReader reader = DataProvider.GetSkypeOnlineUsersByPlanId(itemId, planId);
                return ObjectUtils.CreateListFromDataReader<Skype4BOnline.SkypeOnlineUser>(reader);
            }

            // This goes through the full remote listing, so it costs a remote call and a plan
            // lookup per matched user.
            var result =
                GetSkypeOnlineUsers(itemId).Value.PageUsers.Where(user => user.LyncUserPlanId == 0).
                    ToList();

            return result;
        }

        /// <summary>
        /// Assigns a plan after an account is provisioned, but only when the offer includes the
        /// SkypeForBusinessOnline resource group. It returns true once a plan has been assigned,
        /// and false when the offer lacks Skype or no plan was found anywhere in the owner chain. A
        /// failed assignment throws instead of returning false.
        /// </summary>
        public bool AssignSkypeOnlineUserPlanIfNeed(string offerId, int itemId, int accountId, UserInfo selectedUser)
        {
            bool result = false;

            var o365Offer = MicrosoftOnlineServicesController.GetO365Offer(offerId);
            var skypeOnlineSelected = o365Offer.ResourceGroups.Any(g => g.Name == "SkypeForBusinessOnline");

            if (skypeOnlineSelected)
            {

                // Polls up to 10 times with 5 second pauses, so it waits up to 50 seconds for the
                // remote user to appear. It carries on even if the user never shows up.
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(5000);
                    var user = GetSkypeOnlineUser(itemId, accountId, false);
                    if (user != null) break;
                }

                // A plan already linked to the account takes priority on every pass over any
                // default plan.
                var planForUser = GetSkypeOnlineUserPlanByAccountId(accountId);
                int itemIdForPlans = itemId;
                UserInfo user1 = selectedUser;

                // Each pass tries the plans visible to itemIdForPlans. The first pass uses the
                // organization itself, later passes use the first organization of each successive
                // owner, and the loop ends once the chain reaches an owner of 0.
                while (true)
                {
                    var availablePlans = GetSkypeOnlineUserPlans(itemIdForPlans);

                    var userPlan = planForUser ?? availablePlans.FirstOrDefault(p => p.IsDefault);

                    if (userPlan != null)
                    {
                        // The plan's own item id is passed so that SetSkypeOnlineUserPlan knows
                        // which item the plan was found under.
                        var assignPlanResult = SetSkypeOnlineUserPlan(itemId, itemIdForPlans, accountId, userPlan.PlanId);
                        if (!assignPlanResult.IsSuccess)
                        {
                            // Joins the error codes into one message. Example: codes A and B give
                            // "A; B; ", which after Trim and TrimEnd becomes "A; B".
                            throw new Exception(
                                assignPlanResult.ErrorCodes.Aggregate("", (s, s1) => s + s1 + "; ").Trim().
                                    TrimEnd(';'));
                        }

                        result = true;
                        break;
                    }

                    if (user1 == null) break;

                    // Moves to the owner and that owner's first organization. Example: OwnerId 7
                    // loads user 7 and uses GetItemId(7).
                    if (user1.OwnerId != 0)
                    {
                        int userId = user1.OwnerId;
                        user1 = UserController.GetUser(userId);
                        itemIdForPlans = GetItemId(userId);
                    }
                    else
                    {
                        // At the top of the chain, this user's own organization gets one last
                        // pass. Setting user1 to null makes the next failed pass end the loop.
                        itemIdForPlans = GetItemId(user1.Id);
                        user1 = null;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the id of the first organization in the user's first package, or 0 when there is
        /// none. UserId 1 is read from package 1 under ExecuteBehalf(1, ...), while other users are
        /// read in the current security context.
        /// </summary>
        static int GetItemId(int userId)
        {
            var itemId = 0;

            Organization[] orgs = null;
            if (userId != 1)
            {
                var packages = PackageController.GetPackages(userId);

                if (packages != null && packages.Any())
                {
                    orgs = ExchangeServerController.GetExchangeOrganizations(packages[0].PackageId, false).ToArray();
                }
            }
            else
            {
                SecurityContext.ExecuteBehalf(1, () =>
                {
                    orgs = ExchangeServerController.GetExchangeOrganizations(1, false).ToArray();
                });
            }

            if (orgs != null && orgs.GetLength(0) > 0)
            {
                itemId = orgs[0].Id;
            }

            return itemId;
        }

        /// <summary>
        /// Runs the function and returns its value. A TaskManager task is created only when the
        /// function throws: it records the exception and the optional additional info as text, and
        /// then the original exception is rethrown with its stack trace intact.
        /// </summary>
        private T FuncWithErrorLoging<T>(string taskName, Func<T> function, object additionalInfo = null)
        {
            try
            {
                return function();
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", taskName);
                if (additionalInfo != null)
                {
                    TaskManager.Write(additionalInfo.ToString());
                }
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Action counterpart of FuncWithErrorLoging, with the same log-only-on-failure and rethrow
        /// behavior.
        /// </summary>
        private void ActionWithErrorLoging(string taskName, Action action, object additionalInfo = null)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", taskName);
                if (additionalInfo != null)
                {
                    TaskManager.Write(additionalInfo.ToString());
                }
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Reads the tenant's federation settings, logging only when the call fails.
        /// </summary>
        public Skype4BOnline.TenantFederationSettings GetFederationSettings(int itemId)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_GET_FEDERATION_SETTINGS", () =>
            {
                var org = GetOrganizationWithException(itemId);

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                return GetMicrosoftOnlineServices(org).GetFederationSettings(o365Settings);
            });
        }

        /// <summary>
        /// Sends new federation settings and returns what the service returns. The settings object
        /// is logged, as text, only on failure.
        /// </summary>
        public Skype4BOnline.TenantFederationSettings SetFederationSettings(int itemId, Skype4BOnline.TenantFederationSettings federationSettings)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_SET_FEDERATION_SETTINGS", () =>
            {
                var org = GetOrganizationWithException(itemId);

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                return GetMicrosoftOnlineServices(org).SetFederationSettings(o365Settings, federationSettings);
            }, federationSettings);
        }

        /// <summary>
        /// Same null check as the inline lookups elsewhere, used by the federation methods so that
        /// a missing organization throws an ApplicationException naming the item id.
        /// </summary>
        private static Organization GetOrganizationWithException(int itemId)
        {
            var org = (Organization)PackageController.GetPackageItem(itemId);
            if (org == null)
            {
                throw new ApplicationException(string.Format("Organization is null. ItemId={0}", itemId));
            }
            return org;
        }

        /// <summary>
        /// Changes the external access type and returns the service's domain list. The access type
        /// is logged on failure.
        /// </summary>
        public Skype4BOnline.FederationDomain[] SetFederationExternalAccessType(int itemId, Skype4BOnline.FederationExternalAccessType accessType)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_SET_FEDERATION_ACCESS_TYPE", () =>
            {
                var org = GetOrganizationWithException(itemId);

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                return GetMicrosoftOnlineServices(org).SetFederationExternalAccessType(o365Settings, accessType);
            }, accessType);
        }

        /// <summary>
        /// Sets whether public users may federate. The flag is logged on failure.
        /// </summary>
        public void SetFederationAllowPublicUsers(int itemId, bool allowPublicUsers)
        {
            ActionWithErrorLoging("SKYPE_ONLINE_SET_ALLOW_PUBLIC_USERS", () =>
            {
                var org = GetOrganizationWithException(itemId);

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                GetMicrosoftOnlineServices(org).SetFederationAllowPublicUsers(o365Settings, allowPublicUsers);
            }, allowPublicUsers);
        }

        /// <summary>
        /// Returns the tenant's federation domains from the remote service.
        /// </summary>
        public Skype4BOnline.FederationDomain[] GetFederationDomains(int itemId)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_GET_FEDERATION_DOMAINS", () =>
            {
                var org = GetOrganizationWithException(itemId);

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                return GetMicrosoftOnlineServices(org).GetFederationDomains(o365Settings);
            });
        }

        /// <summary>
        /// Adds a federation domain and returns the service's domain list. The domain name is
        /// logged on failure.
        /// </summary>
        public Skype4BOnline.FederationDomain[] AddFederationDomain(int itemId, string domainName)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_ADD_FEDERATION_DOMAIN", () =>
            {
                var org = GetOrganizationWithException(itemId);

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                return GetMicrosoftOnlineServices(org).AddFederationDomain(o365Settings, domainName);
            }, domainName);
        }

        /// <summary>
        /// Removes a federation domain and returns the service's domain list.
        /// </summary>
        public Skype4BOnline.FederationDomain[] RemoveFederationDomain(int itemId, Skype4BOnline.FederationDomain domain)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_REMOVE_FEDERATION_DOMAIN", () =>
            {
                var org = GetOrganizationWithException(itemId);

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                return GetMicrosoftOnlineServices(org).RemoveFederationDomain(o365Settings, domain);
            }, domain);
        }

        /// <summary>
        /// Renames a federation domain and sets its status in one remote call. On failure the log
        /// line reads like "old.example -&gt; new.example Allowed", with the old name, the new name
        /// and the status value.
        /// </summary>
        public Skype4BOnline.FederationDomain[] ChangeFederationDomain(int itemId, string domainOld, string domainNew, Skype4BOnline.DomainStatus status)
        {
            return FuncWithErrorLoging("SKYPE_ONLINE_CHANGE_FEDERATION_DOMAIN", () =>
            {
                var org = GetOrganizationWithException(itemId);

                OrganizationO365Settings o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                return GetMicrosoftOnlineServices(org).ChangeFederationDomain(o365Settings, domainOld, domainNew, status);
            }, string.Format("{0} -> {1} {2}", domainOld, domainNew, status));
        }
    }
}
