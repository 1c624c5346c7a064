/*
 * Manages Azure subscriptions, rate cards and usage records for organizations served by a
 * Microsoft Online Services provider. Subscription methods load the organization, resolve its MOS
 * service from the organization's package, and call the proxy with the organization's O365
 * settings, saving changed settings afterwards. Rate card methods walk the packages under a
 * package, fetch rate cards through each MOS service and store cards and meters with the Azure
 * data provider. The utilization methods pass callbacks to shared processing helpers, which upsert
 * records per organization and subscription and then rebuild chart data month by month. The
 * task-based methods start a task first and complete it in a finally block, so every exit path
 * closes the task.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.EnterpriseServer.Data;
using MosSubscription = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription;

namespace TalleRex.EnterpriseServer
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        #region Azure Subscriptions

        /// <summary>
        /// Creates a billing usage application for the tenant and grants the tenant admin the
        /// contributor role on subscriptions, saving the application id and encrypted secret only
        /// when both steps succeed. The catch block records the error without rethrowing, so
        /// callers see failures only through the returned result.
        /// </summary>
        [Obsolete]
        public ResultObject SetPermissionsToAzureSubscription(int itemId)
        {
            ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES",
                                             "SET_AZURE_SUBSCRIPTION_PERMISSIONS");
            try
            {
                Organization org = _organizationController.Value.GetOrganization(itemId);
                if (org is null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }
                int moServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);

                OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                // The secret is generated in plain form here because the proxy needs it to create
                // the application; it is encrypted only just before the settings are saved.
                settings.OrganizationAzureSettings.BillingApplicationSecret = PasswdHelper.GetRandomSalt();

                TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(moServiceId);
                // A null Guid means the application was not created; the else branch turns that
                // into a failed result.
                Guid? applicationGuid = mos.CreateCSPBillingUsageApplicationForTenant(settings);
                if (applicationGuid.HasValue)
                {
                    settings.OrganizationAzureSettings.BillingApplicationId = applicationGuid.ToString();
                    result.IsSuccess = mos.AssignSubscriptionsContributorRoleToTenantAdmin(settings).IsSuccess;
                    if (result.IsSuccess)
                    {
                        // Settings are saved only after the role assignment succeeds, so if that
                        // step fails the stored settings keep their previous application id and
                        // secret.
                        settings.OrganizationAzureSettings.BillingApplicationSecret = CryptoUtils.Encrypt(settings.OrganizationAzureSettings.BillingApplicationSecret, _systemController);
                        _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);
                    }
                }
                else
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("CreateCSPBillingUsageApplicationForTenant failed"));
                    return result;
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SET_AZURE_SUBSCRIPTION_PERMISSIONS", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // This runs on every exit, including the early returns above, so the task is
                // always completed; a failed result is passed along so its errors reach the task.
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
        /// Suspends the organization's Azure subscription by sending a license quantity of 1 with
        /// the Suspend action, then marks the stored settings as suspended. If the organization has
        /// an offer but the service reports no matching subscription, nothing is changed and the
        /// result stays as started.
        /// </summary>
        public ResultObject SuspendAzureSubscription(int itemId)
        {
            ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES",
                                             "DELETE_AZURE_SUBSCRIPTION");
            try
            {
                Organization org = _organizationController.Value.GetOrganization(itemId);
                if (org is null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                // An organization with no Azure settings or an empty offer id counts as having no
                // Azure subscription; the null-conditional covers missing Azure settings.
                if (string.IsNullOrEmpty(settings.OrganizationAzureSettings?.OfferId))
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization has no Azure subscription"));
                    return result;
                }

                string offerId = settings.OrganizationAzureSettings.OfferId;
                AzureOffer offer = GetAzureOffer(offerId);
                // The proxy methods take an O365Offer, so the Azure offer's id, display name and
                // URL are copied into one.
                O365Offer o365Offer = new O365Offer { OfferId = offerId, DisplayName = offer.DisplayName, OfferUrl = offer.OfferUrl };

                int moServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(moServiceId);

                // Only the first subscription returned for the offer is suspended.
                MosSubscription mosSubscription = mos.GetMosSubscriptions(settings, o365Offer).FirstOrDefault();
                if (mosSubscription != null)
                {
                    // Add min 1 suspension to suspend Azure Subscriptions
                    _taskManager.Value.Write("Adding suspension");
                    mos.UpdateOfferLicenseQuantity(settings, o365Offer, 1, SubscriptionStateAction.Suspend);

                    // Wait enough time to update subscription state
                    Thread.Sleep(5000);
                    _taskManager.Value.Write("Suspension added");

                    // DateTime.Now stores the suspension time in server local time, not UTC.
                    settings.OrganizationAzureSettings.MosSubscriptionState = MosSubscriptionState.Suspended;
                    settings.OrganizationAzureSettings.SuspendDateTime = DateTime.Now;
                    _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_AZURE_SUBSCRIPTION", ex);
                // Unlike the other result-task method, errors here are rethrown after logging; the
                // finally block still completes the task before the exception leaves.
                throw _taskManager.Value.WriteError(ex);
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
        /// Reads the customer's Azure subscription and, when the API application holds the
        /// Contributor role, adds the security contact emails from the security policy. A missing
        /// organization throws; missing tenant or subscription ids give an empty Subscriptionn
        /// instead of null.
        /// </summary>
        public Subscriptionn GetCustomerAzureSubscription(int itemId)
        {
            var org = GetOrganizationById(itemId);
            var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId));

            OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
            if (settings != null &&
                settings.TenantId.HasValue &&
                settings.OrganizationAzureSettings?.SubscriptionId != null)
            {
                var subscription = mos.GetCustomerSubscription(settings.TenantId.ToString(), settings.OrganizationAzureSettings.SubscriptionId);
                try
                {
                    // Failures while reading the security policy are logged and only clear
                    // SecurityEmails, so the subscription itself is still returned.
                    if (mos.IsAssignApiAppWithRoleToSubscription(settings, "Contributor"))
                    {
                        subscription.SecurityEmails = mos.GetSecurityPolicy(settings)?.Properties?.SecurityContactConfiguration?.SecurityContactEmails;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex);
                    subscription.SecurityEmails = null;
                }

                return subscription;
            }
            else
            {
                return new Subscriptionn();
            }
        }

        /// <summary>
        /// Throws instead of returning null, so callers can use the organization without their own
        /// check.
        /// </summary>
        private Organization GetOrganizationById(int itemId)
        {
            Organization org = _organizationController.Value.GetOrganization(itemId);
            if (org is null)
            {
                throw new NullReferenceException("Organization not found");
            }

            return org;
        }

        /// <summary>
        /// Renames the Azure subscription at the provider; when the tenant id or subscription id is
        /// missing it returns without doing anything or reporting it.
        /// </summary>
        public void UpdateAzureSubscriptionFriendlyName(int itemId, string newFriendlyName)
        {
            var org = GetOrganizationById(itemId);
            var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId));

            OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
            if (settings != null &&
                settings.TenantId.HasValue &&
                settings.OrganizationAzureSettings?.SubscriptionId != null)
            {
                mos.UpdateSubscriptionFriendlyName(settings.TenantId.ToString(), settings.OrganizationAzureSettings.SubscriptionId, newFriendlyName);
            }
        }

        /// <summary>
        /// Refreshes stored rate cards for every package returned for packageId, fetching each
        /// billing currency and country pair at most once. Packages without a
        /// MicrosoftOnlineServices service (id 0) are skipped, and a failure for one pair is logged
        /// without stopping the others.
        /// </summary>
        public void UpdateAzureRateCards(int packageId)
        {
            _taskManager.Value.StartTask(
                "MICROSOFT_ONLINE_SERVICES",
                "UPDATE_AZURE_RATE_CARDS");
            // KeyValuePair compares by key and value, so two packages with the same currency and
            // country match the same entry.
            var addedCombinations = new List<KeyValuePair<string, string>>();
            try
            {
                int mosServiceId;
                foreach (PackageInfo package in _packageController.Value.GetPackagePackages(packageId, true))
                {
                    mosServiceId = _packageController.Value.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");
                    if (mosServiceId != 0)
                    {
                        PartnerBillingProfile partnerBillingProfile = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(package.PackageId);

                        var currency = partnerBillingProfile.BillingCurrency;
                        var region = partnerBillingProfile.Country;
                        var curCombination = new KeyValuePair<string, string>(currency, region);
                        // A pair is recorded only after its rate card is stored, so a pair that
                        // failed is tried again with the next package that has it.
                        if (!addedCombinations.Contains(curCombination))
                        {
                            TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
                            _taskManager.Value.Write($"packageId={package.PackageId}; mosServiceId={mosServiceId}");

                            try
                            {

                                RateCard rateCard = mos.GetAzureRateCard(currency, region);
                                //region, currency + meters types
                                int rateCardId = Singleton<AzureDataProvider>.Inst.AddAzureRateCard(currency, region);
                                foreach (Meter meter in rateCard.Meters)
                                {
                                    Singleton<AzureDataProvider>.Inst.AddAzureRateCardMeter(rateCardId, meter);
                                }

                                _taskManager.Value.Write($"RateCard updated. Region: '{region}', Currency: '{currency}'");
                                addedCombinations.Add(curCombination);
                            }
                            catch (Exception ex)
                            {
                                _taskManager.Value.WriteError(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Stores the rate card for the given currency and region using the first package under
        /// packageId that has a MicrosoftOnlineServices service; errors are rethrown after logging.
        /// </summary>
        public void UpdateAzureRateCards(int packageId, string currency, string region)
        {
            _taskManager.Value.StartTask(
                "MICROSOFT_ONLINE_SERVICES",
                "UPDATE_AZURE_RATE_CARDS");

            try
            {
                int mosServiceId;
                foreach (PackageInfo package in _packageController.Value.GetPackagePackages(packageId, true))
                {
                    mosServiceId = _packageController.Value.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");
                    if (mosServiceId != 0)
                    {
                        var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
                        RateCard rateCard = mos.GetAzureRateCard(currency, region);

                        //region, currency + meters types
                        int rateCardId = Singleton<AzureDataProvider>.Inst.AddAzureRateCard(currency, region);
                        foreach (Meter meter in rateCard.Meters)
                        {
                            Singleton<AzureDataProvider>.Inst.AddAzureRateCardMeter(rateCardId, meter);
                        }

                        // One rate card per call is enough, so the loop stops at the first package
                        // with a service; the finally block still completes the task.
                        return;
                    }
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
        /// Returns one page of stored rate card meters with the total count. The data provider's
        /// DataSet carries the total count in its first table and the meter rows in its second.
        /// </summary>
        public MetersPaged GetAzureRateCadrMetersPaged(
           string filterColumn,
           string filterValue,
           string filterAdditionalExpression,
           int maximumRows,
           int startRowIndex,
           string sortColumn)
        {
            MetersPaged mp = new MetersPaged();

            DataSet ds = Singleton<AzureDataProvider>.Inst.GetAzureRateCadrMetersPaged(
                filterColumn,
                filterValue,
                filterAdditionalExpression,
                maximumRows,
                startRowIndex,
                sortColumn);

            // The first cell of the first table holds the total number of matching meters, not the
            // page size, so paging controls can show the full count.
            mp.RecordsCount = (int)ds.Tables[0].Rows[0][0];

            List<Meter> meters = new List<Meter>();
            // Rows are mapped onto Meter objects by ObjectUtils.FillCollectionFromDataView.
            ObjectUtils.FillCollectionFromDataView(meters, ds.Tables[1].DefaultView);

            mp.Meters = meters.ToArray();

            return mp;
        }

        /// <summary>
        /// Loads the stored rates for one meter from the first table of the returned DataSet.
        /// </summary>
        public Rate[] GetAzureRateCardMeteRates(long meterId)
        {
            DataSet ds = Singleton<AzureDataProvider>.Inst.GetAzureRateCardMeterRates(meterId);

            List<Rate> rates = new List<Rate>();
            ObjectUtils.FillCollectionFromDataView(rates, ds.Tables[0].DefaultView);

            return rates.ToArray();
        }

        /// <summary>
        /// Loads every stored rate card header row from the first table of the returned DataSet.
        /// </summary>
        public RateCard[] GetAzureRateCards()
        {
            DataSet ds = Singleton<AzureDataProvider>.Inst.GetAzureRateCards();
            List<RateCard> rateCards = new List<RateCard>();
            ObjectUtils.FillCollectionFromDataView(rateCards, ds.Tables[0].DefaultView);
            return rateCards.ToArray();
        }



        /// <summary>
        /// Fetches utilization records for the period and granularity through
        /// ProcessAzureUtilizationRecords and upserts them per organization and subscription code.
        /// After saving, the organization's chart data is rebuilt from the earliest record's month
        /// up to the current month.
        /// </summary>
        public void UpdateAzureUtilizationRecords(int packageId, 
            DateTime startTimeUtc, 
            DateTime endTimeUtc, 
            UtilizationGranularity utilizationGranularity,
            bool useAdditionalSubscriptions = false)
        {

            ProcessAzureUtilizationRecords(packageId, startTimeUtc, endTimeUtc, utilizationGranularity, "UPDATE_AZURE_UTILIZATION_RECORDS",
                (organizationItemId, subscriptionCode, utilizationRecords) =>
                {
                    // Records are saved in order of usage end time; a record that fails is logged
                    // with its key fields and the loop moves on to the next one.
                    foreach (UtilizationRecord rec in utilizationRecords.OrderBy(r => r.UsageEndTimeUtc))
                    {
                        try
                        {
                            Singleton<AzureDataProvider>.Inst.AddOrUpdateAzureUtilizationRecord(organizationItemId, subscriptionCode, rec);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteError($"AzureUtilizationRecord: {rec.UsageStartTimeUtc:O}; " +
                                $"{rec.UsageEndTimeUtc:O}; " +
                                $"{rec.ResourceId}; " +
                                $"{rec.ResourceName}; " +
                                $"{rec.ResourceUri}; " +
                                $"{rec.Quantity}; " +
                                $"{rec.Unit}");
                            _taskManager.Value.WriteError(ex);
                        }
                    }

                    _taskManager.Value.Write($"organizationItemId: {organizationItemId}. Saved in DB");
                    _taskManager.Value.Write($"organizationItemId: {organizationItemId}. Start Cache refreshing");
                    // The full record array is passed, not only the saved ones, so the rebuild
                    // starts from the earliest fetched record even if some saves failed.
                    CalculateForCacheRefreshing(utilizationRecords, organizationItemId);
                    _taskManager.Value.Write($"organizationItemId: {organizationItemId}. Finish Cache refreshing");
                }, useAdditionalSubscriptions);
        }

        /// <summary>
        /// Upserts Azure plan utilization records through ProcessAzurePlanUtilizationRecords;
        /// unlike the non-plan update it does not rebuild chart data afterwards.
        /// </summary>
        public void UpdateAzurePlanUtilizationRecords(int packageId, bool useAdditionalSubscriptions = false)
        {

            ProcessAzurePlanUtilizationRecords(packageId, "UPDATE_AZURE_PLAN_UTILIZATION_RECORDS",
                (organizationItemId, utilizationRecords) =>
                {
                    foreach (var rec in utilizationRecords.OrderBy(r => r.UsageStartTimeUtc))
                    {
                        // Plan records can belong to different subscriptions, so the subscription
                        // code is looked up for each record; this lookup is outside the try, so an
                        // exception from it is not caught here.
                        int subscriptionCode = GetAzureSubscriptionCode(organizationItemId, rec.SubscriptionId);
                        try
                        {
                            Singleton<AzureDataProvider>.Inst.AddOrUpdateAzurePlanUtilizationRecord(organizationItemId, subscriptionCode, rec);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteError($"AzurePlanUtilizationRecord: {rec.UsageStartTimeUtc:O}; " +
                                $"{rec.UsageEndTimeUtc:O}; " +
                                $"{rec.ResourceId}; " +
                                $"{rec.ResourceName}; " +
                                $"{rec.ResourceUri}; " +
                                $"{rec.Quantity}; " +
                                $"{rec.Unit}; "+
                                $"{rec.RateOfPartnerEarnedCredit}");
                            _taskManager.Value.WriteError(ex);
                        }
                    }

                    _taskManager.Value.Write($"organizationItemId: {organizationItemId}. Saved in DB");
                }, useAdditionalSubscriptions);
        }

        /// <summary>
        /// Rebuilds cached chart data month by month, from the month of the earliest usage start
        /// (converted to local time) up to the current month. Each month runs both chart queries
        /// twice, once with the fifth argument false and once true, with an empty string array. An
        /// empty array returns without doing anything.
        /// </summary>
        private void CalculateForCacheRefreshing(UtilizationRecord[] utilizationRecords, int organizationItemId)
        {
            if (utilizationRecords.Any())
            {
                DateTime startDate = utilizationRecords.Min(r => r.UsageStartTimeUtc).ToLocalTime();
                // The end bound is midnight of the last day of the current month, so the loop
                // covers the current month when the start date's time of day does not pass that
                // bound.
                DateTime finishDate = GetLastDayOfMonth(DateTime.Today.Year, DateTime.Today.Month);
                // AddMonths keeps the day of month where it can, so a start on the 31st moves to
                // the 30th or 28th and stays in each later month. A start three months back gives
                // four passes.
                for (DateTime date = startDate; date <= finishDate; date = date.AddMonths(1))
                {
                    // Each month is queried as of its work date, today for the current month and
                    // the last day for past months.
                    DateTime workDate = GetWorkDate(date.Year, date.Month);
                    _azureChartsController.Value.GetAzureBurnRateData(organizationItemId, workDate.Year, workDate.Month, workDate.Day, false, new string[0], true);
                    _azureChartsController.Value.GetAzureBurnRateData(organizationItemId, workDate.Year, workDate.Month, workDate.Day, true , new string[0], true);

                    _azureChartsController.Value.GetAzurePerDayPerResourceData(organizationItemId, workDate.Year, workDate.Month, workDate.Day, false, new string[0], true);
                    _azureChartsController.Value.GetAzurePerDayPerResourceData(organizationItemId, workDate.Year, workDate.Month, workDate.Day, true , new string[0], true);
                }
            }
        }

        private DateTime GetWorkDate(int year, int month)
        {
            DateTime today = DateTime.Today;
            // For the current month the day is today's; for any other month it is the last day, so
            // February of a leap year gives the 29th.
            int apiWorkDay = today.Year == year && today.Month == month
                ? today.Day
                : GetLastDayOfMonth(year, month).Day;
            return new DateTime(year, month, apiWorkDay);
        }

        /// <summary>
        /// Adding one month to the 1st and then going back one day gives the last day and handles
        /// year ends: December 1 plus a month is January 1 of the next year, and one day back is
        /// December 31.
        /// </summary>
        private DateTime GetLastDayOfMonth(int year, int month)
        {
            // Starting from the 1st avoids AddMonths clamping that could happen with later days.
            DateTime nextMonthDate = new DateTime(year, month, 1);
            nextMonthDate = nextMonthDate.AddMonths(1);
            return nextMonthDate.AddDays(-1);
        }



        /// <summary>
        /// Fetches utilization records for the period and inserts only those not already stored,
        /// counting how many were restored, then rebuilds chart data for the organization.
        /// Additional subscriptions are not used here.
        /// </summary>
        public void RestoreMissedAzureUtilizationRecords(int packageId,
            DateTime startTimeUtc, 
            DateTime endTimeUtc, 
            UtilizationGranularity utilizationGranularity)
        {
            ProcessAzureUtilizationRecords(packageId, startTimeUtc, endTimeUtc, utilizationGranularity, "RESTORE_MISSED_AZURE_UTILIZATION_RECORDS",
                (organizationItemId, subscriptionCode, utilizationRecords) =>
                {
                    int saveRecsCount = 0;
                    // One database context is opened per organization and subscription callback
                    // and disposed after all its records are checked.
                    using (var db = CreateDbContext())
                    {
                        foreach (UtilizationRecord rec in utilizationRecords.OrderBy(r => startTimeUtc))
                        {
                            try
                            {
                                // A record counts as already stored when organization,
                                // subscription code, start and end times, resource id and resource
                                // URI all match; records that differ only in quantity are not
                                // restored.
                                if (!db.AzureUtilizationRecords.Any(r => r.OrganizationItemId == organizationItemId
                                                                      && r.SubscriptionCode == subscriptionCode
                                                                      && r.UsageStartTimeUtc == rec.UsageStartTimeUtc
                                                                      && r.UsageEndTimeUtc == rec.UsageEndTimeUtc
                                                                      && r.ResourceId == rec.ResourceId
                                                                      && r.ResourceUri == /*from db contains full format of uri even for mso */rec.ResourceUri))
                                {
                                    Singleton<AzureDataProvider>.Inst.AddOrUpdateAzureUtilizationRecord(organizationItemId, subscriptionCode, rec);
                                    saveRecsCount++;
                                }
                            }
                            catch (Exception)
                            {
                                // The record's key fields are logged before rethrowing, so one
                                // failed record stops the rest of this callback, and the chart
                                // data rebuild below is skipped.
                                _taskManager.Value.WriteError($"{rec.UsageStartTimeUtc}; " +
                                    $"{rec.UsageEndTimeUtc}; " +
                                    $"{rec.ResourceId}; " +
                                    $"{rec.ResourceName}; " +
                                    $"{rec.ResourceUri}; " +
                                    $"{rec.Quantity}; " +
                                    $"{rec.Unit}");
                                throw;
                            }
                        }
                    }

                    // Chart data is rebuilt even when no record was restored.
                    CalculateForCacheRefreshing(utilizationRecords, organizationItemId);

                    // Restored records are reported as a warning so they stand out in the task
                    // log; no restores produce a normal message.
                    if (saveRecsCount > 0)
                    {
                        _taskManager.Value.WriteWarning($"Processed Organization ItemId: {organizationItemId}; Number of restored records = {saveRecsCount}");
                    }
                    else
                    {
                        _taskManager.Value.Write($"Processed Organization ItemId: {organizationItemId}; There are no missed records.");
                    }
                }, false);
        }

        #endregion
    }
}
