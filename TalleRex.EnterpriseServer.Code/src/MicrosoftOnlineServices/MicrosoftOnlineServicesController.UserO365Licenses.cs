/*
 * Part of a controller that reads a user's or organization's Microsoft 365 license records,
 * enriches them with offer data, and changes them: toggling Exchange Online service plans,
 * deleting licenses, and bringing partner subscriptions up to the organization's quota. License
 * rows come from the database through EF Core or the data provider, and offers are resolved
 * through GetO365Offer, with per-call dictionaries so that each offer is fetched once. Exchange
 * plan changes read service plans, flip their IsInUse flags in memory and then persist them
 * through UpdateUserO365Licenses. The full-quota methods either schedule a task that later runs
 * SetFullQuotaSubscriptionsExecute, or run that work directly against the partner's subscriptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using System.Linq.Expressions;
using EsMapper = TalleRex.EnterpriseServer.Code.Mapper.EsMapper;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        #region Get licenses

        /// <summary>
        /// Returns the license rows for one item, or for one account in it, with offer details
        /// copied onto each license. An accountId of 0 turns off the account filter, so every
        /// account's licenses in the item are returned. When loadExtraData is true, the account is
        /// looked up and FillLicensesWithExtraData adds more data to the same list objects after
        /// the offer pass.
        /// </summary>
        public List<O365UserLicense> GetUserO365Licenses(int itemId, int accountId, bool loadExtraData = true, bool withLog = false)
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // ToList runs the database query first, so the EsMapper conversion runs in memory on
            // the fetched entity rows.
            var licenses = dbContext.O365UserLicenses
                .Where(l => l.ItemID == itemId && (accountId == 0 || l.AccountID == accountId))
                .ToList()
                .Select(x => EsMapper.ToO365UserLicense(x))
                .ToList();

            // The cache lives only for this call and ignores case, so offer IDs that differ only
            // in letter case share one GetO365Offer lookup.
            var offers = new Dictionary<string, O365Offer>(StringComparer.OrdinalIgnoreCase);
            foreach (var license in licenses)
            {
                // Lets a running task be cancelled between licenses, because each new offer can
                // mean a remote lookup.
                _taskManager.InterruptionPoint();
                var offer = GetO365OfferOnce(offers, license.OfferId, withLog);

                license.ResourceGroups = new List<O365ResourceGroup>();
                if (offer != null)
                {
                    license.Name = offer.DisplayNameExtra;
                    license.OfferUrl = offer.OfferUrl;
                    license.IsAddon = offer.IsAddOn;
                    license.ResourceGroups = offer.ResourceGroups?.ToList();
                }
            }

            if (loadExtraData)
            {
                var account = GetAccount(itemId, accountId);
                FillLicensesWithExtraData(itemId, account.UserPrincipalName, account.AzureObjectId, licenses);
            }
            return licenses;
        }

        /// <summary>
        /// Memoizes GetO365Offer in the caller's dictionary. A null result is stored too, so an
        /// offer that isn't found is not requested again for the same key during that call.
        /// </summary>
        private O365Offer GetO365OfferOnce(Dictionary<string, O365Offer> offers, string offerId, bool withLog)
        {
            // A null offerId cannot be a dictionary key, so it is stored under the empty string.
            // This means all null IDs share one lookup.
            var key = offerId ?? string.Empty;
            if (!offers.TryGetValue(key, out O365Offer offer))
            {
                offer = GetO365Offer(offerId, withLog);
                offers[key] = offer;
            }
            return offer;
        }

        /// <summary>
        /// Loads every license in the item as plain mapped rows, with no offer lookups and no extra
        /// data. This makes it cheaper than GetUserO365Licenses.
        /// </summary>
        public List<O365UserLicense> GetUserO365LicensesWithoutOffers(int itemId)
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            return dbContext.O365UserLicenses
                .Where(l => l.ItemID == itemId)
                .ToList()
                .Select(EsMapper.ToO365UserLicense)
                .ToList();
        }

        /// <summary>
        /// Collects the resource groups of every distinct offer that the organization's licenses
        /// use. Groups from different offers are appended in turn without removing duplicates, and
        /// offers that cannot be found are skipped.
        /// </summary>
        public O365ResourceGroup[] GetOrgUsersO365ResourceGroups(int itemId)
        {
            var resourceGroups = new List<O365ResourceGroup>();
            var offerIds = GetOrganizationOfferIds(itemId);
            foreach (var offerId in offerIds)
            {
                var offer = GetO365Offer(offerId);
                if (offer != null)
                {
                    resourceGroups.AddRange(offer.ResourceGroups);
                }
            }
            return resourceGroups.ToArray();
        }

        /// <summary>
        /// Same result as the overload above, but it reuses and fills a cache keyed by offer ID
        /// that the caller can share across many organizations. The key uses the dictionary's own
        /// comparer, which for a default dictionary is case-sensitive.
        /// </summary>
        public O365ResourceGroup[] GetOrgUsersO365ResourceGroups(int itemId, Dictionary<string, List<O365ResourceGroup>> resourceGroupsCache)
        {
            var resourceGroups = new List<O365ResourceGroup>();
            var offerIds = GetOrganizationOfferIds(itemId);
            foreach (var offerId in offerIds)
            {
                if (resourceGroupsCache.TryGetValue(offerId, out var cachedResourceGroups))
                {
                    resourceGroups.AddRange(cachedResourceGroups);
                    continue;
                }

                // Only offers that were found get cached, so an offer ID that cannot be found is
                // looked up again on every call.
                var offer = GetO365Offer(offerId);
                if (offer != null)
                {
                    resourceGroups.AddRange(offer.ResourceGroups);
                    // The cache holds the offer's own list object, not a copy, so later callers
                    // get that same list.
                    resourceGroupsCache[offerId] = offer.ResourceGroups;
                }
            }
            return resourceGroups.ToArray();
        }

        private string[] GetOrganizationOfferIds(int itemId)
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // Distinct is applied in the database query, so each offer ID appears once no matter
            // how many users hold it. AsNoTracking avoids change tracking, because the IDs are
            // only read.
            return dbContext.O365UserLicenses
                .Where(l => l.ItemID == itemId)
                .Select(l => l.OfferId)
                .Distinct()
                .AsNoTracking()
                .ToArray();
        }

        /// <summary>
        /// Fetches the account's live service plans for the license's SkuId through the partner API
        /// and writes them onto the license passed in. It returns that same instance, so the
        /// caller's object is changed too.
        /// </summary>
        private O365UserLicense GetUserO365LicenseServicePlans(int itemId, int accountId, O365UserLicense license)
        {
            var account = GetAccount(itemId, accountId);
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
            license.ServicePlans = microsoftOnlineService
                .GetUserO365ServicePlansByPartnerAPI(account.UserPrincipalName, account.AzureObjectId, settings, license.SkuId)
                .ToList();

            return license;
        }

        /// <summary>
        /// Uses the data provider's reader instead of EF Core, mapping each row by property name
        /// into a new license object.
        /// </summary>
        public List<O365UserLicense> GetOrganizationO365Licenses(int itemId)
        {
            return ObjectUtils.CreateListFromDataReader<O365UserLicense>(_dataProvider.GetO365OrganizationLicenses(itemId));
        }

        /// <summary>
        /// Reads one license by its ID. DeleteAllUserO365Licenses relies on this to find out
        /// whether a row still exists.
        /// </summary>
        public O365UserLicense GetUserO365LicenseById(int licenseId)
        {
            return ObjectUtils.FillObjectFromDataReader<O365UserLicense>(_dataProvider.GetO365UserLicenseById(licenseId));
        }

        #endregion

        #region Disable ExchangeOnline Service plan

        /// <summary>
        /// Marks the license's Exchange service plans as not in use and saves the change. It
        /// reports an error when no such plan can be found after the repeated attempts.
        /// </summary>
        public ResultObject DisableExchangeOnlineServicePlan(O365UserLicense license, Guid skuId)
        {
            var res = new ResultObject { IsSuccess = true };

            //In case if license offer don't have exchange resource group, there is nothing to disable and return success
            if (GetO365OfferResourceGroups(license.OfferId).All(
                r => !r.Name.EqualsCI("ExchangeOnline")))
            {
                return res;
            }

            // Starts as the license passed in and is replaced by the object with loaded service
            // plans inside the delegate. GetUserO365LicenseServicePlans returns that same
            // instance, so the two names refer to one object.
            O365UserLicense licenseWithServicePlans = license;
            var isExchangeServicePlanExists = false;
            // Reloads service plans through RepeatingRunAttempts with TenantSignInMaxDaysBack and
            // 30000 as arguments. The delegate reports whether any matching Exchange plan was
            // seen, and the captured flag stays true once set, across all attempts.
            TalleRex.Base.Common.Utils.RepeatingRunAttempts(TenantSignInMaxDaysBack, 30000,
                delegate
                {
                    licenseWithServicePlans = GetUserO365LicenseServicePlans(license.ItemId, license.AccountId, license);
                    // Matches plan names that start with EXCHANGE in any case, except
                    // EXCHANGE_S_FOUNDATION. For example, "Exchange_Plan" becomes "EXCHANGE_PLAN"
                    // and matches, while "exchange_s_foundation" is left in use.
                    foreach (var servicePlan in
                        licenseWithServicePlans.ServicePlans.Where(
                            sp => sp.ServicePlanName.ToUpper().StartsWith("EXCHANGE")
                                  && !sp.ServicePlanName.Equals("EXCHANGE_S_FOUNDATION", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        servicePlan.IsInUse = false;
                        isExchangeServicePlanExists = true;
                    }

                    return isExchangeServicePlanExists;
                });

            if (isExchangeServicePlanExists)
            {
                // The result of the update replaces the success result created above, so the
                // method's outcome now depends on the save.
                res = UpdateUserO365Licenses(license.ItemId, license.AccountId, new[] { licenseWithServicePlans });
                using (_taskManager.StartTask(MicrosoftOnlineServices, "EXCHANGE_ONLINE_SERVICE_PLANS_DISABLED"))
                {
                    _taskManager.Write($"ExchangeOnline service plans are disabled. AccountId={license.AccountId}");
                }
            }
            else
            {
                res.AddError($"Could not disable Exchange Online service plans for license. AccountId={license.AccountId}", null);
                using (_taskManager.StartTask(MicrosoftOnlineServices, "EXCHANGE_ONLINE_SERVICE_PLANS_DISABLING"))
                {
                    _taskManager.WriteWarning($"Service plans for disabling not exists. AccountId={license.AccountId}");
                }
            }

            return res;
        }

        /// <summary>
        /// For every Exchange account of the listed types, except room and equipment mailboxes,
        /// this marks all Exchange plans in the account's licenses as in use and saves them. It
        /// adds one info message for each account it updates.
        /// </summary>
        public ResultObject EnableExchangeOnlineServicePlans(int itemId)
        {
            var res = new ResultObject { IsSuccess = true };

            foreach (var account in ExchangeOnlineServicePlanAccountTypes.SelectMany(exchangeOnlineAccount => GetExchangeAccountsByTypes(itemId, exchangeOnlineAccount)).Where(account => account.AccountType != ExchangeAccountType.Room && account.AccountType != ExchangeAccountType.Equipment))
            {
                // loadExtraData is true here, so the licenses come back with the extra data that
                // this loop reads from ServicePlans.
                var licenses = GetUserO365Licenses(itemId, account.AccountId, loadExtraData: true, withLog: false);
                var licensesToUpdate = new List<O365UserLicense>();
                //Enable all Exchange Online service plans
                foreach (var license in licenses)
                {
                    var isLicenseUpdate = false;
                    // This match is wider than the disable path: any name containing EXCHANGE in
                    // any case matches, including EXCHANGE_S_FOUNDATION.
                    foreach (var sp in license.ServicePlans.Where(x => x.ServicePlanName.ContainsInsensitive("EXCHANGE")))
                    {
                        sp.IsInUse = true;
                        isLicenseUpdate = true;
                    }

                    if (isLicenseUpdate)
                    {
                        licensesToUpdate.Add(license);
                    }
                }

                // Accounts with no matching plans are skipped, so no update call or message is
                // made for them.
                if (!licensesToUpdate.Any())
                {
                    continue;
                }

                UpdateUserO365Licenses(itemId, account.AccountId, licensesToUpdate);
                res.InfoMessages.Add("Enabled Exchange Online ServicePlan for '" + account.UserPrincipalName + "'");
            }

            return res;
        }

        #endregion
        #region Migration

        /// <summary>
        /// True only when the organization's hosting package has an "Exchange" group and the
        /// "Exchange2007.Mailboxes" quota passes CheckQouta.
        /// </summary>
        public bool IsExchangeOnpremiseMailboxesEnabled(Organization org)
        {
            var cntx = _packageController.Value.GetPackageContext(org.PackageId);

            return cntx.Groups.ContainsKey("Exchange") && CheckQouta("Exchange2007.Mailboxes", cntx);
        }

        /// <summary>
        /// For a quota of type 1, it passes only when the allocated value is exactly 1. For any
        /// other type, it passes when the allocated value is above zero or is -1. Examples: type 1
        /// with 1 gives true, type 1 with 0 gives false, type 2 with 5 gives true, type 2 with -1
        /// gives true, type 2 with 0 gives false. A missing key gives false.
        /// </summary>
        private bool CheckQouta(string key, PackageContext cntx)
        {
            return cntx.Quotas.ContainsKey(key) && (cntx.Quotas[key].QuotaAllocatedValue == 1
                                                    && cntx.Quotas[key].QuotaTypeId == 1
                                                    ||
                                                    cntx.Quotas[key].QuotaTypeId != 1
                                                    && (cntx.Quotas[key].QuotaAllocatedValue > 0
                                                        || cntx.Quotas[key].QuotaAllocatedValue == -1));
        }
        #endregion

        /// <summary>
        /// Removes only the database rows for each of the account's licenses, one by one through
        /// the data provider. It makes no remote license calls.
        /// </summary>
        public void DeleteAllUserO365LicensesFromDb(int itemId, int accountId)
        {
            var licenses = GetUserO365Licenses(itemId, accountId, loadExtraData: false);

            foreach (var license in licenses)
            {
                _dataProvider.DeleteO365UserLicense(license.Id);
            }
        }

        /// <summary>
        /// Removes each of the account's licenses through the licenses controller inside a logged
        /// task. The two flags are passed unchanged to each single-license delete.
        /// </summary>
        public ResultObject DeleteAllUserO365Licenses(int itemId, int accountId, bool leaveUserInO365 = false,
            bool deleteUser = false)
        {
            var res = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "DELETE_ALL_USER_O365_LICENSES"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    // A missing organization returns a failed result straight away, without trying
                    // any license.
                    if (org == null)
                    {
                        res.IsSuccess = false;
                        res.AddError(string.Empty, new NullReferenceException("Organization not found"));
                        return res;
                    }

                    // The positional false is loadExtraData, so only the offer data is filled in
                    // before deleting.
                    var licenses = GetUserO365Licenses(itemId, accountId, false);

                    foreach (var license in licenses)
                    {
                        _taskManager.InterruptionPoint();
                        // Deleting one license can remove other rows too, as the log message says
                        // of a base license and the licenses tied to it. The row is re-read before
                        // each delete so that such rows are skipped instead of being deleted
                        // twice.
                        if (GetUserO365LicenseById(license.Id) == null)
                        {
                            _taskManager.Write($"License {license.Id} ({license.OfferId}) was already removed with its base license.");
                            continue;
                        }

                        _office365LicensesController.Value.DeleteUserO365License(itemId, license.Id, leaveUserInO365,
                            deleteUser);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so that the task stops. Any other exception ends
                    // the loop, and is recorded and logged as an error in the result.
                    throw;
                }
                catch (Exception ex)
                {
                    res.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_ALL_USER_O365_LICENSES", ex);
                    _taskManager.WriteError(ex);
                }

                return res;
            }
        }
        #region SQS

        /// <summary>
        /// Schedules the full-quota subscription task for the organization's package, passing the
        /// item ID as the OrganizationId parameter in invariant culture. Any exception from
        /// scheduling or from reading the organization inside the try is swallowed.
        /// </summary>
        public void SetFullQuotaSubscriptions(int itemId)
        {
            var policyParameters = new AzurePolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value);
            //Schedule Tasks are not available for In-Direct CSPs
            if (policyParameters.PartnerType == CloudSolutionPartnerType.InDirect)
            {
                return;
            }

            var organization = _organizationController.Value.GetOrganization(itemId);
            try
            {
                AddScheduleTask(organization.PackageId, "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION",
                    "Set Full Quota Subscriptions (" + organization.OrganizationId + ")",
                    new[]
                    {
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION",
                            DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "OrganizationId",
                            ParameterValue = itemId.ToString(CultureInfo.InvariantCulture),
                        },
                    });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Schedules the same task ID as SetFullQuotaSubscriptions, but with an extra Boolean
        /// parameter named SetQuota, set to the string form of true.
        /// </summary>
        public void UnsetFullQuotaSubscriptions(int itemId)
        {
            var policyParameters = new AzurePolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value);
            //Schedule Tasks are not available for In-Direct CSPs
            if (policyParameters.PartnerType == CloudSolutionPartnerType.InDirect)
            {
                return;
            }

            var organization = _organizationController.Value.GetOrganization(itemId);
            try
            {
                AddScheduleTask(organization.PackageId, "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION",
                    "UnSet Full Quota Subscriptions (" + organization.OrganizationId + ")",
                    new[]
                    {
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION",
                            DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "OrganizationId",
                            ParameterValue = itemId.ToString(CultureInfo.InvariantCulture),
                        },
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION",
                            DataType = ScheduleTaskParameterType.Boolean,
                            ParameterId = "SetQuota",
                            ParameterValue = true.ToString(),
                        },
                    });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Brings each eligible offer's partner-paid subscriptions up to the organization's
        /// allocated quota for that offer. It creates a subscription when none exists. When
        /// forAlwaysFullQuotaOffers is true, only offers flagged AlwaysFullQuota are processed.
        /// </summary>
        public ResultObject SetFullQuotaSubscriptionsExecute(int itemId, bool forAlwaysFullQuotaOffers = false)
        {
            var res = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SET_FULL_QUOTA_SUBSCRIPTIONS"))
            {
                try
                {
                    var policyParameters = new AzurePolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value);

                    // In-direct partners get a successful result with only a log line, so nothing
                    // is created or changed for them.
                    if (policyParameters.PartnerType == CloudSolutionPartnerType.InDirect)
                    {
                        _taskManager.Write("Task is disabled for In-direct CS Partners");
                        return res;
                    }

                    var organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        res.IsSuccess = false;
                        res.AddError(string.Empty, new NullReferenceException("Organization not found"));
                        return res;
                    }

                    var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var offers = GetO365Offers();

                    if (forAlwaysFullQuotaOffers)
                    {
                        offers = offers.Where(o => o.AlwaysFullQuota).ToArray();
                        if (offers.Length == 0)
                        {
                            // With no AlwaysFullQuota offers, the method returns success without
                            // loading services or statistics.
                            return res;
                        }
                        _taskManager.Write($"Offers with AlwaysFullQuota: {offers.Length}");
                    }

                    var mosServiceId = GetMosServiceId(organization.PackageId);
                    var microsoftOnlineServices = GetMicrosoftOnlineServices(mosServiceId, itemId);
                    var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(organization.PackageId);
                    // Organization statistics are loaded once, before the loop, and every offer
                    // reads its allocated quota from this one snapshot through GetOfferQuota.
                    var quotasInfo = _organizationController.Value.OrganizationStatisticsSelectively(itemId, false, true, false);

                    foreach (var offer in offers)
                    {
                        if (offer.IsExternal)
                        {
                            continue;
                        }

                        _taskManager.InterruptionPoint();
                        // An offer with no quota entry counts as 0. For example, an offer missing
                        // from quotasInfo gives 0 and is skipped by the next check, while an
                        // allocated 10 moves on to the subscription step.
                        var quota = GetOfferQuota(quotasInfo, offer.OfferId)?.QuotaAllocatedValue ?? 0;

                        //don't try to create order for software or if customer has zero quota
                        if (quota <= 0 || offer.UnitType.EqualsCI(SoftwareProductType))
                        {
                            continue;
                        }

                        var exchangeSubscriptions = microsoftOnlineServices.GetMosSubscriptions(settings, offer);

                        _taskManager.InterruptionPoint();
                        // Keeps only subscriptions whose Payer equals the partner ID parsed as a
                        // Guid. If that ID cannot be parsed, the resulting exception is caught
                        // below for this offer.
                        var partnerSubscriptions =
                            exchangeSubscriptions
                            .Where(x => x.Payer == new Guid(partnerAccountId))
                            .ToList();

                        try
                        {
                            if (partnerSubscriptions.Count == 0)
                            {
                                _taskManager.Write($"CreatMosOrder for '{itemId}', {offer.DisplayNameExtra}, {quota}");
                                // With no partner subscription, it creates one with the quota as
                                // both quantity arguments. For example, a quota of 10 gives
                                // CreateSubscription(..., 10, 10).
                                _subscriptionQuantityService.CreateSubscription(microsoftOnlineServices, settings, itemId, offer.OfferId, offer, quota, quota);
                                _taskManager.Write($"CreatMosOrder for '{itemId}' finished");
                                continue;
                            }

                            if (partnerSubscriptions.Count <= 0)
                            {
                                continue;
                            }

                            // When partner subscriptions exist, they are changed to the quota
                            // amount instead of creating a new one.
                            ChangeQuantityForOnlineServicesSubscriptions(
                                partnerSubscriptions,
                                quota,
                                microsoftOnlineServices,
                                settings,
                                offer);
                        }
                        catch (Exception ex)
                        {
                            // Errors for one offer are recorded and logged as a warning, and the
                            // loop moves on to the next offer.
                            res.AddError("MICROSOFT_ONLINE_SERVICES_SET_FULL_QUOTA_SUBSCRIPTIONS", ex);
                            _taskManager.WriteWarning(ex.ToString());
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    res.AddError("MICROSOFT_ONLINE_SERVICES_SET_FULL_QUOTA_SUBSCRIPTIONS", ex);
                    // Apart from cancellation, an outer failure is added to the result and then
                    // rethrown as the exception that WriteError returns. The caller therefore gets
                    // the exception, not the result.
                    throw _taskManager.WriteError(ex);
                }

                return res;
            }
        }

        #endregion
    }
}
