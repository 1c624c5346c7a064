/*
 * Builds Azure consumption chart data (a month-to-date burn rate with forecast, cost by resource,
 * and per-day stacks by organization or by resource category) for the organizations in the
 * effective user's packages. Each public method runs inside a task from the task manager and
 * rethrows any failure through that manager's WriteError. An organization counts only if its O365
 * settings carry a tenant id and an Azure plan id and its package's partner billing profile has a
 * billing currency. Day-by-day summaries come from caches in the Azure data provider. They are
 * recalculated from the newest day backwards inside a RepeatableRead unit of work and read from
 * the cache once a day matches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Chart builder behind IAzureChartsController. It keeps no state between calls apart from the
    /// injected dependencies, and every query is scoped by the current security context's effective
    /// user.
    /// </summary>
    public class AzureChartsController : IAzureChartsController
    {
        /// <summary>
        /// The Defer-wrapped collaborators are reached through .Value at each use. The security
        /// context, data provider and task manager are used directly.
        /// </summary>
        private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly Defer<ISystemController> _systemController;
        private readonly AzureDataProvider _azureDataProvider;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        /// <summary>
        /// Only stores the dependencies and does no work. The controllers stay wrapped until a
        /// method reads their Value.
        /// </summary>
        public AzureChartsController(
            SecurityContext securityContext,
            Defer<IAzureSubscriptionsController> azureSubscriptionsController,
            Defer<IUserController> userController,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            ITaskManager taskManager,
            Defer<ISystemController> systemController,
            AzureDataProvider azureDataProvider)
        {
            _systemController = systemController;
            _azureDataProvider = azureDataProvider;
            _taskManager = taskManager;
            _securityContext = securityContext;
            _azureSubscriptionsController = azureSubscriptionsController;
            _userController = userController;
            _packageController = packageController;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
        }
        /// <summary>
        /// Returns one value per day from 1 to endDay with a leading 0, plus forecasts, budget,
        /// currency and systemwide limit. Organizations come from all packages, or only the one
        /// whose id equals organizationItemId when it is non-zero. Their per-day,
        /// per-resource-group summaries are merged and summed per day before the series are built.
        /// </summary>
        public BurnRateData GetAzureBurnRateData(int organizationItemId, int billingYear, int billingMonth, int currentDay,
            bool isSystemLevelMode, string[] resourceGroups, bool recalculatingReportsRequired, string[] subscriptions)
        {
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_BURNRATE_DATA"))
            {
                try
                {
                    // A null filter becomes an empty array. An empty array means no resource-group
                    // filtering below.
                    if (resourceGroups is null)
                        resourceGroups = Array.Empty<string>();

                    var azureConsumptionForecastManager = new AzureConsumptionForecastLine();
                    var burnRateData = new BurnRateData();
                    var userId = _securityContext.User.EffectiveUserId;

                    var azureBillingPeriodStartDay = _azureSubscriptionsController.Value
                        .GetAzureBillingPeriodStartDay(userId);
                    // Default budget is element 1 of the ';'-separated integer list in the
                    // AZURE_BILLING_POLICY setting, or zero when absent. It applies to
                    // organizations without their own budget.
                    var defaultBudget = _userController.Value
                        .GetUserSettings(userId, UserSettings.AZURE_POLICY)
                        .GetIntArrayElementOrZero(UserSettings.AZURE_BILLING_POLICY, ';', 1);

                    // endDay shifts the current day by the billing period start, except on the
                    // month's last day. Example: start day 5, currentDay 20 of a 31-day month
                    // gives 20 - 4 = 16. With currentDay 31 it stays 31. With start day 1 it
                    // always equals currentDay.
                    var endDay = IsLastMonthDay(billingYear, billingMonth, currentDay)
                        ? currentDay
                        : currentDay - (azureBillingPeriodStartDay - 1);

                    var userPackages = _packageController.Value.GetMyPackages(userId);
                    // With no packages the caller gets an empty BurnRateData, with no forecast and
                    // no leading zero.
                    if (userPackages.Count == 0)
                        return burnRateData;
                    var reportSummarizes = new List<ConsumedReportSummarize>();

                    string currency = null;
                    double budget = 0;
                    // The systemwide limit is read with the caller's own id and uses only the
                    // first package's quota.
                    double systemwideMaxBudget = GetSystemwideConsumptionLimit(userId, userPackages[0]);
                    var user = _userController.Value.GetUser(userId);
                    // From here the owner's id replaces a sub-user's id, so the report and cache
                    // lookups below run under the owner. The billing start day and settings above
                    // were read with the caller's id.
                    userId = user.OwnerId > 0 ? user.OwnerId : userId;
                    // Organizations are listed in a materialized list first, then processed with
                    // PLINQ. Without AsOrdered, the order of the parallel results, and so which
                    // currency the loop below meets first, is not fixed.
                    foreach (var reportData in userPackages
                        .SelectMany(userPackage => _organizationController.Value.GetOrganizations(userPackage.PackageId,
                            true))
                        .Where(o => organizationItemId == 0 || o.Id == organizationItemId)
                        .ToList()
                        .AsParallel()
                        .Select(organization =>
                        {
                            var settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                            // Organizations lacking settings, tenant id or Azure plan id yield
                            // null and are filtered out after the Select.
                            if (settings is null || !settings.TenantId.HasValue || settings.OrganizationAzureSettings?.AzurePlanId == null)
                                return null;
                            var partnerBillingProfile = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(organization.PackageId);
                            if (string.IsNullOrEmpty(partnerBillingProfile.BillingCurrency))
                                return null;

                            var tempCurrency = partnerBillingProfile.BillingCurrency;
                            // An organization's own budget wins. Otherwise the user's default
                            // budget from the policy setting is used.
                            var tempBudget = settings.OrganizationAzureSettings.Budget ?? defaultBudget;
                            var region = partnerBillingProfile.Country;
                            return new
                            {
                                ConsumedReports = GetOrganizationAzureConsumedReportsByDaysByGroups(userId, organization.Id,
                                    billingYear,
                                    billingMonth,
                                    1,
                                    endDay,
                                    partnerBillingProfile.BillingCurrency,
                                    region,
                                    recalculatingReportsRequired, subscriptions ?? Array.Empty<string>()),
                                Currency = tempCurrency,
                                Budget = tempBudget
                            };
                        })
                         .Where(x => x != null)
                        .ToList()
                        )
                    {
                        // The first non-empty currency becomes the chart currency. Organizations
                        // billed in another currency are skipped entirely, so neither their
                        // reports nor their budget are added.
                        if (string.IsNullOrEmpty(currency) || currency == reportData.Currency)
                        {
                            currency = reportData.Currency;
                            budget += reportData.Budget;
                            reportSummarizes.AddRange(reportData.ConsumedReports);
                        }
                    }

                    if (resourceGroups.Any())
                    {
                        // Resource-group matching is case-insensitive and keeps a summary if it
                        // matches any requested group.
                        reportSummarizes = reportSummarizes
                            .Where(r => resourceGroups.Any(g => r.ResourceGroup
                                .Equals(g, StringComparison.OrdinalIgnoreCase)))
                                .ToList();
                    }

                    // Collapses organizations and resource groups into one summary per day, sorted
                    // by day. The billing period start is the earliest among that day's entries.
                    reportSummarizes = reportSummarizes
                        .GroupBy(r => r.Day)
                        .Select(groups => new ConsumedReportSummarize
                        {
                            Day = groups.Key,
                            ExternalCost = groups.Sum(r => r.ExternalCost),
                            ExternalPrice = groups.Sum(r => r.ExternalPrice),
                            Margin = groups.Sum(r => r.Margin),
                            BillingPeriodStartDate = (groups.Min(r => r.BillingPeriodStartDate))
                        })
                        .OrderBy(r => r.Day)
                        .ToList();

                    // Partner cost appears only in system-level mode for administrators. Every
                    // other caller sees the customer price.
                    var showPartnerCost = ShowsPartnerCost(isSystemLevelMode);
                    for (var day = 1; day <= endDay; day++)
                    {
                        // Days with no summary use a new empty ConsumedReportSummarize, so every
                        // day from 1 to endDay gets an entry. Example: endDay 16 yields 16 values
                        // before the leading zero.
                        var reportItem = reportSummarizes.Find(r => r.Day == day) ?? new ConsumedReportSummarize();
                        var value = showPartnerCost ? reportItem.ExternalCost : reportItem.ExternalPrice;
                        value = Math.Round(value, 2);

                        // Margins are visible only to administrators and are not rounded, unlike
                        // the values.
                        var marginValue = _securityContext.IsAdministrator ? reportItem.Margin : 0;

                        burnRateData.MonthToDateValues.Add(value);
                        burnRateData.MonthToDateMargins.Add(marginValue);
                    }

                    // After the day ordering, the first entry is the lowest day. With no summaries
                    // at all, BillingPeriodStartDate keeps its default.
                    var first = reportSummarizes.FirstOrDefault();
                    if (first != null)
                        burnRateData.BillingPeriodStartDate = first.BillingPeriodStartDate;
                    burnRateData.Currency = currency;
                    burnRateData.Budget = budget;
                    burnRateData.SystemwideLimit = systemwideMaxBudget;
                    // A leading 0 at index 0 makes the month-to-date series start from zero.
                    // Example: endDay 16 gives 17 points. Value and margin lists get it together
                    // so their indexes stay aligned.
                    burnRateData.MonthToDateValues.Insert(0, 0);
                    burnRateData.MonthToDateMargins.Insert(0, 0);
                    // Forecasts are computed from the month-to-date arrays including the leading
                    // zero, once for values and once for margins.
                    burnRateData.ForecastValues = azureConsumptionForecastManager
                        .GetForecastData(billingYear, billingMonth,
                            azureBillingPeriodStartDay,
                            burnRateData.MonthToDateValues.ToArray())
                        .ToList();
                    burnRateData.ForecastMargins = azureConsumptionForecastManager
                        .GetForecastData(billingYear, billingMonth,
                            azureBillingPeriodStartDay,
                            burnRateData.MonthToDateMargins.ToArray())
                        .ToList();

                    // The combined cost-plus-margin series are built before the inserts below.
                    // They therefore line up with the month-to-date and forecast lists as they are
                    // at this point, without the prepended point.
                    burnRateData.ExtCostMargins.AddRange(GetExtCostMarginsValues(burnRateData));
                    burnRateData.ForecastExtCostMargins.AddRange(GetForecastExtCostMarginsValues(burnRateData));

                    // MonthToDateValues always holds at least the leading zero here, so only an
                    // empty forecast skips the insert.
                    if (burnRateData.MonthToDateValues.Count > 0 && burnRateData.ForecastValues.Count > 0)
                        burnRateData.ForecastValues.Insert(0, burnRateData.MonthToDateValues.Last()); //Ensures the chart draws the dotted line

                    if (burnRateData.MonthToDateMargins.Count > 0 && burnRateData.ForecastMargins.Count > 0)
                        burnRateData.ForecastMargins.Insert(0, burnRateData.MonthToDateMargins.Last()); //Ensures the chart draws the dotted line

                    return burnRateData;
                }
                catch (Exception ex)
                {
                    // Whatever WriteError returns is what the caller receives as the thrown
                    // exception.
                    throw _taskManager.WriteError(ex);
                }
            }
        }
        /// <summary>
        /// True only for an administrator viewing at system level. It decides between ExternalCost
        /// and ExternalPrice in the charts.
        /// </summary>
        private bool ShowsPartnerCost(bool isSystemLevelMode)
        {
            return isSystemLevelMode && _securityContext.IsAdministrator;
        }
        /// <summary>
        /// Returns cost per resource category with nested per-resource totals, built from one
        /// consumed report per organization for currentDay. This path reads reports directly and
        /// does not use the daily cache.
        /// </summary>
        public AzureResourcesDataChart GetAzureCostByResourcesData(
            int organizationItemId,
            int billingYear,
            int billingMonth,
            int currentDay,
            string resourceCategory,
            string resourceGroup,
            bool isSystemLevelMode,
            string[] resourceGroups, string[] subscriptions)
        {
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_COST_BY_RESOURCES_DATA"))
            {
                try
                {
                    // As in the burn-rate chart, null means no resource-group filter.
                    if (resourceGroups is null)
                        resourceGroups = Array.Empty<string>();

                    var result = new AzureResourcesDataChart
                    {
                        SelectedResourceCategory = resourceCategory,
                        SelectedResourceGroup = resourceGroup
                    };
                    var userId = _securityContext.User.EffectiveUserId;
                    var userPackages = _packageController.Value.GetMyPackages(userId);
                    var showPartnerCost = ShowsPartnerCost(isSystemLevelMode);

                    // Each package's items are appended to result.Items, while BillingPeriodStartUtc
                    // and Dimension are overwritten, so the last package that has reports decides
                    // those two.
                    foreach (var userPackage in userPackages.Select(p => p.PackageId))
                    {
                        var organizations = _organizationController.Value.GetOrganizations(userPackage, true);
                        // An organizationItemId of 0 is passed as null, which selects every
                        // qualifying organization of the package.
                        var reports = GetReportsForAllOrganizationsOrOne(organizationItemId != 0 ? organizationItemId : null, billingYear, billingMonth, currentDay,
                            organizations, userId);
                        if (reports.Count == 0) continue;
                        foreach (var report in reports)
                        {
                            // An empty subscriptions array keeps all report items. Otherwise an
                            // item's subscription id must match one of them case-insensitively.
                            report.ReportItems = report.ReportItems
                                .Where(r => subscriptions.Length == 0 || Array.Exists(subscriptions, rc => r.SubscriptionId.Equals(rc, StringComparison.OrdinalIgnoreCase)))
                                .ToList();
                        }

                        result.BillingPeriodStartUtc = reports[0].BillingPeriodStartDate;
                        result.Dimension = reports[0].Currency;
                        // Items are flattened with their organization name and grouped by
                        // category/subcategory, name, group, resource and organization. TrimEnd
                        // drops the separator for an empty subcategory, for example "Compute" +
                        // "/" + "" becomes "Compute".
                        var resourceCategories = reports
                            .Aggregate(new List<Tuple<string, ConsumedReportItem>>(), (list, report) =>
                            {
                                list.AddRange(report.ReportItems.Select(ri => new Tuple<string, ConsumedReportItem>(report.OrganizationName, ri)));
                                return list;
                            })
                            .GroupBy(item => new
                            {
                                ResourceCategory = (item.Item2.ResourceCategory + "/" + item.Item2.ResourceSubcategory).TrimEnd('/'),
                                item.Item2.ResourceName,
                                item.Item2.ResourceGroup,
                                item.Item2.Resource,
                                OrganizarionName = item.Item1
                            })
                            .Select(itemGroup => new
                            {
                                ResourceCategory = isSystemLevelMode && organizationItemId == 0 ? itemGroup.Key.OrganizarionName : itemGroup.Key.ResourceCategory,
                                ResourceGroup = isSystemLevelMode && organizationItemId == 0 ? itemGroup.Key.ResourceCategory : itemGroup.Key.ResourceGroup,
                                Resource = isSystemLevelMode && organizationItemId == 0 ? itemGroup.Key.ResourceName : itemGroup.Key.Resource,
                                Value = (itemGroup.Sum(i => showPartnerCost ? i.Item2.ExternalCost : i.Item2.ExternalPrice))
                            })
                            .Where(r => resourceGroups.Length == 0 || Array.Exists(resourceGroups, g => r.ResourceGroup.Equals(g, StringComparison.OrdinalIgnoreCase)))
                            .Where(r => Math.Abs(r.Value) > 0)
                            .OrderBy(r => r.ResourceCategory)
                            .ToList();

                        // Values are converted from double to decimal for the chart items.
                        result.Items.AddRange(resourceCategories
                            .Select(r => new ResourcesItemChart(r.ResourceCategory, r.ResourceGroup, r.Resource, (decimal)r.Value)));
                    }

                    // Subscriptions are listed only for a single organization (id > 0) that has a
                    // non-empty Azure plan id. In every other case an empty array is returned.
                    var settings = _organizationController.Value.GetOrganizationO365Settings(organizationItemId);
                    result.Subscriptions = organizationItemId > 0 && !string.IsNullOrEmpty(settings.OrganizationAzureSettings?.AzurePlanId) ?
                        _azureSubscriptionsController.Value.GetCustomerAzurePlanSubscriptionsById(organizationItemId, settings.OrganizationAzureSettings.AzurePlanId) : Array.Empty<PartnerSubscription>();

                    // Merges the items of all packages by category. Each category carries the
                    // first non-empty resource group found, the total value and child items per
                    // resource, sorted by descending value. Top-level order follows first
                    // appearance of each category.
                    result.Items = result.Items
                        .GroupBy(x => x.ResourceCategory)
                        .Select(g => new ResourcesItemChart
                        {
                            ResourceCategory = g.Key,
                            ResourceGroup = g.FirstOrDefault(y => !string.IsNullOrEmpty(y.ResourceGroup))?.ResourceGroup ?? string.Empty,
                            Value = g.Sum(x => x.Value),
                            Items = g
                                .GroupBy(x => x.Resource)
                                .Select(x => new ResourcesItemChart
                                {
                                    Resource = x.Key,
                                    ResourceGroup = x.FirstOrDefault(y => !string.IsNullOrEmpty(y.ResourceGroup))?.ResourceGroup ?? string.Empty,
                                    Value = x.Sum(y => y.Value)
                                })
                                .OrderByDescending(x => x.Value)
                                .ToList()
                        })
                        .ToList();
                    return result;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }
        /// <summary>
        /// Returns one stacked dataset per organization with a non-zero cost, holding daily
        /// increments of ExternalCost for days 1 to endDay. All organizations of all packages are
        /// included, and every organization must share the currency.
        /// </summary>
        public PerDayStackData GetAzurePerDayPerOrganizationData(
            int billingYear, int billingMonth, int currentDay, bool onCollecting)
        {
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_BY_DAT_BY_ORG_DATA"))
            {
                try
                {
                    var result = new PerDayStackData();
                    var userId = _securityContext.User.EffectiveUserId;
                    var user = _userController.Value.GetUser(userId);
                    // Only Administrator and User roles may run this report. Others get business
                    // error -54.
                    if (user.Role != UserRole.Administrator && user.Role != UserRole.User)
                        throw BusinessErrorCodes.Exception(-54);
                    var azureBillingPeriodStartDay = _azureSubscriptionsController.Value
                        .GetAzureBillingPeriodStartDay(userId);
                    // endDay follows the same rule as in GetAzureBurnRateData.
                    var endDay = IsLastMonthDay(billingYear, billingMonth, currentDay)
                        ? currentDay
                        : currentDay - (azureBillingPeriodStartDay - 1);
                    var userPackages = _packageController.Value.GetMyPackages(userId);
                    if (userPackages.Count == 0)
                        return result;

                    // Organizations are sorted by name before going parallel. Without AsOrdered,
                    // the parallel Select does not guarantee that order in stackDataList.
                    var stackDataList = userPackages
                        .SelectMany(p => _organizationController.Value
                            .GetOrganizations(p.PackageId, true))
                        .OrderBy(o => o.Name)
                        .ToList()
                        .AsParallel()
                        .Select(organization =>
                        {
                            var orgSettings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                            if (!orgSettings.TenantId.HasValue || orgSettings.OrganizationAzureSettings?.AzurePlanId == null)
                                return null;

                            var partnerBillingProfile = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(organization
                                .PackageId);

                            if (string.IsNullOrEmpty(partnerBillingProfile.BillingCurrency))
                                return null;

                            var organizationCurrency = partnerBillingProfile.BillingCurrency;
                            var region = partnerBillingProfile.Country;
                            // The empty subscription list applies no subscription filter, and
                            // onCollecting forces recalculation of the group cache. Summaries are
                            // then reduced to one ExternalCost total per day.
                            var reports = GetOrganizationAzureConsumedReportsByDaysByGroups(userId, organization.Id, billingYear,
                                billingMonth,
                                1,
                                endDay,
                                organizationCurrency,
                                region,
                                onCollecting,
                                [])
                                .GroupBy(g => g.Day)
                                .Select(groups => new ConsumedReportSummarize
                                {
                                    Day = groups.Key,
                                    ExternalCost = groups.Sum(r => r.ExternalCost),
                                    BillingPeriodStartDate = (groups.Min(r => r.BillingPeriodStartDate))
                                })
                                .OrderBy(r => r.Day)
                                .ToList();

                            // Organizations whose total cost is at most 0.00009 are left out of
                            // the chart.
                            if (reports.Sum(consumedReport => consumedReport.ExternalCost) <= 0.00009)
                                return null;

                            var stack = new StackData { StackName = organization.Name };
                            DateTime? dateTime = null;
                            if (reports.Any())
                                dateTime = reports.First().BillingPeriodStartDate;

                            // One rounded value per day from 1 to endDay. Days without a summary
                            // add 0.
                            for (var day = 1; day <= endDay; day++)
                            {
                                var value = reports.Where(r => r.Day == day).Sum(r => r.ExternalCost);
                                value = Math.Round(value, 2);
                                stack.Data.Add(value);
                            }

                            return new
                            {
                                StackData = stack,
                                Currency = organizationCurrency,
                                BillingPeriodStartDate = dateTime
                            };
                        })
                        .Where(x => x != null)
                        .ToList();

                    if (stackDataList.Any())
                    {
                        var firstItem = stackDataList.First();
                        // The first dataset's billing start is used, or the 1st of the billing
                        // month when that organization had no summaries.
                        result.BillingPeriodStartDate = firstItem.BillingPeriodStartDate ?? new DateTime(billingYear, billingMonth, 1);
                        result.Currency = firstItem.Currency;

                        foreach (var item in stackDataList)
                        {
                            // A currency differing from the first dataset's aborts the whole
                            // chart, unlike the burn rate, which skips such organizations.
                            if (!string.IsNullOrEmpty(result.Currency) && result.Currency != item.Currency)
                                throw new BasePanelException("All Organizations should have the same Azure Currency (3)");
                            result.AddDataSet(item.StackData);
                        }
                    }
                    foreach (var dataSet in result.DataSets)
                    {
                        // Turns running totals into daily increments. The loop walks backwards so
                        // each subtraction uses the previous day's untouched total, and index 0
                        // stays as is. Example: [1, 3, 6] becomes [1, 2, 3].
                        for (var i = dataSet.Data.Count - 1; i > 0; i--)
                        {
                            dataSet.Data[i] -= dataSet.Data[i - 1];
                            dataSet.Data[i] = Math.Round(dataSet.Data[i], 4);
                        }
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }


        /// <summary>
        /// Returns one stacked dataset per "Category/Subcategory" with daily increments over the
        /// whole calendar month. isAdminReport selects ExternalCost instead of ExternalPrice and
        /// enables the role check. A non-zero organizationItemId limits the report to that
        /// organization.
        /// </summary>
        public PerDayStackData GetAzurePerDayPerResourceData(int organizationItemId, int billingYear,
        int billingMonth,
        int currentDay, bool isAdminReport, string[] resourceGroups, bool onCollecting, string[] subscriptions)
        {
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES",
                "GET_AZURE_BY_DAYS_BY_RESOURCES_DATA"))
            {
                try
                {
                    if (resourceGroups is null)
                        resourceGroups = Array.Empty<string>();

                    var result = new PerDayStackData();
                    // The chart's billing start is always the 1st of the billing month. It is not
                    // taken from the reports.
                    result.BillingPeriodStartDate = new DateTime(billingYear, billingMonth, 1);

                    var userId = _securityContext.User.EffectiveUserId;
                    if (isAdminReport)
                    {
                        var reportUser = _userController.Value.GetUser(userId);
                        // The role check applies only to admin reports. Only Administrator and
                        // User roles pass, others get business error -54.
                        if (reportUser.Role != UserRole.Administrator && reportUser.Role != UserRole.User)
                            throw BusinessErrorCodes.Exception(-54);
                    }

                    var azureBillingPeriodStartDay = _azureSubscriptionsController.Value
                        .GetAzureBillingPeriodStartDay(userId);
                    var endDay = IsLastMonthDay(billingYear, billingMonth, currentDay)
                        ? currentDay
                        : currentDay - (azureBillingPeriodStartDay - 1);
                    var userPackages = _packageController.Value.GetMyPackages(userId);
                    if (userPackages.Count == 0)
                        return result;
                    var user = _userController.Value.GetUser(userId);
                    // As in the burn rate, data is then looked up under the owner's id when the
                    // caller has an owner.
                    userId = user.OwnerId > 0 ? user.OwnerId : userId;
                    var consumedReportSummarizes = new List<ConsumedReportSummarize>();
                    string currency = null;
                    var isOrganizationPresent = false;
                    foreach (var userPackage in userPackages)
                    {
                        foreach (var organization in _organizationController.Value.GetOrganizations(userPackage.PackageId, true).OrderBy(o => o.Name))
                        {
                            if (organizationItemId == 0 || organization.Id == organizationItemId)
                            {
                                // The flag becomes true only when a specific organization was
                                // requested and found. It ends both loops after that organization,
                                // even if it is skipped by the continues below. In that case the
                                // inner loop goes on, but no other organization can match the id.
                                isOrganizationPresent = organizationItemId != 0;

                                var settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                                if (!settings.TenantId.HasValue || settings.OrganizationAzureSettings?.AzurePlanId == null)
                                    continue;
                                var partnerBillingProfile = _microsoftOnlineServicesController.Value
                                    .GetPartnerBillingProfileFromServiceSettings(organization.PackageId);
                                if (string.IsNullOrEmpty(partnerBillingProfile.BillingCurrency))
                                    continue;
                                // Mixed billing currencies abort the report. The first qualifying
                                // organization fixes the currency.
                                if (!string.IsNullOrEmpty(currency) && currency != partnerBillingProfile.BillingCurrency)
                                    throw new BasePanelException(
                                        "All Organizations should have the same Azure Currency (4)");
                                currency = partnerBillingProfile.BillingCurrency;
                                var region = partnerBillingProfile.Country;
                                var reports = GetOrganizationAzureConsumedReportsByDaysByResources(
                                    userId, organization.Id,
                                    billingYear,
                                    billingMonth,
                                    1,
                                    endDay,
                                    currency,
                                    region,
                                    onCollecting, subscriptions ?? []);
                                // Organizations whose cost or price total (per isAdminReport) is
                                // at most 0.00009 add nothing.
                                if (reports.Sum(r => isAdminReport ? r.ExternalCost : r.ExternalPrice) > 0.00009)
                                {
                                    consumedReportSummarizes.AddRange(reports);
                                }
                                if (isOrganizationPresent) break;
                            }
                        }

                        if (isOrganizationPresent)
                        {
                            break;
                        }
                    }

                    if (resourceGroups.Any())
                    {
                        // Case-insensitive filter. A summary is kept if its resource group equals
                        // any requested group.
                        consumedReportSummarizes = consumedReportSummarizes
                            .Where(r => resourceGroups.Any(g => r.ResourceGroup
                            .Equals(g, StringComparison.OrdinalIgnoreCase)))
                            .ToList();
                    }

                    // Categories are distinct and sorted. Each stack spans every day of the month,
                    // not just to endDay, so February 2024 gives 29 entries and days without
                    // summaries add 0.
                    foreach (var resourceCategory in consumedReportSummarizes.Select(r => r.ResourceCategory).Distinct().OrderBy(r => r).ToList())
                    {
                        var stack = new StackData { StackName = resourceCategory };
                        for (var day = 1; day <= DateTime.DaysInMonth(billingYear, billingMonth); day++)
                        {
                            var value = consumedReportSummarizes.Where(r => r.ResourceCategory == resourceCategory && r.Day == day)
                                .Sum(r => isAdminReport ? r.ExternalCost : r.ExternalPrice);
                            value = Math.Round(value, 2);
                            stack.Data.Add(value);
                        }
                        // Stacks whose daily values sum to zero are not added.
                        if (Math.Abs(stack.Data.Sum(d => d)) > 0)
                        {
                            result.AddDataSet(stack);
                        }
                    }

                    result.Currency = currency;
                    foreach (var dataSet in result.DataSets)
                    {
                        // Same backward differencing as the per-organization chart, turning
                        // running totals into daily increments.
                        for (var i = dataSet.Data.Count - 1; i > 0; i--)
                        {
                            dataSet.Data[i] -= dataSet.Data[i - 1];
                            dataSet.Data[i] = Math.Round(dataSet.Data[i], 4);
                        }
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }
        /// <summary>
        /// Finds the month's length by going to the 1st, adding a month and stepping back a day.
        /// Example: 2024-02-01 becomes 2024-03-01 and then 2024-02-29, so only day 29 returns true.
        /// </summary>
        private bool IsLastMonthDay(int year, int month, int day)
        {
            var daysInDateMonth = new DateTime(year, month, 1).
                AddMonths(1).
                AddDays(-1).
                Day;

            return day == daysInDateMonth;
        }
        /// <summary>
        /// Systemwide limit is element 3 of the ';'-separated AZURE_BILLING_POLICY list, or zero,
        /// capped by the package quota "Mos.AzureMaxSystemwideSpend". A quota of -1 leaves the
        /// setting alone. Example: setting 5000 and quota 3000 give 3000.
        /// </summary>
        private double GetSystemwideConsumptionLimit(int userId, PackageInfo userPackage)
        {
            double systemwideMaxBudget = _userController.Value.GetUserSettings(userId, UserSettings.AZURE_POLICY)
                .GetIntArrayElementOrZero(UserSettings.AZURE_BILLING_POLICY, ';', 3);
            var packageSystemLimit = _packageController.Value.GetPackageQuota(userPackage.PackageId, "Mos.AzureMaxSystemwideSpend").QuotaAllocatedValue;
            if (packageSystemLimit != -1)
                systemwideMaxBudget = Math.Min(systemwideMaxBudget, packageSystemLimit);
            return systemwideMaxBudget;
        }

        /// <summary>
        /// Returns per-day summaries grouped by resource group for days endDay down to startDay, so
        /// the list is ordered newest day first. It is empty when no rate card exists for the
        /// currency and region.
        /// </summary>
        private List<ConsumedReportSummarize> GetOrganizationAzureConsumedReportsByDaysByGroups(int userId,
            int organizationItemId,
            int billingYear,
            int billingMonth,
            int startDay,
            int endDay,
            string currency,
            string region,
            bool recalculatingReportRequired,
            string[] subscriptions)
        {
            var reportSummarizes = new List<ConsumedReportSummarize>();

            var organization = _organizationController.Value.GetOrganization(organizationItemId, false);
            // The margin percent comes from the organization's package quota and is passed to
            // report generation.
            var marginPercent = GetMarginPercent(organization);

            var azureBillingPeriodStartDay = _azureSubscriptionsController.Value
                .GetAzureBillingPeriodStartDay(userId);
            var rateCards = new List<RateCard>();
            ObjectUtils.FillCollectionFromDataSet(rateCards, _azureDataProvider.GetAzureRateCards());
            // Rate cards are matched on exact currency and region strings. The first match is
            // used.
            var rateCard = rateCards.FirstOrDefault(r => r.Currency == currency && r.Region == region);

            if (rateCard is null)
                return reportSummarizes;

            // Checking the cache, recalculating and updating it run in one RepeatableRead unit of
            // work. Any exception rolls it back and is rethrown to the caller.
            using (var uow = new UnitOfWork(_azureDataProvider.ConnectionString, IsolationLevel.RepeatableRead))
            {
                try
                {
                    // Recalculation is forced by the caller's flag or starts when no cache exists
                    // for this month up to endDay.
                    var mustRecalculate = recalculatingReportRequired ||
                        !_azureDataProvider.CheckConsumedReportSummarizeCacheExisting(organizationItemId,
                            billingYear, billingMonth,
                            endDay, uow);

                    // Days run newest first so that recalculation can stop at the first day that
                    // agrees with the cache. The older days are then read from the cache.
                    for (var i = endDay; i >= startDay; i--)
                    {
                        List<ConsumedReportSummarize> consumedReportSummarizes;

                        if (mustRecalculate)
                        {
                            consumedReportSummarizes = CalculateConsumedReportSummarizes(userId, organizationItemId, billingYear, billingMonth, rateCard,
                                azureBillingPeriodStartDay, i, marginPercent, subscriptions ?? Array.Empty<string>());

                            var cache = _azureDataProvider.GetConsumedReportSummarizeCache(userId,
                                organizationItemId,
                                billingYear, billingMonth, i);
                            // A day's fresh result replaces the cache only when its total price
                            // differs from the cached total by more than 0.0009. Example: cached
                            // 12.3400 and fresh 12.3405 differ by 0.0005, so the cache is kept.
                            if (Math.Abs(consumedReportSummarizes.Sum(r => r.ExternalPrice) - cache.Sum(r => r.ExternalPrice)) > 0.00090)
                            {
                                _azureDataProvider.UpdateConsumedReportSummarizeCache(
                                    consumedReportSummarizes, uow, recalculatingReportRequired);
                            }
                            else
                            {
                                // From the next, older day on, the cache is read instead of
                                // recalculating. This day still returns the freshly computed list.
                                mustRecalculate = false; //digits after comma are no relevant
                            }
                        }
                        else
                        {
                            consumedReportSummarizes = _azureDataProvider
                                .GetConsumedReportSummarizeCache(userId, organizationItemId,
                                    billingYear, billingMonth, i);
                        }

                        // Fresh or cached, each day's summaries are added in descending day order.
                        // Callers regroup and sort by day.
                        reportSummarizes.AddRange(consumedReportSummarizes);
                    }
                    uow.Commit();
                }
                catch (Exception)
                {
                    uow.Rollback();
                    throw;
                }
            }


            return reportSummarizes;
        }

        /// <summary>
        /// Builds one day's consumed report with the given rate card and margin, drops items
        /// outside the requested subscriptions, and groups it by resource group. An empty
        /// subscriptions array keeps everything.
        /// </summary>
        private List<ConsumedReportSummarize> CalculateConsumedReportSummarizes(int userId, int organizationItemId, int billingYear, int billingMonth, RateCard rateCard,
            int azureBillingPeriodStartDay, int i, int marginPercent, string[] subscriptions)
        {
            var consumedReport = _azureDataProvider
                 .GetOrganizationAzureConsumedReport(_systemController,
                     organizationItemId, rateCard.Id, billingYear,
                     billingMonth,
                     azureBillingPeriodStartDay, i, marginPercent, _organizationController.Value.GetOrganizationO365Settings(organizationItemId));

            consumedReport.ReportItems = consumedReport.ReportItems
                .Where(r => subscriptions.Length == 0 || Array.Exists(subscriptions, rc => r.SubscriptionId.Equals(rc, StringComparison.OrdinalIgnoreCase)))
                .ToList();

            return GroupByResourceGroup(consumedReport, userId, organizationItemId, billingYear, billingMonth,
                i);
        }

        /// <summary>
        /// Groups one day's report items by resource group, ignoring case. Each group is stamped
        /// with the user, organization, billing month and the day i.
        /// </summary>
        private List<ConsumedReportSummarize> GroupByResourceGroup(ConsumedReport report, int userId, int organizationItemId, int billingYear,
            int billingMonth, int i)
        {
            return report.ReportItems
                .GroupBy(item => new
                {
                    ResourceGroup = item.ResourceGroup.ToLower()
                })
                .Select(items => new ConsumedReportSummarize
                {
                    BillingPeriodStartDate = report.BillingPeriodStartDate,
                    ExternalCost = items.Sum(r => r.ExternalCost),
                    ExternalPrice = items.Sum(r => r.ExternalPrice),
                    Margin = items.Sum(r => r.Margin),
                    UserId = userId,
                    OrganizationItemId = organizationItemId,
                    ResourceGroup = items.Min(r => r.ResourceGroup),
                    BillingMonth = billingMonth,
                    BillingYear = billingYear,
                    Day = i
                })
                .ToList();
        }

        /// <summary>
        /// Reads the package's "Mos.AzureMarginPercent" quota as an integer. int.Parse throws if
        /// its text is not a whole number.
        /// </summary>
        private int GetMarginPercent(Organization organization)
        {
            var marginQuota = _packageController.Value.GetPackageQuotaWithoutRefreshLicense(organization.PackageId, "Mos.AzureMarginPercent");
            return int.Parse(marginQuota.QuotaAllocatedValue.ToString());
        }

        /// <summary>
        /// Adds value and margin at each index. The margin list must be at least as long as the
        /// values, which holds when both are filled in the same loop.
        /// </summary>
        private IEnumerable<double> GetExtCostMarginsValues(BurnRateData burnRateData)
        {
            var list = new List<double>();
            for (var i = 0; i < burnRateData.MonthToDateValues.Count; i++)
            {
                list.Add(burnRateData.MonthToDateValues[i] + burnRateData.MonthToDateMargins[i]);
            }

            return list;
        }
        /// <summary>
        /// Same pairing for the forecast lists. It relies on the margin forecast having at least as
        /// many points as the value forecast.
        /// </summary>
        private IEnumerable<double> GetForecastExtCostMarginsValues(BurnRateData burnRateData)
        {
            var list = new List<double>();
            for (var i = 0; i < burnRateData.ForecastValues.Count; i++)
            {
                list.Add(burnRateData.ForecastValues[i] + burnRateData.ForecastMargins[i]);
            }

            return list;
        }
        /// <summary>
        /// Collects one report per qualifying organization, or only for the given id when not null.
        /// Organizations without tenant, plan, currency or rate card are skipped.
        /// </summary>
        private List<ConsumedReport> GetReportsForAllOrganizationsOrOne(int? organizationItemIdForOneResult, int billingYear, int billingMonth, int currentDay,
            List<Organization> organizations, int userId)
        {
            var reports = new List<ConsumedReport>();
            foreach (var organization in organizations)
            {
                if (organizationItemIdForOneResult.HasValue && organization.Id != organizationItemIdForOneResult.Value) continue;
                var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                if (!organizationSettings.TenantId.HasValue || organizationSettings.OrganizationAzureSettings?.AzurePlanId == null)
                    continue;
                var partnerBillingProfile = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(organization.PackageId);
                if (string.IsNullOrEmpty(partnerBillingProfile.BillingCurrency))
                    continue;

                var currency = partnerBillingProfile.BillingCurrency;
                var region = partnerBillingProfile.Country;
                // The currency is compared with the first collected report only. The first
                // organization that produced a report fixes the currency for the rest.
                if (reports.Any() && reports[0].Currency != currency)
                    throw new BasePanelException(
                        "All Organizations should have the same Azure Currency (2)");
                var report = GetAzureConsumedReportOnDay(userId, organization.Id, billingYear, billingMonth,
                    currentDay, currency, region);
                if (report is not null)
                    reports.Add(report);
            }

            return reports;
        }
        /// <summary>
        /// Generates a single day's report directly, without the daily cache, and tags it with the
        /// organization's display name and currency. It returns null when no rate card matches
        /// currency and region.
        /// </summary>
        private ConsumedReport GetAzureConsumedReportOnDay(int userId, int organizationItemId, int billingYear,
            int billingMonth, int dayOfMonth, string currency, string region)
        {
            var organization = _organizationController.Value.GetOrganization(organizationItemId, false);
            var marginQuota = _packageController.Value.GetPackageQuotaWithoutRefreshLicense(organization.PackageId, "Mos.AzureMarginPercent");
            // The margin quota text is parsed with the invariant culture here. A non-integer value
            // throws.
            var marginPercent = int.Parse(marginQuota.QuotaAllocatedValue.ToString(), CultureInfo.InvariantCulture);
            var azureBillingPeriodStartDay = _azureSubscriptionsController.Value
                .GetAzureBillingPeriodStartDay(userId);
            var rateCards = new List<RateCard>();
            ObjectUtils.FillCollectionFromDataSet(rateCards, _azureDataProvider.GetAzureRateCards());
            var rateCard = rateCards.Find(r => r.Currency == currency && r.Region == region);
            if (rateCard is not null)
            {
                var report = _azureDataProvider.GetOrganizationAzureConsumedReport(_systemController,
                    organizationItemId, rateCard.Id, billingYear, billingMonth,
                    azureBillingPeriodStartDay, dayOfMonth, marginPercent, _organizationController.Value.GetOrganizationO365Settings(organizationItemId));
                report.OrganizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id);
                report.Currency = currency;
                return report;
            }

            return null;
        }

        /// <summary>
        /// Same cache-or-recalculate walk as GetOrganizationAzureConsumedReportsByDaysByGroups, but
        /// grouped by category and resource group and kept in the separate by-resources cache.
        /// onCollecting forces recalculation. The result is empty when no rate card matches.
        /// </summary>
        private List<ConsumedReportSummarize> GetOrganizationAzureConsumedReportsByDaysByResources(int userId,
            int organizationItemId,
            int billingYear,
            int billingMonth,
            int startDay,
            int endDay,
            string currency,
            string region
                , bool onCollecting,
            string[] subscriptions)
        {
            var reportSummarizes = new List<ConsumedReportSummarize>();

            var organization = _organizationController.Value.GetOrganization(organizationItemId, false);
            var marginQuota = _packageController.Value.GetPackageQuotaWithoutRefreshLicense(organization.PackageId, "Mos.AzureMarginPercent");
            var marginPercent = int.Parse(marginQuota.QuotaAllocatedValue.ToString());
            var azureBillingPeriodStartDay = _azureSubscriptionsController.Value
                .GetAzureBillingPeriodStartDay(userId);
            var rateCards = new List<RateCard>();
            ObjectUtils.FillCollectionFromDataSet(rateCards, _azureDataProvider.GetAzureRateCards());
            var rateCard = rateCards.Find(r => r.Currency == currency && r.Region == region);
            if (rateCard is not null)
            {
                // Any exception inside this unit of work is rolled back and rethrown.
                using (var uow = new UnitOfWork(_azureDataProvider.ConnectionString, IsolationLevel.RepeatableRead))
                {
                    try
                    {
                        // Recalculation starts when forced or when no by-resources cache exists
                        // for the month up to endDay.
                        var mustRecalculate = onCollecting ||
                            !_azureDataProvider.CheckConsumedReportByResourcesSummarizeCacheExisting(organizationItemId,
                            billingYear, billingMonth,
                            endDay, uow);

                        // Newest day first, so the first day that matches its cache stops
                        // recalculation for all older days.
                        for (var i = endDay; i >= startDay; i--)
                        {
                            List<ConsumedReportSummarize> consumedReportSummarizes;

                            if (mustRecalculate)
                            {
                                var consumedReport = _azureDataProvider
                                    .GetOrganizationAzureConsumedReport(_systemController,
                                        organizationItemId, rateCard.Id, billingYear,
                                        billingMonth,
                                        azureBillingPeriodStartDay, i, marginPercent, _organizationController.Value.GetOrganizationO365Settings(organizationItemId));


                                // An empty subscriptions array keeps all items. Otherwise matching
                                // is case-insensitive on the subscription id.
                                consumedReport.ReportItems = consumedReport.ReportItems
                                    .Where(item => subscriptions.Length == 0 || Array.Exists(subscriptions, s => item.SubscriptionId.Equals(s, StringComparison.OrdinalIgnoreCase)))
                                    .ToList();

                                consumedReportSummarizes = GroupReportByCategoryAndResourceGroup(consumedReport, userId,
                                    organizationItemId,
                                    billingYear, billingMonth, i);

                                var cache = _azureDataProvider
                                    .GetConsumedReportByResourcesSummarizeCache(userId, organizationItemId,
                                        billingYear, billingMonth, i);
                                // The cache is rewritten only when the total price moves by more
                                // than 0.0009. Otherwise later, older days are read from the
                                // cache.
                                if (Math.Abs(consumedReportSummarizes.Sum(item => item.ExternalPrice) -
                                             cache.Sum(item => item.ExternalPrice)) > 0.00090)
                                {
                                    _azureDataProvider.UpdateConsumedReportByResourcesSummarizeCache(
                                        consumedReportSummarizes, uow, onCollecting);
                                }
                                else
                                {
                                    mustRecalculate = false; //digits after comma are no relevant
                                }
                            }
                            else
                            {
                                consumedReportSummarizes = _azureDataProvider
                                    .GetConsumedReportByResourcesSummarizeCache(userId, organizationItemId,
                                        billingYear, billingMonth, i);
                            }


                            reportSummarizes.AddRange(consumedReportSummarizes);
                        }
                        uow.Commit();
                    }
                    catch (Exception)
                    {
                        uow.Rollback();
                        throw;
                    }
                }
            }

            return reportSummarizes;
        }

        /// <summary>
        /// Groups one day's items by "Category/Subcategory" and case-insensitive resource group.
        /// The key is not trimmed, so "Storage" with an empty subcategory becomes "Storage/". The
        /// group name is the smallest original spelling.
        /// </summary>
        private List<ConsumedReportSummarize> GroupReportByCategoryAndResourceGroup(ConsumedReport consumedReport, int userId, int organizationItemId, int billingYear,
            int billingMonth, int i)
        {
            return consumedReport.ReportItems
                .GroupBy(item => new
                {
                    ResourceCategory = item.ResourceCategory + "/" + item.ResourceSubcategory,
                    ResourceGroup = item.ResourceGroup.ToLower()
                })
                .Select(items => new ConsumedReportSummarize
                {
                    BillingPeriodStartDate = consumedReport.BillingPeriodStartDate,
                    ExternalCost = items.Sum(r => r.ExternalCost),
                    ExternalPrice = items.Sum(r => r.ExternalPrice),
                    Margin = items.Sum(r => r.Margin),
                    UserId = userId,
                    OrganizationItemId = organizationItemId,
                    ResourceCategory = items.Key.ResourceCategory,
                    ResourceGroup = items.Min(r => r.ResourceGroup),
                    BillingMonth = billingMonth,
                    BillingYear = billingYear,
                    Day = i
                })
                .ToList();
        }

    }
}
