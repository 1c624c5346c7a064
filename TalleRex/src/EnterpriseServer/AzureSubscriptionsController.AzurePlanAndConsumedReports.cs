/*
 * Collects Azure usage data and builds consumption reports for organizations under the packages
 * returned for a root package. The utilization methods start a named task and walk packages that
 * have a MicrosoftOnlineServices service, then their organizations that have a tenant and an Azure
 * subscription. They fetch records through the service proxy, hand them to a caller-supplied
 * action and log per-organization failures so the loop goes on. Azure plan subscriptions are
 * recognized either by an order id that does not parse as a GUID or by a plan id already cached in
 * the organization's settings. When the AzureBillingPolicy setting enables it, additional
 * subscriptions are stored in the database and handled like the main one, and the report methods
 * turn billing profiles, package quotas and rate cards into ConsumedReport objects that can be
 * rendered as a one-sheet Excel stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.CoreBase.Common;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Data;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.Extensions;

namespace TalleRex.EnterpriseServer
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        /// <summary>
        /// Runs the whole scan inside one task named by taskName, and the task is always completed
        /// in finally. Only exceptions outside the per-organization try reach the outer catch,
        /// which rethrows them. action receives the item id, the subscription code from
        /// GetAzureSubscriptionCode and the records.
        /// </summary>
        public void ProcessAzureUtilizationRecords(int packageId, DateTime startTimeUtc, DateTime endTimeUtc, UtilizationGranularity utilizationGranularity,
            string taskName, Action<int, int, UtilizationRecord[]> action, bool useAdditionalSubscriptions = false)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", taskName);

            try
            {
                List<PackageInfo> packages = _packageController.Value.GetPackagePackages(packageId, true);
                foreach (PackageInfo package in packages)
                {
                    // A package without a MicrosoftOnlineServices service yields 0 and is skipped
                    // before any proxy is created.
                    int serviceId = _packageController.Value.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");

                    if (serviceId == 0)
                    {
                        continue;
                    }

                    // One proxy per package, shared by every organization and additional
                    // subscription in it.
                    Proxy.MicrosoftOnlineServices mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);

                    List<Organization> organizations = _organizationController.Value.GetOrganizations(package.PackageId, true);

                    foreach (Organization organization in organizations)
                    {
                        int organizationItemId = organization.Id;

                        OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(organizationItemId);

                        // Each organization has its own try, so a failure is logged with its item
                        // id and the loop moves on to the next organization.
                        try
                        {
                            // Organizations with no O365 settings, no tenant id or no Azure
                            // subscription id have nothing to query and are skipped.
                            if (o365Settings == null || !o365Settings.TenantId.HasValue ||
                                o365Settings.OrganizationAzureSettings?.SubscriptionId == null)
                            {
                                continue;
                            }

                            // Upper-cased for plain subscriptions; the Azure plan branch replaces
                            // it with a lower-cased id, and GetAzureSubscriptionCode parses either
                            // form into the same Guid.
                            string customerId = o365Settings.TenantId.ToString();
                            string subscriptionId = o365Settings.OrganizationAzureSettings.SubscriptionId.ToUpper();
                            

                            // For an Azure plan, usage is read from the plan subscription the
                            // service returns for this customer and subscription, not from the
                            // stored id; if none comes back, the organization is skipped.
                            if (SubscriptionIsAzurePlan(organization.Id, subscriptionId))
                            {
                                Utils.RepeatingRunAttempts(5, 10000, () =>
                                {
                                    // The lambda assigns the captured subscriptionId, so the
                                    // result is visible after RepeatingRunAttempts returns;
                                    // FirstOrDefault gives null on an empty list.
                                    subscriptionId = mos.GetAzurePlanSubscriptions(customerId, subscriptionId.ToLower()).FirstOrDefault()?.ToLower();
                                });

                                if (subscriptionId == null)
                                {
                                    continue;
                                }
                                _taskManager.Value.Write($"Organization '{organization.Name}'. Data will be collected for Azure plan inside subscription.");
                            }

                            ProcessUtilizationRecordsForSubscription(
                                startTimeUtc, endTimeUtc, utilizationGranularity, action, mos, customerId, organizationItemId, subscriptionId);

                            // Runs as a nested task step. The stored list is first brought in line
                            // with the subscriptions found online, then each stored additional
                            // subscription is processed under its own
                            // OrgItemIdForAdditionalSubscription, with the same customer id and
                            // proxy.
                            if (useAdditionalSubscriptions)
                            {
                                _taskManager.Value.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "COLLECT_UTILIZATION_RECORDS_FOR_ADDITIONAL_SUBSCRIPTIONS", () =>
                                {
                                    AddOrUpdateAzureAdditionalSubscriptions(organizationItemId);
                                    // A fresh context reads the rows that
                                    // AddOrUpdateAzureAdditionalSubscriptions has just saved
                                    // through its own context.
                                    using (EnterpriseServerContext context = CreateDbContext())
                                    {
                                        foreach (var additionalSubscription in context.AzureAdditionalSubscriptions.Where(s => s.OrgItemId == organizationItemId))
                                        {
                                            // Format "D" gives the hyphenated 36-character form,
                                            // upper-cased to match the casing of the main
                                            // subscription id.
                                            string additionalSubscriptionId = additionalSubscription.AdditionalSubscriptionId.ToString("D").ToUpper();
                                            ProcessUtilizationRecordsForSubscription(
                                                startTimeUtc, endTimeUtc, utilizationGranularity, action, mos, customerId, additionalSubscription.OrgItemIdForAdditionalSubscription, additionalSubscriptionId);
                                        }
                                    }
                                });
                            }
                        }

                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteError(ex, $"OrganizationItemId: {organizationItemId}. Missed by exception.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception returned by WriteError is what gets thrown, so callers see the
                // task manager's exception.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the cached plan subscription id when there is one. Otherwise it asks the service
        /// once and, on a non-empty answer, stores the id in the O365 settings, so later calls and
        /// SubscriptionIsAzurePlan take the cached path. Null means there is no tenant, no Azure
        /// settings or no plan subscription.
        /// </summary>
        public string GetAzurePlanSubscription(int itemId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
            if (!o365Settings.TenantId.HasValue)
            {
                return null;
            }

            // The cache check comes before the null check on OrganizationAzureSettings; the ?.
            // keeps it from throwing when that object is missing.
            if(o365Settings.OrganizationAzureSettings?.AzurePlanSubscriptionId != null)
            {
                return o365Settings.OrganizationAzureSettings.AzurePlanSubscriptionId;
            }
            if (o365Settings.OrganizationAzureSettings == null)
            {
                return null;
            }

            string customerId = o365Settings.TenantId.Value.ToString("D");
            // "D" formats the tenant GUID as hyphen-separated groups of 8-4-4-4-12 hex digits.
            var subscriptionId = mos.GetAzurePlanSubscriptions(customerId, o365Settings.OrganizationAzureSettings.SubscriptionId).FirstOrDefault();
            if (subscriptionId.IsNullOrEmpty())
            {
                return null;
            }
            o365Settings.OrganizationAzureSettings.AzurePlanSubscriptionId = subscriptionId;
            _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);

            return subscriptionId;
        }

        /// <summary>
        /// A cached AzurePlanSubscriptionId makes this true for any subscriptionId passed, with no
        /// service call; otherwise the live subscription decides.
        /// </summary>
        public bool SubscriptionIsAzurePlan(int itemId, string subscriptionId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
            if (!o365Settings.TenantId.HasValue)
            {
                return false;
            }
            if (o365Settings.OrganizationAzureSettings?.AzurePlanSubscriptionId != null)
            {
                return true;
            }

            var customerId = o365Settings.TenantId.Value.ToString("D");
            return SubscriptionIsAzurePlan(customerId, subscriptionId, mos);
        }

        /// <summary>
        /// An order id that isn't a GUID marks an Azure plan: "abc" or a null OrderId gives true,
        /// while a GUID string gives false.
        /// </summary>
        private bool SubscriptionIsAzurePlan(string customerId, string subscriptionId, Proxy.MicrosoftOnlineServices mos)
        {
            var subscription = mos.GetCustomerSubscription(customerId, subscriptionId);
            return !Guid.TryParse(subscription.OrderId, out _);
        }

        /// <summary>
        /// Delegates the walk over packages and organizations to
        /// ProcessActionForAllO365Organizations. For each Azure plan organization, action is called
        /// twice: first with the current invoice period, then with the previous one. Fetch errors
        /// are logged per organization, and the task is completed in finally.
        /// </summary>
        public void ProcessAzurePlanUtilizationRecords(int rootPackageId, string taskName, Action<int, UtilizationRecordAzurePlan[]> action, bool useAdditionalSubscriptions = false)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", taskName);
            try
            {
                _microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(rootPackageId,
                    (organization, packageId, o365Settings, mos) =>
                    {
                        // Currency comes from the package's partner billing profile, so every
                        // organization in a package is queried in the same currency.
                        var billingProfile = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(packageId);
                        string currency = billingProfile.BillingCurrency;
                        string customerId = o365Settings.TenantId.ToString();
                        string subscriptionId = o365Settings.OrganizationAzureSettings.SubscriptionId.ToUpper();

                        // Non-plan subscriptions are left to ProcessAzureUtilizationRecords; this
                        // check sits outside the try below, so its exceptions aren't caught there.
                        if (!SubscriptionIsAzurePlan(organization.Id, subscriptionId))
                        {
                            return;
                        }

                        try
                        {
                            // Starts as an empty array so the variable is definitely assigned
                            // before the retried lambda sets it.
                            UtilizationRecordAzurePlan[] utilizationRecords = new UtilizationRecordAzurePlan[0];
                            Utils.RepeatingRunAttempts(5, 30000, () =>
                            {
                                utilizationRecords = mos.GetAzurePlanUtilizationRecords(customerId, currency, AzurePlanInvoicePeriod.Current);
                            });

                            // Each period is handed to action as soon as it is fetched, so a
                            // failure on the previous period still leaves the current one
                            // delivered.
                            action?.Invoke(organization.Id, utilizationRecords);

                            Utils.RepeatingRunAttempts(5, 30000, () =>
                            {
                                utilizationRecords = mos.GetAzurePlanUtilizationRecords(customerId, currency, AzurePlanInvoicePeriod.Previous);
                            });
                            action?.Invoke(organization.Id, utilizationRecords);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteError(ex, $"Organization '{organization.Name}' itemId={organization.Id} ");
                        }
                    });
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
        /// Inserts a row for each online subscription not yet stored for this item. Existing rows
        /// are left unchanged, and rows no longer online aren't removed. Callers run it before
        /// reading the table, so new subscriptions are processed in the same run.
        /// </summary>
        private void AddOrUpdateAzureAdditionalSubscriptions(int itemId)
        {
            MosSubscription[] additionalSubscriptions = GetAdditionalAzureSubscriptionsOnline(itemId);
            if (additionalSubscriptions.Any())
            {
                using (EnterpriseServerContext context = CreateDbContext())
                {
                    foreach (MosSubscription additionalSubscription in additionalSubscriptions)
                    {
                        // The check on item id and subscription id keeps duplicates out.
                        // SaveChanges runs after each insert, so rows added before a failure stay
                        // saved.
                        if (!context.AzureAdditionalSubscriptions.Any(s => s.OrgItemId == itemId
                                && s.AdditionalSubscriptionId == additionalSubscription.Id))
                        {
                            context.AzureAdditionalSubscriptions.Add(new AzureAdditionalSubscription
                            {
                                AdditionalSubscriptionId = additionalSubscription.Id,
                                OrgItemId = itemId,
                                FriendlyName = additionalSubscription.FriendlyName
                            });

                            context.SaveChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get-or-create: returns the Code of the stored row for this item and subscription, or
        /// inserts a row and returns its Code after SaveChanges, so a Code assigned during save is
        /// what comes back. new Guid throws FormatException for a string that isn't a GUID.
        /// </summary>
        private int GetAzureSubscriptionCode(int itemId, string subscriptionId)
        {
            using (EnterpriseServerContext context = CreateDbContext())
            {
                AzureSubscription subscription = context.AzureSubscriptions.FirstOrDefault(subscription =>
                    subscription.OrganizationItemId == itemId && subscription.SubscriptionId == new Guid(subscriptionId));

                if (subscription != null)
                {
                    return subscription.Code;
                }

                subscription = new AzureSubscription
                {
                    OrganizationItemId = itemId,
                    SubscriptionId = new Guid(subscriptionId)
                };

                context.AzureSubscriptions.Add(subscription);
                context.SaveChanges();

                return subscription.Code;
            }
        }

        /// <summary>
        /// Fetches records for one subscription with its own retry loop, gets the subscription
        /// code, passes both to action and logs a summary. Any exception, including one from
        /// action, is logged and not rethrown, so callers go on to the next subscription.
        /// </summary>
        private void ProcessUtilizationRecordsForSubscription(DateTime startTimeUtc, DateTime endTimeUtc,
            UtilizationGranularity utilizationGranularity, Action<int, int, UtilizationRecord[]> action,
            Proxy.MicrosoftOnlineServices mos, string customerId, int itemId, string subscriptionId)
        {
            int attempts = 0;
            const int maxAttempts = 5;
            int utilizationRecordCount = 0;

            DateTime lastRecordTimeStartLocal = new DateTime();
            DateTime lastRecordTimeEndLocal = new DateTime();

            try
            {
                UtilizationRecord[] utilizationRecords;
                while (true)
                {
                    try
                    {
                        utilizationRecords = mos.GetAzureUtilizationRecords(
                            customerId, subscriptionId, startTimeUtc, endTimeUtc, utilizationGranularity);
                        attempts++;
                        break;
                    }
                    catch (Exception)
                    {
                        // attempts counts failed calls. Failures 1 to 4 each sleep 10 seconds and
                        // log a line, and the fifth failure (attempts = 5 > 4) rethrows to the
                        // outer catch, so at most five calls are made.
                        if (++attempts > maxAttempts - 1)
                        {
                            throw;
                        }

                        Thread.Sleep(10000);

                        _taskManager.Value.Write(
                            $"OrganizationItemId: {itemId}. Next Attempt #{attempts}");
                    }
                }

                // Counted before action runs, so the summary still reports the fetched records if
                // action throws.
                utilizationRecordCount += utilizationRecords.Length;

                // Runs after a successful fetch, so a subscription row is created only for
                // subscriptions whose records could be read.
                int code = GetAzureSubscriptionCode(itemId, subscriptionId);

                action.Invoke(itemId, code, utilizationRecords);

                // Picks the record with the latest UsageStartTimeUtc; for example, starts at
                // 01:00, 03:00 and 02:00 give the 03:00 record, whose times are converted to local
                // for the log.
                UtilizationRecord lastRecord = utilizationRecords.OrderBy(r => r.UsageStartTimeUtc).LastOrDefault();
                if (lastRecord != null)
                {
                    lastRecordTimeStartLocal = TimeHelper.ConvertToLocal(lastRecord.UsageStartTimeUtc);
                    lastRecordTimeEndLocal = TimeHelper.ConvertToLocal(lastRecord.UsageEndTimeUtc);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex, $"OrganizationItemId: {itemId}");
            }

            // The time range is printed only for a positive count, which keeps the default
            // DateTime values of an empty fetch out of the log.
            if (utilizationRecordCount > 0)
            {
                _taskManager.Value.Write($"Processed Organization ItemId: {itemId}; " +
                         $"{utilizationRecordCount} Utilization Records;\n" +
                         $"Last Record Time region: {lastRecordTimeStartLocal:s} - {lastRecordTimeEndLocal:s}");
            }
            else 
            {
                _taskManager.Value.Write($"Processed Organization ItemId: {itemId}; " +
                         $"{utilizationRecordCount} Utilization Records; ");
            }
        }

        /// <summary>
        /// Wraps report gathering in a task named GET_AZURE_CONSUMED_REPORT; a customerItemId of 0
        /// includes every organization, and failures are rethrown after logging.
        /// </summary>
        public MemoryStream GetOrganizationsAzureConsumedReportExcelData(int packageId, int customerItemId,
            int billingYear, int billingMonth, int billingPeriodStartDay, bool isAdminFormat = true)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_CONSUMED_REPORT");

            try
            {
                List<ConsumedReport> reports = GetAzureConsumedReports(billingYear, billingMonth, billingPeriodStartDay,
                    packageId, customerItemId);

                return GetOrganizationsAzureConsumedReportExcelData(isAdminFormat, reports);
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
        /// Builds a single sheet named ConsumedReport whose columns ReportsManager derives from the
        /// reports, with isAdminFormat passed through to it.
        /// </summary>
        public MemoryStream GetOrganizationsAzureConsumedReportExcelData(bool isAdminFormat, List<ConsumedReport> reports)
        {
            IEnumerable<ExcelSheetColumn> columns = ReportsManager.GenerateConsumedReportExcelData(reports, isAdminFormat);

            ExcelReportGenerator reportGenerator = new ExcelReportGenerator(new List<ExcelSheetReportData>
            {
                new ExcelSheetReportData
                {
                    Name = "ConsumedReport",
                    Columns = columns
                }
            });

            return reportGenerator.Generate();
        }

        /// <summary>
        /// The billing start day is the first ';'-separated field of the package owner's
        /// AzureBillingPolicy setting, so "5;1000" gives 5; int.Parse throws on a non-numeric
        /// field. The main subscription's report is added first, so FirstOrDefault returns it, and
        /// an empty ConsumedReport is returned when there is none.
        /// </summary>
        public ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, int organizationItemId)
        {
            Organization organization = _organizationController.Value.GetOrganization(organizationItemId);
            UserInfo user = _packageController.Value.GetPackageOwner(organization.PackageId);
            var settings = _userController.Value.GetUserSettings(user.UserId, "AzurePolicy");

            int billingPeriodStartDay = int.Parse(settings["AzureBillingPolicy"].Split(';')[0]);

            return GetAzureConsumedReports(
                       billingYear, billingMonth,
                       billingPeriodStartDay,
                       organization.PackageId, organizationItemId).FirstOrDefault() ??
                   new ConsumedReport();
        }

        /// <summary>
        /// Each package with a MicrosoftOnlineServices service and a matching rate card gets one
        /// report per qualifying organization and, when enabled, one per additional subscription.
        /// Per-organization failures are logged and skipped, so the list holds only the reports
        /// that succeeded.
        /// </summary>
        public List<ConsumedReport> GetAzureConsumedReports(int billingYear, int billingMonth, int billingPeriodStartDay, int packageId, int customerItemId = 0)
        {
            List<ConsumedReport> reports = new List<ConsumedReport>();

            PackageInfo folder = _packageController.Value.GetPackage(packageId);
            List<PackageInfo> packages = _packageController.Value.GetPackagePackages(folder.PackageId, true);

            // When no packages are returned, the folder package itself is processed.
            if (packages.Count == 0)
            {
                packages = new List<PackageInfo> { folder };
            }

            foreach (PackageInfo package in packages)
            {
                UserInfo user = _packageController.Value.GetPackageOwner(package.PackageId);
                string userName = string.Concat(user.FirstName, " ", user.LastName);
                if (string.IsNullOrEmpty(userName))
                {
                    userName = user.UserName;
                }
                string companyName = user.CompanyName;
                int serviceId = _packageController.Value.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");

                if (serviceId == 0)
                {
                    continue;
                }

                var billingProfile = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(package.PackageId);

                string currency = billingProfile.BillingCurrency;
                string region = billingProfile.Country;

                // Margin, warning and suspension percentages come from the allocated values of
                // package quotas; int.Parse throws for a non-integer value, and that is not caught
                // in this method.
                int marginPercent = int.Parse(_packageController.Value.GetPackageQuota(
                    package.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue.ToString());

                int warningPercentage = int.Parse(_packageController.Value.GetPackageQuotaWithoutRefreshLicense(
                    package.PackageId, "Mos.AzureBudgetWarningPercentage").QuotaAllocatedValue.ToString());

                int suspendPercentage = int.Parse(_packageController.Value.GetPackageQuotaWithoutRefreshLicense(
                    package.PackageId, "Mos.AzureBudgetSuspensionPercentage").QuotaAllocatedValue.ToString());

                // Automatic suspension is on only when the allocated value is exactly 1.
                bool automaticallySuspendSubscription = _packageController.Value.GetPackageQuotaWithoutRefreshLicense(
                    package.PackageId, "Mos.AutomaticallySuspendAzureSubscription").QuotaAllocatedValue == 1;

                // The default budget comes from the folder owner's policy, in its second
                // ';'-separated field, not from the package owner's, so all packages share it.
                int defaultBudget = _userController.Value.GetUserSettings(folder.UserId, "AzurePolicy").GetIntArrayElementOrZero("AzureBillingPolicy", ';', 1);

                Proxy.MicrosoftOnlineServices mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);

                List<RateCard> rates = new List<RateCard>();
                // Rate cards are reloaded for every package. Only a card whose currency and region
                // both match the billing profile is used, and a package without one is skipped.
                ObjectUtils.FillCollectionFromDataSet(rates, Singleton<AzureDataProvider>.Inst.GetAzureRateCards());

                RateCard rateCard = rates.FirstOrDefault(r => r.Currency == currency && r.Region == region);
                if (rateCard == null)
                {
                    continue;
                }

                // Read once per package; when true, report names carry the subscription id so the
                // main and additional subscriptions can be told apart.
                bool useAdditionalSubscriptions = UseAdditionalSubscriptions();

                foreach (Organization organization in _organizationController.Value.GetOrganizations(package.PackageId, true))
                {
                    // A non-zero customerItemId limits the loop to that one organization.
                    if (customerItemId != 0 && organization.Id != customerItemId)
                    {
                        continue;
                    }

                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);

                    if (o365Settings == null || !o365Settings.TenantId.HasValue ||
                        o365Settings.OrganizationAzureSettings?.SubscriptionId == null)
                    {
                        continue;
                    }

                    string customerId = o365Settings.TenantId.ToString();
                    string subscriptionId = o365Settings.OrganizationAzureSettings.SubscriptionId.ToUpper();
                    
                    try 
                    {
                        
                        // The main subscription is read without retries, unlike the additional
                        // ones below.
                        Subscriptionn subscription = mos.GetCustomerSubscription(customerId, subscriptionId);
                        string organizationName = !useAdditionalSubscriptions ? organization.Name : $"{organization.Name} (subscription: {subscriptionId})";
                        int organizationItemId = organization.Id;
                        ConsumedReport report = GetConsumedReportForSubscription(billingYear,
                            billingMonth, billingPeriodStartDay, organizationItemId, rateCard, marginPercent, organizationName,
                            userName, companyName, subscription, o365Settings, defaultBudget, user,
                            warningPercentage, suspendPercentage, automaticallySuspendSubscription, currency);

                        reports.Add(report);

                        if (useAdditionalSubscriptions)
                        {
                            // organizationItemId and subscription are reassigned for each
                            // additional subscription. Each report therefore gets that
                            // subscription's own item id and live data, while the package's rate
                            // card, quotas and budget are shared; these reports come after the
                            // main one in the list.
                            _taskManager.Value.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "GENERATE_CONSUMPTION_REPORT_FOR_ADDITIONAL_SUBSCRIPTIONS", () =>
                            {
                                AddOrUpdateAzureAdditionalSubscriptions(organizationItemId);
                                using (EnterpriseServerContext context = CreateDbContext())
                                {
                                    foreach (var additionalSubscription in context.AzureAdditionalSubscriptions.Where(s => s.OrgItemId == organizationItemId))
                                    {
                                        string additionalSubscriptionId = additionalSubscription.AdditionalSubscriptionId.ToString("D").ToUpper();
                                        Utils.RepeatingRunAttempts(5, 10000, () =>
                                        {
                                            subscription = mos.GetCustomerSubscription(customerId, additionalSubscriptionId);
                                        });
                                        organizationName = $"{organization.Name} (subscription: {additionalSubscriptionId})";
                                        organizationItemId = additionalSubscription.OrgItemIdForAdditionalSubscription;
                                        report = GetConsumedReportForSubscription(billingYear,
                                            billingMonth, billingPeriodStartDay, organizationItemId, rateCard, marginPercent, organizationName,
                                            userName, companyName, subscription, o365Settings, defaultBudget, user,
                                            warningPercentage, suspendPercentage, automaticallySuspendSubscription, currency);

                                        reports.Add(report);
                                    }
                                }
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the customer and subscription ids with the error; the "processed"
                        // line below is written whether or not this organization succeeded.
                        _taskManager.Value.WriteError(ex, $"OrganizationItemId: {organization.Id} customerId='{customerId}' subscriptionId='{subscriptionId}' ");
                    }
                    _taskManager.Value.Write($"GetConsumptionReports processed. Organization ItemId: {organization.Id}");
                }
            }

            return reports;
        }

        /// <summary>
        /// Reads the AzurePolicy settings of user id 1, where the flag is the tenth ';'-separated
        /// field of AzureBillingPolicy, and fewer than ten fields gives false. For example,
        /// "5;1000;80;100;0;0;0;0;0;true" gives true. bool.Parse accepts only "true" or "false" in
        /// any letter case and throws on other text.
        /// </summary>
        public bool UseAdditionalSubscriptions()
        {
            var settings = _userController.Value.GetUserSettings(1, "AzurePolicy");
            var azureBillingPolicy = settings.GetStringArray("AzureBillingPolicy", ';');
            return azureBillingPolicy.Length > 9 &&
                   bool.Parse(azureBillingPolicy[9]);
        }
    }
}
