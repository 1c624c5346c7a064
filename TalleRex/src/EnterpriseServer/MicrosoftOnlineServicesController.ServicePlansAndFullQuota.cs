/*
 * Manages Microsoft online licenses, service plans, user roles and full-quota subscriptions for
 * the organization identified by itemId. Many methods use the same shape: start a task-manager
 * task, look up the organization, load its O365 settings, get a service proxy through
 * GetMosServiceId and GetMicrosoftOnlineServices, then complete the task in a finally block.
 * EnableExchangeOnlineServicePlans reads each O365 account's licenses, edits them in memory and
 * writes back only the changed ones through UpdateUserO365Licenses. Full-quota handling has two
 * stages: SetFullQuotaSubscriptions and UnsetFullQuotaSubscriptions only queue a schedule task,
 * while the two Execute methods compare each non-add-on offer's quota with the partner-paid
 * subscriptions and create, renew, resize or suspend them. Indirect cloud-solution partners are
 * turned away by both stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Common.Tenants;
using TalleRex.Core.Common.ExchangeServerController.ExchangeServer.Mailbox.SendOnBehalf;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Interfaces.Tenants;
using TalleRex.Core.Common.LyncServerController.Lync;
using TalleRex.Core.Common.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreBase;
using TalleRex.CoreBase.Expections;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Code.HostedSolution.Smtp;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.CoreTemplates;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController : BaseDbContextController, IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Switches on unused Exchange service plans for every O365 user and room-mailbox account
        /// of the organization. Success is preset and never cleared here. Each account with at
        /// least one changed license gets one UpdateUserO365Licenses call and one info message. The
        /// ResultObject that call returns is not read, so the message is added whatever that call
        /// reports.
        /// </summary>
        public TalleRex.Core.Common.ResultObjects.ResultObject EnableExchangeOnlineServicePlans(int itemId)
        {
            ResultObject resultObject = new ResultObject()
            {
                IsSuccess = true
            };
            // Union drops duplicates using ExchangeAccount's default equality comparer, so an
            // account returned by both queries is processed once only if that comparer treats the
            // two objects as equal.
            IEnumerable<TalleRex.Core.Common.HostedSolution.ExchangeAccount> exchangeAccounts = this._exchangeServerController.Value.GetAccounts(itemId, TalleRex.Core.Common.HostedSolution.ExchangeAccountType.User).Union<TalleRex.Core.Common.HostedSolution.ExchangeAccount>(this._exchangeServerController.Value.GetAccounts(itemId, TalleRex.Core.Common.HostedSolution.ExchangeAccountType.RoomMailbox));
            foreach (TalleRex.Core.Common.HostedSolution.ExchangeAccount exchangeAccount in 
                from a in exchangeAccounts
                where a.IsO365Account
                select a)
            {
                // The plan objects in these licenses are edited in place below. The same objects
                // are then sent back, so no separate copy of the changed state exists.
                List<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense> userO365Licenses = this.GetUserO365Licenses(itemId, exchangeAccount.AccountId, true, false);
                List<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense> o365UserLicenses = new List<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense>();
                foreach (TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense userO365License in userO365Licenses)
                {
                    // Tracks whether this license had at least one plan switched on. Only such
                    // licenses go into the update list, so licenses with nothing to change are not
                    // resent.
                    bool flag = false;
                    // A plan qualifies only if it is not in use, its upper-cased name starts with
                    // "EXCHANGE", and it is not EXCHANGE_S_FOUNDATION (compared ignoring case).
                    // For example, an unused "exchange_s_standard" qualifies, while an unused
                    // "exchange_s_foundation" and an in-use "EXCHANGE_S_ENTERPRISE" do not.
                    foreach (TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365LicenseServicePlan servicePlan in 
                        from sp in userO365License.ServicePlans
                        where !sp.IsInUse && sp.ServicePlanName.ToUpper().StartsWith("EXCHANGE") && !sp.ServicePlanName.Equals("EXCHANGE_S_FOUNDATION", StringComparison.InvariantCultureIgnoreCase)
                        select sp)
                    {
                        servicePlan.IsInUse = true;
                        flag = true;
                    }
                    if (!flag)
                    {
                        continue;
                    }
                    o365UserLicenses.Add(userO365License);
                }
                // An account with nothing to enable gets no remote update and no info message.
                if (!o365UserLicenses.Any<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense>())
                {
                    continue;
                }
                this.UpdateUserO365Licenses(itemId, exchangeAccount.AccountId, o365UserLicenses);
                resultObject.InfoMessages.Add(string.Concat("Enabled Exchange Online ServicePlan for '", exchangeAccount.UserPrincipalName, "'"));
            }
            return resultObject;
        }

        /// <summary>
        /// Collects every GUID that is directly followed by " depends on" in the given message, in
        /// order of appearance and with duplicates kept. The pattern takes 32 hex digits in
        /// 8-4-4-4-12 groups, with optional hyphens and an optional opening and closing brace or
        /// parenthesis. A message with no such phrase yields an empty list.
        /// </summary>
        private List<Guid> GetServicePlansIds(string errorMessage)
        {
            string str = "[{(]?[0-9A-Fa-f]{8}[-]?([0-9A-Fa-f]{4}[-]?){3}[0-9A-Fa-f]{12}[)}]?";
            MatchCollection matchCollections = Regex.Matches(errorMessage, string.Concat(str, " depends on"));
            List<Guid> guids = new List<Guid>();
            foreach (Match match in matchCollections)
            {
                // The first match includes the " depends on" suffix. Matching the bare GUID
                // pattern again inside it isolates the GUID text that is passed to the Guid
                // constructor.
                foreach (Match match1 in Regex.Matches(match.Value, str))
                {
                    guids.Add(new Guid(match1.Value));
                }
            }
            return guids;
        }

        /// <summary>
        /// Returns true only when the organization's package has an "Exchange" group and its
        /// "Exchange2007.Mailboxes" quota passes CheckQouta. A package without the group returns
        /// false before any quota is read.
        /// </summary>
        public bool IsExchangeOnpremiseMailboxesEnabled(TalleRex.Core.Common.HostedSolution.Organization org)
        {
            TalleRex.CoreEnterpriseServer.PackageContext packageContext = this._packageController.Value.GetPackageContext(org.PackageId);
            return (!packageContext.Groups.ContainsKey("Exchange") ? false : this.CheckQouta("Exchange2007.Mailboxes", packageContext));
        }

        /// <summary>
        /// Returns false when the key is missing. For QuotaTypeId 1, it returns true only when the
        /// allocated value is exactly 1. For any other type, it returns true when the allocated
        /// value is positive or -1. For example, type 1 with 1 gives true, type 1 with 5 gives
        /// false, type 2 with 0 gives false, and type 2 with -1 gives true. The single &amp; and |
        /// operators act on side-effect-free comparisons, so the result matches &amp;&amp; and ||.
        /// </summary>
        private bool CheckQouta(string key, TalleRex.CoreEnterpriseServer.PackageContext cntx)
        {
            if (!cntx.Quotas.ContainsKey(key))
            {
                return false;
            }
            return (!(cntx.Quotas[key].QuotaAllocatedValue == 1 & cntx.Quotas[key].QuotaTypeId == 1) ? cntx.Quotas[key].QuotaTypeId != 1 & (cntx.Quotas[key].QuotaAllocatedValue > 0 | cntx.Quotas[key].QuotaAllocatedValue == -1) : true);
        }

        /// <summary>
        /// Removes the account's license records through the data provider only, one delete per
        /// license Id. Unlike DeleteAllUserO365Licenses, this makes no call through the O365
        /// licenses controller. A failure partway leaves the earlier deletes in place.
        /// </summary>
        public void DeleteAllUserO365LicensesFromDb(int itemId, int accountId)
        {
            foreach (TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense userO365License in this.GetUserO365Licenses(itemId, accountId, false, false))
            {
                this._dataProvider.Value.DeleteO365UserLicense(userO365License.Id);
            }
        }

        /// <summary>
        /// Deletes each stored license of the account through the O365 licenses controller, passing
        /// both flags unchanged for every license. An exception stops the loop at that license, so
        /// earlier deletions stay done. The error is recorded in the result instead of being
        /// rethrown, so callers must inspect the returned object.
        /// </summary>
        public TalleRex.Core.Common.ResultObjects.ResultObject DeleteAllUserO365Licenses(int itemId, int accountId, bool leaveUserInO365 = false, bool deleteUser = false)
        {
            ResultObject resultTask = this._taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "DELETE_ALL_USER_O365_LICENSEs", Array.Empty<string>());
            try
            {
                // When the organization is missing, the method returns early, but the finally
                // block still runs and completes the task with the failed result.
                if (this._organizationController.Value.GetOrganization(itemId) == null)
                {
                    resultTask.IsSuccess = false;
                    resultTask.AddError("", new NullReferenceException("Organization not found"));
                    return resultTask;
                }

                List<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense> userO365Licenses = this.GetUserO365Licenses(itemId, accountId, false, false);
                foreach (TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense userO365License in userO365Licenses)
                {
                    this._office365LicensesController.Value.DeleteUserO365License(itemId, userO365License.Id, leaveUserInO365, deleteUser);
                }
            }
            catch (Exception exception)
            {
                resultTask.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_ALL_USER_O365_LICENSEs", exception);
                this._taskManager.Value.WriteError(exception, Array.Empty<string>());
            }
            finally
            {
                // A failed result is handed to CompleteResultTask. Otherwise the parameterless
                // overload is used.
                if (!resultTask.IsSuccess)
                {
                    this._taskManager.Value.CompleteResultTask(resultTask);
                }
                else
                {
                    this._taskManager.Value.CompleteResultTask();
                }
            }
            return resultTask;
        }

        /// <summary>
        /// Only queues a schedule task that carries the organization's itemId. No subscription is
        /// touched here. Indirect partners return before the organization is even read.
        /// </summary>
        public void SetFullQuotaSubscriptions(int itemId)
        {
            AzurePolicyParameters azurePolicyParameter = new AzurePolicyParameters(this._securityContext.Value.User.EffectiveUserId, this._userController.Value);
            if (azurePolicyParameter.PartnerType == CloudSolutionPartnerType.Indirect)
            {
                return;
            }
            string str = "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION";
            TalleRex.Core.Common.HostedSolution.Organization organization = this._organizationController.Value.GetOrganization(itemId);
            // Any exception from AddScheduleTask is swallowed, so the caller gets no sign that
            // queuing failed.
            try
            {
                this.AddScheduleTask(organization.PackageId, str, string.Concat("Set Full Quota Subscriptions (", organization.OrganizationId, ")"), new ScheduleTaskParameterInfo[] { new ScheduleTaskParameterInfo()
                {
                    TaskId = str,
                    DataType = ScheduleTaskParameterType.System_Int32,
                    ParameterId = "OrganizationId",
                    ParameterValue = itemId.ToString()
                } });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Queues the same schedule task id as SetFullQuotaSubscriptions. It differs only by an
        /// extra string parameter "SetQuota", whose value is "True" because bool.ToString()
        /// capitalises.
        /// </summary>
        public void UnsetFullQuotaSubscriptions(int itemId)
        {
            AzurePolicyParameters azurePolicyParameter = new AzurePolicyParameters(this._securityContext.Value.User.EffectiveUserId, this._userController.Value);
            if (azurePolicyParameter.PartnerType == CloudSolutionPartnerType.Indirect)
            {
                return;
            }
            string str = "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION";
            TalleRex.Core.Common.HostedSolution.Organization organization = this._organizationController.Value.GetOrganization(itemId);
            try
            {
                this.AddScheduleTask(organization.PackageId, str, string.Concat("UnSet Full Quota Subscriptions (", organization.OrganizationId, ")"), new ScheduleTaskParameterInfo[] { new ScheduleTaskParameterInfo()
                {
                    TaskId = str,
                    DataType = ScheduleTaskParameterType.System_Int32,
                    ParameterId = "OrganizationId",
                    ParameterValue = itemId.ToString()
                }, new ScheduleTaskParameterInfo()
                {
                    TaskId = str,
                    DataType = ScheduleTaskParameterType.String,
                    ParameterId = "SetQuota",
                    ParameterValue = true.ToString()
                } });
            }
            catch
            {
            }
        }

        /// <summary>
        /// For each non-add-on offer with a positive allocated quota, makes the partner-paid
        /// subscriptions match that quota. Failures for one offer are recorded and logged as
        /// warnings, and the loop moves on. Failures while loading shared data are rethrown after
        /// being recorded.
        /// </summary>
        public TalleRex.Core.Common.ResultObjects.ResultObject SetFullQuotaSubscriptionsExecute(int itemId)
        {
            ResultObject resultTask = this._taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_FULL_QUOTA_SUBSCRIPTIONS", Array.Empty<string>());
            try
            {
                AzurePolicyParameters azurePolicyParameter = new AzurePolicyParameters(this._securityContext.Value.User.EffectiveUserId, this._userController.Value);
                // The early return still runs the finally block, so the task is completed and a
                // result that was never marked failed is returned.
                if (azurePolicyParameter.PartnerType == CloudSolutionPartnerType.Indirect)
                {
                    this._taskManager.Value.Write("Task is disabled for In-direct CS Partners", Array.Empty<string>());
                    return resultTask;
                }
                TalleRex.Core.Common.HostedSolution.Organization organization = this._organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    resultTask.IsSuccess = false;
                    resultTask.AddError("", new NullReferenceException("Organization not found"));
                    return resultTask;
                }
                TalleRex.Core.Common.HostedSolution.OrganizationO365Settings organizationO365Setting = this._organizationController.Value.GetOrganizationO365Settings(itemId);
                IEnumerable<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer> o365Offers = this.GetO365Offers();
                int mosServiceId = this.GetMosServiceId(organization.PackageId);
                TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices microsoftOnlineService = this.GetMicrosoftOnlineServices(mosServiceId, 0);
                string partnerId = this._microsoftOnlineServiceUtils.Value.GetPartnerId(organization.PackageId);
                // Statistics are loaded once, before the loop, and every offer's quota is read
                // from this one snapshot through GetOfferQuota.
                TalleRex.CoreEnterpriseServer.Base.HostedSolution.OrganizationStatisticsSelectively organizationStatisticsSelectively = this._organizationController.Value.OrganizationStatisticsSelectively(itemId, false, true, false);
                foreach (TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer o365Offer in 
                    from o in o365Offers
                    where !o.IsAddOn
                    select o)
                {
                    TalleRex.CoreEnterpriseServer.QuotaValueInfo offerQuota = this.GetOfferQuota(organizationStatisticsSelectively, o365Offer.OfferId);
                    // Offers with no quota entry, an allocation of -1, or an allocation of zero or
                    // less are skipped. Only a positive count reaches the subscription calls. For
                    // example, an allocation of 10 makes 10 the target quantity.
                    if (offerQuota == null || offerQuota.QuotaAllocatedValue == -1)
                    {
                        continue;
                    }
                    int quotaAllocatedValue = offerQuota.QuotaAllocatedValue;
                    if (quotaAllocatedValue <= 0)
                    {
                        continue;
                    }
                    // Keeps only subscriptions whose Payer equals the partner id parsed as a Guid.
                    // This parse runs outside the per-offer try, so a partner id that is not valid
                    // GUID text goes to the outer catch and ends the whole run.
                    List<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription> list = (
                        from x in microsoftOnlineService.GetMosSubscriptions(organizationO365Setting, o365Offer, null)
                        where x.Payer == new Guid(partnerId)
                        select x).ToList<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription>();
                    try
                    {
                        // The branches are checked in order. With no matching subscription, an
                        // order is created for the quota. When every subscription's state is other
                        // than NONE, it is renewed and then set to the quota. When at least one is
                        // NONE and any quantity differs, only the quantity is updated. For
                        // example, with a quota of 10 and one NONE subscription of quantity 8, the
                        // third branch sets 10. With all NONE subscriptions already at 10, nothing
                        // is called.
                        if (!list.Any<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription>())
                        {
                            microsoftOnlineService.CreatMosOrder(organizationO365Setting, o365Offer, quotaAllocatedValue, null);
                        }
                        else if (list.All<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription>((TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription x) => x.State != TalleRex.Core.Common.HostedSolution.MosSubscriptionState.NONE))
                        {
                            microsoftOnlineService.UpdateOfferLicenseQuantity(organizationO365Setting, o365Offer, quotaAllocatedValue, TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices.SubscriptionStateAction.Renew);
                            // The blocking 5-second wait comes between the Renew call and the
                            // plain quantity call. Each offer that takes this branch adds at least
                            // 5 seconds to the run.
                            Thread.Sleep(5000);
                            microsoftOnlineService.UpdateOfferLicenseQuantity(organizationO365Setting, o365Offer, quotaAllocatedValue, TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices.SubscriptionStateAction.None);
                        }
                        else if (list.Any<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription>((TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription s) => s.Quantity != quotaAllocatedValue))
                        {
                            microsoftOnlineService.UpdateOfferLicenseQuantity(organizationO365Setting, o365Offer, quotaAllocatedValue, TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices.SubscriptionStateAction.None);
                        }
                    }
                    catch (Exception exception1)
                    {
                        Exception exception = exception1;
                        resultTask.AddError("MICROSOFT_ONLINE_SERVICES_SET_FULL_QUOTA_SUBSCRIPTIONS", exception);
                        this._taskManager.Value.WriteWarning(exception.ToString(), Array.Empty<string>());
                    }
                }
            }
            catch (Exception exception3)
            {
                Exception exception2 = exception3;
                resultTask.AddError("MICROSOFT_ONLINE_SERVICES_SET_FULL_QUOTA_SUBSCRIPTIONS", exception2);
                throw this._taskManager.Value.WriteError(exception2, Array.Empty<string>());
            }
            finally
            {
                this._taskManager.Value.CompleteResultTask();
            }
            return resultTask;
        }

        /// <summary>
        /// Shrinks partner-paid subscriptions to the number of licenses actually used. Offers with
        /// a zero allocated quota are ignored. For an offer with zero used, a subscription in state
        /// NONE is suspended.
        /// </summary>
        public TalleRex.Core.Common.ResultObjects.ResultObject UnsetFullQuotaSubscriptionsExecute(int itemId)
        {
            ResultObject resultTask = this._taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "UNSET_FULL_QUOTA_SUBSCRIPTIONS", Array.Empty<string>());
            try
            {
                AzurePolicyParameters azurePolicyParameter = new AzurePolicyParameters(this._securityContext.Value.User.EffectiveUserId, this._userController.Value);
                if (azurePolicyParameter.PartnerType == CloudSolutionPartnerType.Indirect)
                {
                    this._taskManager.Value.Write("Task is disabled for In-direct CS Partners", Array.Empty<string>());
                    return resultTask;
                }
                TalleRex.Core.Common.HostedSolution.Organization organization = this._organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    resultTask.IsSuccess = false;
                    resultTask.AddError("", new NullReferenceException("Organization not found"));
                    return resultTask;
                }
                TalleRex.Core.Common.HostedSolution.OrganizationO365Settings organizationO365Setting = this._organizationController.Value.GetOrganizationO365Settings(itemId);
                IEnumerable<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer> o365Offers = this.GetO365Offers();
                int mosServiceId = this.GetMosServiceId(organization.PackageId);
                TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices microsoftOnlineService = this.GetMicrosoftOnlineServices(mosServiceId, 0);
                string partnerId = this._microsoftOnlineServiceUtils.Value.GetPartnerId(organization.PackageId);
                Dictionary<string, int> strs = new Dictionary<string, int>();
                TalleRex.CoreEnterpriseServer.Base.HostedSolution.OrganizationStatisticsSelectively organizationStatisticsSelectively = this._organizationController.Value.OrganizationStatisticsSelectively(itemId, false, true, false);
                foreach (TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer o365Offer in 
                    from o in o365Offers
                    where !o.IsAddOn
                    select o)
                {
                    TalleRex.CoreEnterpriseServer.QuotaValueInfo offerQuota = this.GetOfferQuota(organizationStatisticsSelectively, o365Offer.OfferId);
                    // Unlike the Set path, -1 allocations are kept here. Only a zero allocation or
                    // a missing quota is skipped.
                    if (offerQuota == null || offerQuota.QuotaAllocatedValue == 0)
                    {
                        continue;
                    }
                    // Maps OfferId to used count. Dictionary.Add throws on a repeated OfferId, and
                    // that exception reaches the outer catch and is rethrown.
                    strs.Add(o365Offer.OfferId, offerQuota.QuotaUsedValue);
                }
                foreach (KeyValuePair<string, int> tenantOffer in strs)
                {
                    this._taskManager.Value.WriteParameter("OfferId", tenantOffer.Key);
                    // The offer is looked up again by its id rather than reused from the first
                    // loop, and that lookup result is what the subscription calls use.
                    TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer o365OfferR = this.GetO365Offer(tenantOffer.Key);
                    List<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription> list = (
                        from x in microsoftOnlineService.GetMosSubscriptions(organizationO365Setting, o365OfferR, null)
                        where x.Payer == new Guid(partnerId)
                        select x).ToList<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription>();
                    try
                    {
                        // With zero used, the method acts only if some subscription is in state
                        // NONE. It sets the quantity to 1, waits 5 seconds, then sets 0 with
                        // Suspend. With a positive used count, it follows the same three-way rule
                        // as the Set path, with the used count as target. For example, an
                        // allocation of 10 with 3 used gives 3.
                        if (tenantOffer.Value == 0)
                        {
                            if (!list.Any<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription>((TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription x) => x.State == TalleRex.Core.Common.HostedSolution.MosSubscriptionState.NONE))
                            {
                                continue;
                            }
                            microsoftOnlineService.UpdateOfferLicenseQuantity(organizationO365Setting, o365OfferR, 1, TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices.SubscriptionStateAction.None);
                            Thread.Sleep(5000);
                            microsoftOnlineService.UpdateOfferLicenseQuantity(organizationO365Setting, o365OfferR, 0, TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices.SubscriptionStateAction.Suspend);
                        }
                        else if (list.All<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription>((TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription x) => x.State != TalleRex.Core.Common.HostedSolution.MosSubscriptionState.NONE))
                        {
                            microsoftOnlineService.UpdateOfferLicenseQuantity(organizationO365Setting, o365OfferR, tenantOffer.Value, TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices.SubscriptionStateAction.Renew);
                            Thread.Sleep(5000);
                            microsoftOnlineService.UpdateOfferLicenseQuantity(organizationO365Setting, o365OfferR, tenantOffer.Value, TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices.SubscriptionStateAction.None);
                        }
                        else if (list.Any<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription>((TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription x) => x.Quantity != tenantOffer.Value))
                        {
                            microsoftOnlineService.UpdateOfferLicenseQuantity(organizationO365Setting, o365OfferR, tenantOffer.Value, TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices.SubscriptionStateAction.None);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception exception2)
            {
                Exception exception1 = exception2;
                resultTask.AddError("MICROSOFT_ONLINE_SERVICES_UNSET_FULL_QUOTA_SUBSCRIPTIONS", exception1);
                throw this._taskManager.Value.WriteError(exception1, Array.Empty<string>());
            }
            finally
            {
                this._taskManager.Value.CompleteResultTask();
            }
            return resultTask;
        }

        /// <summary>
        /// Reads the user's licenses from the online service by principal name and Azure object id.
        /// It returns an empty array when the organization is missing, and the finally block still
        /// completes the task. Errors are logged and rethrown with the original stack through a
        /// bare throw.
        /// </summary>
        public TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense[] GetUserO365Licenses(int itemId, string userPrincipalName, string azureObjectId)
        {
            this._taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "GET_USER_O365_LICENSES", Array.Empty<string>());
            try
            {
                TalleRex.Core.Common.HostedSolution.Organization organization = this._organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    return new TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense[0];
                }
                TalleRex.Core.Common.HostedSolution.OrganizationO365Settings organizationO365Setting = this._organizationController.Value.GetOrganizationO365Settings(itemId);
                TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense[] userO365Licenses = this.GetMicrosoftOnlineServices(this.GetMosServiceId(organization.PackageId), 0).GetUserO365Licenses(userPrincipalName, azureObjectId, organizationO365Setting);
                // Only licenses with a null or empty Name are filled in. The same objects sit in
                // the returned array, so the names appear in the result.
                foreach (TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense o365UserLicens in 
                    from license in userO365Licenses
                    where string.IsNullOrEmpty(license.Name)
                    select license)
                {
                    TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer o365Offer = this.GetO365Offer(o365UserLicens.OfferId);
                    // A license whose offer is known gets that offer's DisplayName. An unknown
                    // offer leaves the raw OfferId as the name.
                    o365UserLicens.Name = (o365Offer != null ? o365Offer.DisplayName : o365UserLicens.OfferId);
                }
                return userO365Licenses;
            }
            catch (Exception exception1)
            {
                Exception exception = exception1;
                this._taskManager.Value.WriteError(exception, Array.Empty<string>());
                throw;
            }
            finally
            {
                this._taskManager.Value.CompleteResultTask();
            }
        }

        /// <summary>
        /// Copies each known offer's OfferUrl onto its license, then sends the whole set to the
        /// online service for the account's principal name and Azure object id. Errors are recorded
        /// and logged rather than rethrown, and a failed result is handed to CompleteResultTask.
        /// </summary>
        public TalleRex.Core.Common.ResultObjects.ResultObject UpdateUserO365Licenses(int itemId, int accountId, IEnumerable<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense> licenses)
        {
            ResultObject resultTask = this._taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "UPDATE_USER_O365_LICENSES", Array.Empty<string>());
            try
            {
                TalleRex.Core.Common.HostedSolution.Organization organization = this._organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    resultTask.IsSuccess = false;
                    resultTask.AddError("", new NullReferenceException("Organization not found"));
                    return resultTask;
                }
                // An array is reused as is, and any other sequence is enumerated once. This way
                // the objects given an OfferUrl are exactly the ones sent in the later call.
                TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense[] array = licenses as TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense[] ?? licenses.ToArray();
                foreach (TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense o365UserLicens in array)
                {
                    TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer o365Offer = this.GetO365Offer(o365UserLicens.OfferId);
                    // Licenses whose offer is unknown keep their existing OfferUrl but are still
                    // sent.
                    if (o365Offer == null)
                    {
                        continue;
                    }
                    o365UserLicens.OfferUrl = o365Offer.OfferUrl;
                }
                TalleRex.Core.Common.HostedSolution.OrganizationUser account = this.GetAccount(itemId, accountId);
                TalleRex.Core.Common.HostedSolution.OrganizationO365Settings organizationO365Setting = this._organizationController.Value.GetOrganizationO365Settings(itemId);
                this.GetMicrosoftOnlineServices(this.GetMosServiceId(organization.PackageId), 0).UpdateUserLicensesServicePlans(account.UserPrincipalName, account.AzureObjectId, organizationO365Setting, array);
            }
            catch (Exception exception1)
            {
                Exception exception = exception1;
                resultTask.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_USER_O365_LICENSES", exception);
                this._taskManager.Value.WriteError(exception, Array.Empty<string>());
            }
            finally
            {
                if (!resultTask.IsSuccess)
                {
                    this._taskManager.Value.CompleteResultTask(resultTask);
                }
                else
                {
                    this._taskManager.Value.CompleteResultTask();
                }
            }
            return resultTask;
        }

        /// <summary>
        /// Sets the account's roles in the online service first, then stores them through the data
        /// provider. If the remote call throws, the stored roles are not changed. A missing
        /// organization throws, and that exception is logged through WriteError and rethrown, like
        /// any other failure.
        /// </summary>
        public void SetUserO365Roles(int itemId, int accountId, O365UserRoles roles)
        {
            this._taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "SET_USER_O365_ROLES", Array.Empty<string>());
            try
            {
                TalleRex.Core.Common.HostedSolution.Organization organization = this._organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }
                TalleRex.Core.Common.HostedSolution.OrganizationUser account = this.GetAccount(itemId, accountId);
                TalleRex.Core.Common.HostedSolution.OrganizationO365Settings organizationO365Setting = this._organizationController.Value.GetOrganizationO365Settings(itemId);
                this.GetMicrosoftOnlineServices(this.GetMosServiceId(organization.PackageId), 0).SetO365UserRoles(organizationO365Setting, account.UserPrincipalName, account.AzureObjectId, roles);
                // This runs only after the remote call has returned without an exception, so the
                // stored roles never move ahead of the online service.
                this._dataProvider.Value.SetO365UserRoles(accountId, itemId, roles);
            }
            catch (Exception exception1)
            {
                Exception exception = exception1;
                throw this._taskManager.Value.WriteError(exception, Array.Empty<string>());
            }
            finally
            {
                this._taskManager.Value.CompleteTask();
            }
        }
    }
}
