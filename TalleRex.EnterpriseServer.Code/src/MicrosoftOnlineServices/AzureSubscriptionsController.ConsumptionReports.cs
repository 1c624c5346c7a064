/*
 * Builds Azure consumption reports for organizations that have an Azure plan, exports them as
 * spreadsheet data, and pushes stored budgets to the partner side. GetAzureConsumedReports walks a
 * package's child packages, or the package alone if it has none. For each plan it gathers the
 * pricing inputs: billing profile, rate card, margin and warning quotas, and default budget. It
 * then builds one ConsumedReport per qualifying organization through
 * GetConsumedReportForSubscription. GetAggregatedConsumptionReport steps month by month over
 * single-month reports and groups cost by resource group and category.
 * AddEmptyValuesToAggregatedReport then pads the months so every one lists the same groups and
 * categories.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        /// <summary>
        /// Builds one AggregatedConsumedReportItem per month in the inclusive range, each holding
        /// resource groups whose items sum margin, price and cost per category/subcategory pair,
        /// then pads gaps across months.
        /// </summary>
        public AggregatedConsumedReport GetAggregatedConsumptionReport(int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo, int organizationItemId)
        {
            AggregatedConsumedReport report = new AggregatedConsumedReport();

            // Both bounds are pinned to day 1, so the month comparison in the loop condition
            // ignores days; a range from month 11 of one year to month 2 of the next yields four
            // monthly items.
            DateTime billingPeriodFrom = new DateTime(billingYearFrom, billingMonthFrom, 1);
            DateTime billingPeriodTo = new DateTime(billingYearTo, billingMonthTo, 1);
            // Because this is a do-while, one month is always produced, even when the "to" period
            // is earlier than the "from" period.
            do
            {
                // Each month is fetched as a separate single-month report for the same
                // organization; only items with a positive ExternalPrice survive the filter below.
                ConsumedReport singleMonthReport = GetAzureConsumedReport(billingPeriodFrom.Year, billingPeriodFrom.Month, organizationItemId);

                //skip zero-priced items
                singleMonthReport.ReportItems = singleMonthReport.ReportItems.Where(r => r.ExternalPrice > 0).ToList();

                //copy generic report startup parameters:
                report.Budget = singleMonthReport.Budget;
                // These header fields are overwritten on every iteration, so the aggregated report
                // carries the values of the last month in the range.
                report.Currency = singleMonthReport.Currency;
                report.CompanyName = singleMonthReport.CompanyName;
                report.OrganizationItemId = singleMonthReport.OrganizationItemId;
                report.OrganizationName = singleMonthReport.OrganizationName;
                report.CustomerName = singleMonthReport.CustomerName;
                report.SubscriptionId = singleMonthReport.AzurePlanId;
                report.SubscriptionFriendlyName = singleMonthReport.AzurePlanFriendlyName;
                // aggregate by month :
                var monthlyReportItem =
                    new AggregatedConsumedReportItem { BillingMonth = billingPeriodFrom.Month, BillingYear = billingPeriodFrom.Year };

                // aggregate by ResourceGroup & aggregate by Category :
                foreach (string resourceGroup in singleMonthReport.ReportItems.Select(r => r.ResourceGroup.ToLower()).Distinct())
                {
                    // Group names were lowercased for Distinct, and items are matched back with a
                    // case-insensitive compare, so "RG1" and "rg1" merge into one group. The
                    // category/subcategory key is a plain tuple, so its grouping stays
                    // case-sensitive. Two items in a group with the same pair and prices 2 and 3
                    // become one category item with ExternalPrice 5.
                    AggregatedConsumedReportResourceGroupItem resourceGroupItem = new AggregatedConsumedReportResourceGroupItem
                    {
                        ResourceGroup = resourceGroup,
                        Items = singleMonthReport.ReportItems.Where(g => g.ResourceGroup.EqualsCI(resourceGroup)).GroupBy(i => new ValueTuple<string, string>(i.ResourceCategory, i.ResourceSubcategory)).Select(
                            g => new AggregatedConsumedReportCategoryItem
                            {
                                ResourceCategory = g.Key.Item1,
                                ResourceSubcategory = g.Key.Item2,
                                Margin = g.Sum(v => v.Margin),
                                ExternalPrice = g.Sum(v => v.ExternalPrice),
                                ExternalCost = g.Sum(v => v.ExternalCost)
                            }).ToList()
                    };

                    // A month with no positive-priced items adds a month entry with no resource
                    // groups; the padding step fills it in later.
                    monthlyReportItem.Items.Add(resourceGroupItem);
                }

                // Months are appended in chronological order, which the report consumer can rely
                // on for series ordering.
                report.Items.Add(monthlyReportItem);

                // proceed to next month
                billingPeriodFrom = billingPeriodFrom.AddMonths(1);
            } while (billingPeriodFrom <= billingPeriodTo);
            //
            return AddEmptyValuesToAggregatedReport(report);
        }

        /// <summary>
        /// Pads the report in two passes so every month exposes the same shape. First, any resource
        /// group seen in some month is added as an empty item to months lacking it. Then, within
        /// each group, any (CategorySubCategory, category, subcategory) combination seen in any
        /// month is added with zero values where missing. Padding runs after all months are
        /// collected, because gaps are only known once the whole period is present.
        /// </summary>
        private AggregatedConsumedReport AddEmptyValuesToAggregatedReport(AggregatedConsumedReport report)
        {
            // The names were lowercased when built, so Distinct here yields one entry per group
            // across the whole period.
            var resourceGroups =
                report.Items.SelectMany(r => r.Items.Select(r1 => r1.ResourceGroup)).Distinct().ToList();

            foreach (var itemByMonth in report.Items)
            {
                // get diff using linq - add resource groups that we have in other months
                var emptyRg = resourceGroups.Where(rg => itemByMonth.Items.All(i => !i.ResourceGroup.EqualsCI(rg)));
                // Example: if month A has rg1 and rg2 and month B has only rg1, month B receives
                // an extra rg2 entry with no categories, which the category pass below then fills.
                itemByMonth.Items.AddRange(emptyRg.Select(rg => new AggregatedConsumedReportResourceGroupItem { ResourceGroup = rg }));
            }

            // process generic categories : add resource groups with categories that do not exists in series
            foreach (var resourceGroup in resourceGroups)
            {
                // get generic categories for the current group that we have had during the entire period
                var categories = report.Items
                    .SelectMany(r => r.Items.Where(r1 => r1.ResourceGroup.EqualsCI(resourceGroup)).SelectMany(r2 => r2.Items)).Select(
                        r => new
                        {
                            CategorySubCategory = r.CategorySubCategory,
                            ResourceCategory = r.ResourceCategory,
                            ResourceSubcategory = r.ResourceSubcategory,
                        })
                    .Distinct().ToList();

                // for each item in list - look up for generic category item that do not exists in current collection
                foreach (var itemByResourceGroup in report.Items
                             .SelectMany(r => r.Items.Where(r1 => r1.ResourceGroup.EqualsCI(resourceGroup))))
                {
                    // get diff using linq - add resource group category that we have in other months
                    // look up for empty elements that exists in any other months but missing in current one
                    var emptyRgc = categories.Where(rg =>
                        itemByResourceGroup.Items.All(i => !(
                                                               i.CategorySubCategory.EqualsCI(rg.CategorySubCategory) &&
                                                               i.ResourceCategory.EqualsCI(rg.ResourceCategory) &&
                                                               i.ResourceSubcategory.EqualsCI(rg.ResourceSubcategory)
                                                           )));
                    // try to add that missing elements to current collection
                    itemByResourceGroup.Items.AddRange(emptyRgc.Select(rg => new AggregatedConsumedReportCategoryItem
                    {
                        ResourceCategory = rg.ResourceCategory,
                        ResourceSubcategory = rg.ResourceSubcategory
                    }));
                }
            }
            // The same report instance is mutated in place and returned, so callers holding the
            // original reference see the padded data.
            return report;
        }

        /// <summary>
        /// Collects one ConsumedReport per organization with a tenant and Azure plan across the
        /// package's plans. A customerItemId of 0 means all organizations; otherwise only that
        /// organization is reported.
        /// </summary>
        public List<ConsumedReport> GetAzureConsumedReports(int billingYear, int billingMonth, int billingPeriodStartDay, int packageId, int customerItemId = 0)
        {
            var report = new List<ConsumedReport>();

            var requestPackage = _packageController.Value.GetPackage(packageId);

            // Child packages are the plans to report on; a package without children is treated as
            // its own single plan.
            var plans = _packageController.Value.GetPackagePackages(requestPackage.PackageId, true);
            if (plans.Count == 0)
                plans = new List<PackageInfo> { requestPackage };

            foreach (var plan in plans)
            {
                // Gives the running task a chance to stop between plans, before any remote calls
                // for the next plan are made.
                _taskManager.InterruptionPoint();

                var owner = _packageController.Value.GetPackageOwner(plan.PackageId);

                // When both names are empty this yields a single space, which IsNullOrWhiteSpace
                // below catches, so the user name is used instead.
                var customerName = $"{owner.FirstName} {owner.LastName}";

                //use user name as customer name if it's not specified
                if (string.IsNullOrWhiteSpace(customerName))
                    customerName = owner.UserName;

                var companyName = owner.CompanyName;

                var microsoftOnlineServiceId = _packageController.Value.GetPackageServiceId(plan.PackageId, "MicrosoftOnlineServices");

                // Plans without a MicrosoftOnlineServices service are skipped without logging.
                if (microsoftOnlineServiceId == 0)
                    continue;

                // The billing profile's currency and country together select the rate card used to
                // price consumption.
                var partnerBillingProfile = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(plan.PackageId);

                var currency = partnerBillingProfile.BillingCurrency;
                var region = partnerBillingProfile.Country;

                // The quota value is formatted and parsed with the invariant culture. This runs
                // outside the per-organization try, so a failure here aborts the whole call rather
                // than skipping one organization.
                var marginPercent = int.Parse(_packageController.Value.GetPackageQuotaWithoutRefreshLicense(plan.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

                var warningPercentage = int.Parse(_packageController.Value.GetPackageQuotaWithoutRefreshLicense(plan.PackageId, "Mos.AzureBudgetWarningPercentage").QuotaAllocatedValue.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

                // The fallback budget is element 1 of the ';'-separated Azure billing policy of
                // the requesting package's user, not of the plan owner.
                var defaultBudget = _userController.Value.GetUserSettings(requestPackage.UserId, UserSettings.AZURE_POLICY).GetIntArrayElementOrZero(UserSettings.AZURE_BILLING_POLICY, ';', 1);

                var rateCards = new List<RateCard>();

                // Rate cards are reloaded from the data provider for every plan.
                ObjectUtils.FillCollectionFromDataSet(rateCards, _azureDataProvider.GetAzureRateCards());

                var rateCard = rateCards.Find(r => r.Currency == currency && r.Region == region);

                // A plan whose currency/region pair has no rate card is skipped silently, so none
                // of its organizations appear in the result.
                if (rateCard == null)
                {
                    continue;
                }

                //get organizations with Azure plans
                var organizations = _organizationController.Value.GetOrganizations(plan.PackageId, false);

                // Each organization is handled in its own try block, so one failing organization
                // does not stop the others.
                foreach (var organization in organizations)
                {
                    try
                    {
                        //create MOS provider
                        var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(microsoftOnlineServiceId, organization.Id);

                        _taskManager.InterruptionPoint();

                        // With a non-zero customerItemId, every other organization is skipped.
                        if ((customerItemId != 0) && (organization.Id != customerItemId))
                        {
                            continue;
                        }

                        //get organization settings
                        var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);

                        // An organization needs O365 settings, a tenant id and an Azure plan id;
                        // if any is absent it is skipped without logging.
                        if (organizationSettings == null)
                            continue;

                        if (!organizationSettings.TenantId.HasValue)
                            continue;

                        if (organizationSettings.OrganizationAzureSettings?.AzurePlanId == null)
                            continue;

                        var customerId = organizationSettings.TenantId.ToString();

                        // The plan id is upper-cased before it is used to fetch the subscription
                        // and is shown in the organization label.
                        var subscriptionId = organizationSettings.OrganizationAzureSettings.AzurePlanId.ToUpperInvariant();

                        var azurePlanSubscriptionsIds = organizationSettings.OrganizationAzureSettings.SubscriptionsIds;

                        // Failures for this organization are logged with its identifiers, and
                        // processing moves to the next one.
                        try
                        {
                            var subscription = mos.GetCustomerSubscription(customerId, subscriptionId);

                            var organizationName = $"{_organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id)} (azurePlanId: {subscriptionId})";

                            var organizationId = organization.Id;

                            var organizationReport = GetConsumedReportForSubscription(billingYear, billingMonth, billingPeriodStartDay, organizationId, rateCard,
                                marginPercent, organizationName, customerName, companyName, subscription, organizationSettings, defaultBudget, owner, warningPercentage, currency);

                            report.Add(organizationReport);
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation is rethrown here rather than logged as a report error.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            // Collects the identifiers needed to trace which tenant and plan
                            // failed; the subscription ids are joined with ';'.
                            var reportString = $"OrganizationItemId: {organization.Id} " +
                                               $"customerId='{customerId}' " +
                                               $"subscriptionId(planId)='{subscriptionId}' " +
                                               $"azurePlanSubscriptionsIds='{string.Join(";", azurePlanSubscriptionsIds)}' ";

                            _taskManager.WriteError(ex, reportString);
                        }

                        // This message is written even when the inner block logged an error for
                        // this organization.
                        _taskManager.Write($"GetConsumptionReports processed. Organization ItemId: {organization.Id}");
                    }
                    catch (Exception ex)
                    {
                        // Catches anything escaping the inner block, such as provider creation or
                        // settings lookup failures, logs it with the organization name, and
                        // continues with the next organization.
                        _taskManager.WriteError(ex, $"Organization '{organization.Name}'");
                    }
                }
            }
            return report;
        }

        /// <summary>
        /// The data provider computes the priced line items from the rate card id, margin and
        /// billing period; this method then fills the report's header and notification fields from
        /// the settings and the subscription.
        /// </summary>
        private ConsumedReport GetConsumedReportForSubscription(
        int billingYear,
        int billingMonth,
        int billingPeriodStartDay,
        int organizationItemId,
        RateCard rateCard,
        int marginPercent,
        string organizationName,
        string userName,
        string companyName,
        PartnerSubscription partnerSubscription,
        OrganizationO365Settings o365Settings,
        int defaultBudget,
        UserInfo user,
        int warningPercentage,
        string currency)
        {
            try
            {
                var report = _azureDataProvider.GetOrganizationAzureConsumedReport(_systemController, organizationItemId, rateCard.Id, billingYear, billingMonth, billingPeriodStartDay, o365Settings, marginPercent);

                report.OrganizationName = organizationName;
                report.CustomerName = userName;
                report.CompanyName = companyName;
                report.AzurePlanId = partnerSubscription.Id;
                report.AzurePlanFriendlyName = partnerSubscription.FriendlyName;
                // An organization-level budget wins; without one, the user-level default budget is
                // used.
                report.Budget = o365Settings.OrganizationAzureSettings.Budget.GetValueOrDefault(defaultBudget);
                // Notification email comes from the plan owner, while CustomerEmail below comes
                // from the organization's notify addresses.
                report.EmailForNotifications = user.Email;
                report.BudgetAlertEmail = o365Settings.OrganizationAzureSettings.BudgetAlertEmail;
                report.WarningPercentage = warningPercentage;
                report.SubscriptionState = o365Settings.OrganizationAzureSettings.MosSubscriptionState;
                report.Currency = currency;
                report.CustomerEmail = o365Settings.EmailAddressesToNotify;
                report.NeedSendReportToCustomer = o365Settings.OrganizationAzureSettings.SendConsumptionReport;

                return report;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The failure is logged inside its own task scope and then rethrown, so the
                // caller's per-organization handler also sees it.
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CONSUMPTION_REPORT"))
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Adds each month-to-date margin to the value at the same index, e.g. values [10, 20] and
        /// margins [1, 2] give [11, 22]. MonthToDateMargins must be at least as long as
        /// MonthToDateValues, or indexing throws.
        /// </summary>
        public IEnumerable<double> GetExtCostMarginsValues(BurnRateData burnRateData)
        {
            List<double> result = new List<double>();

            for (int i = 0; i < burnRateData.MonthToDateValues.Count; i++)
            {
                result.Add(burnRateData.MonthToDateValues[i] + burnRateData.MonthToDateMargins[i]);
            }

            return result;
        }

        /// <summary>
        /// Same element-wise sum for the forecast series; ForecastMargins must be at least as long
        /// as ForecastValues.
        /// </summary>
        public IEnumerable<double> GetForecastExtCostMarginsValues(BurnRateData burnRateData)
        {
            List<double> result = new List<double>();

            for (int i = 0; i < burnRateData.ForecastValues.Count; i++)
            {
                result.Add(burnRateData.ForecastValues[i] + burnRateData.ForecastMargins[i]);
            }

            return result;
        }

        /// <summary>
        /// Reads element 0 of the ';'-separated Azure billing policy, so "15;500" gives 15. A
        /// missing setting or a non-numeric value is swallowed, leaving the default of 1.
        /// </summary>
        public int GetAzureBillingPeriodStartDay(int userId)
        {
            int startDay = 1;

            try
            {
                startDay = int.Parse(_userController.Value.GetUserSettings(userId, UserSettings.AZURE_POLICY)["AzureBillingPolicy"].Split(';')[0]);
            }
            catch (Exception)
            {
            }

            return startDay;
        }

        /// <summary>
        /// Content is generated first, so a generation failure leaves no folder or file. The file
        /// is then created empty and filled with one appended chunk.
        /// </summary>
        public void GenerateConsumptionReportFile(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat)
        {
            var fileContent = GenerateConsumptionReportDataInternal(itemId, packageId, billingYear, billingMonth, isAdminFormat);

            // create folder
            _filesController.Value.CreateFolder(packageId, directory);

            // create file
            string filePath = Path.Combine(directory, file);
            _filesController.Value.CreateFile(packageId, filePath);

            // write report content to the file
            _filesController.Value.AppendFileBinaryChunk(packageId, filePath, fileContent);
        }

        /// <summary>
        /// Returns the same bytes the file variant writes, for callers that want the data directly.
        /// </summary>
        public byte[] GenerateConsumptionReportData(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
        {
            EnterpriseServerPrincipal principal = _securityContext.User;

            var user = _userController.Value.GetUser(principal.EffectiveUserId);

            // data holders
            byte[] content = GenerateConsumptionReportDataInternal(itemId, packageId, billingYear, billingMonth, isAdminFormat);

            return content;
        }

        private byte[] GenerateConsumptionReportDataInternal(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
        {
            var package = _packageController.Value.GetPackage(packageId);
            // The start day is element 0 of the package owner's billing policy; a result of 0 is
            // treated as day 1.
            int billingPeriodStartDay = _userController.Value.GetUserSettings(package.UserId, UserSettings.AZURE_POLICY).GetIntArrayElementOrZero(UserSettings.AZURE_BILLING_POLICY, ';', 0);

            if (billingPeriodStartDay == 0)
                billingPeriodStartDay = 1;

            // The spreadsheet data is materialized into a byte array for both the file and
            // in-memory callers.
            return GetOrganizationsAzureConsumedReportExcelData(packageId, itemId, billingYear, billingMonth, billingPeriodStartDay, isAdminFormat).ToArray();
        }

        /// <summary>
        /// Pushes the organization's stored Azure budget to the partner side for its tenant when it
        /// differs from the current value. Errors are recorded in the result and the task log
        /// rather than thrown.
        /// </summary>
        public ResultObject SyncAzureCustomerBudget(int itemId)
        {
            var result = new ResultObject
            {
                IsSuccess = true
            };

            // All writes and errors below are logged under this task, which ends when the using
            // block exits after the result is returned.
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SET_AZURE_CUSTOMER_BUDGET"))
            {
                try
                {
                    var organization = _organizationController.Value.GetOrganization(itemId);

                    if (organization == null)
                    {
                        // This exception is caught below, so a missing organization becomes an
                        // error in the result.
                        throw new BasePanelException("Organization not found");
                    }

                    var mosId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);

                    var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosId, itemId);

                    // Syncing needs a tenant id, an Azure plan id and a stored budget; if any is
                    // missing, nothing is compared or written and the result stays successful.
                    if (organizationSettings.TenantId.HasValue
                        && organizationSettings.OrganizationAzureSettings?.AzurePlanId != null
                        && organizationSettings.OrganizationAzureSettings?.Budget != null)
                    {
                        // The budget is cast to decimal so it can be compared with the
                        // partner-side value.
                        var newValue = (decimal)organizationSettings.OrganizationAzureSettings.Budget.Value;

                        var oldValue = mos.GetCustomerBudget(organizationSettings.TenantId.Value);

                        var compareResult = $"Azure budget for Org '{organization.DistinguishedName}': oldValue {oldValue:F} new value {newValue:F}";

                        _taskManager.Write(compareResult);

                        // Differences under one hundredth are ignored: 100.00 versus 100.004
                        // leaves the budget untouched, while 100 versus 150 updates it and reports
                        // the change.
                        if (Math.Abs(oldValue - newValue) >= 0.01m)
                        {
                            //write value only in case if value is different for partner and customer portals.
                            var infoMessage = $"Azure budget for Org '{organization.DistinguishedName}' was changed from {oldValue:F} to {newValue:F}";
                            _taskManager.Write(infoMessage);
                            result.InfoMessages.Add(infoMessage);

                            mos.SetCustomerBudget(organizationSettings.TenantId.Value, newValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception message is recorded for the caller, and the full exception
                    // goes to the task log.
                    result.AddError(ex.Message, null);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }
    }
}
