/*
 * Builds chart data for Azure consumption across the organizations reachable from the current
 * user's packages: a burn-rate series with forecasts, a cost-by-resource breakdown, and per-day
 * stacked series by organization or by resource category. Each public method runs inside a
 * TaskManager task and walks packages and their organizations. It keeps only organizations with a
 * tenant, an Azure subscription and a billing currency, and throws when currencies differ. The
 * burn-rate and per-day methods get daily figures from two cache-aware loaders, which walk
 * backwards from the last requested day inside one RepeatableRead unit of work. The
 * cost-by-resource method instead asks the provider for a single day's report directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;
using TalleRex.EnterpriseServer.Data;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using System.Data;
using TalleRex.Providers;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Holds no fields, so each call recomputes its chart from the controllers and
    /// AzureDataProvider and shares no state with other calls.
    /// </summary>
    public static class AzureChartsController
    {
        /// <summary>
        /// Returns daily month-to-date values and margins for one organization, or for all
        /// organizations in all of the user's packages when organizationItemId is 0. The result
        /// also carries forecasts, budget, currency and the systemwide limit. With no packages an
        /// empty BurnRateData comes back. isSystemLevelMode picks ExternalCost instead of
        /// ExternalPrice for the values. A non-empty resourceGroups keeps only matching groups,
        /// compared without case. onCollecting starts the loader in recompute mode instead of
        /// trusting the cache.
        /// </summary>
        public static BurnRateData GetAzureBurnRateData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups, bool onCollecting)
        {
            // The task is closed in the finally block whether the method returns or throws. Errors
            // first go to TaskManager.WriteError, and the exception it returns is the one thrown.
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_BURNRATE_DATA");
            try
            {
                // A null filter becomes an empty array, so the later resourceGroups.Any() check
                // needs no null test.
                resourceGroups = resourceGroups ?? new string[0];
                var service = new AzureConsumptionForecastLine();
                var burnRateData = new BurnRateData();
                var userId = SecurityContext.User.EffectiveUserId;
                // Read with the effective user id before that id is swapped for the owner id
                // below; it shifts the day index and is passed to both forecasts.
                var azureBillingPeriodStartDay = AzureSubscriptionsController.GetAzureBillingPeriodStartDay(userId);
                // The default budget is what GetIntArrayElementOrZero yields for the
                // AzureBillingPolicy setting with separator ';' and index 1. It is used for
                // organizations whose Budget is null.
                var defaultBudget = UserController.GetUserSettings(userId, "AzurePolicy")
                    .GetIntArrayElementOrZero("AzureBillingPolicy", ';', 1);
                // Turns the calendar day into a day count within the billing period. Example: with
                // a period start day of 5 and currentDay 20, the result is 20 - (5 - 1) = 16. On
                // the month's last day currentDay is used unchanged, so the 30th of a 30-day month
                // gives 30. With a start day of 1 both branches agree.
                var currentDayOnBillingPeriod = IsLastMonthDay(billingYear, billingMonth, currentDay)
                    ? currentDay
                    : currentDay - (azureBillingPeriodStartDay - 1);

                // Everything below depends on having at least one package; with none, the default
                // BurnRateData is returned.
                var myPackages = PackageController.GetMyPackages(userId);
                if (myPackages.Any())
                {
                    List<ConsumedReportSummarize> reports = new List<ConsumedReportSummarize>();
                    string billingCurrency = null;
                    double totalBudget = 0.0;
                    // Only the first package's quota caps the systemwide limit, and the policy
                    // setting is read for the effective user.
                    var systemwideLimit = GetSystemwideConsumptionLimit(userId, myPackages[0]);
                    var orgFound = false;

                    var adminUser = UserController.GetUser(userId);
                    // From here on the owner's id (when OwnerId > 0) is passed to the report
                    // loader. The values read above stay based on the effective user.
                    userId = adminUser.OwnerId > 0 ? adminUser.OwnerId : userId;

                    // When a specific organization is requested, reaching it ends both loops. With
                    // organizationItemId 0, orgFound stays false and every organization of every
                    // package is visited.
                    foreach (var resellerPackage in myPackages)
                    {
                        var organizations = OrganizationController.GetOrganizations(resellerPackage.PackageId, recursive: true);
                        foreach (var org in organizations)
                        {
                            if (organizationItemId == 0 || org.Id == organizationItemId)
                            {
                                var orgSettings = OrganizationController.GetOrganizationO365Settings(org.Id);
                                // Organizations without a tenant id or an Azure subscription id
                                // add neither reports nor budget.
                                if (orgSettings.TenantId != null && orgSettings.OrganizationAzureSettings?.SubscriptionId != null)
                                {
                                    var billingProfile = MicrosoftOnlineServicesController
                                    .GetPartnerBillingProfileFromServiceSettings(org.PackageId);
                                    if (!string.IsNullOrEmpty(billingProfile.BillingCurrency))
                                    {
                                        // The first non-empty currency becomes the reference; any
                                        // later organization with a different one aborts the whole
                                        // call.
                                        if (!String.IsNullOrEmpty(billingCurrency) && billingCurrency != billingProfile.BillingCurrency)
                                        {
                                            throw new Exception("All Organizations should have the same Azure Currency (1)");
                                        }

                                        billingCurrency = billingProfile.BillingCurrency;
                                        // The budget is summed over every included organization,
                                        // each with its own Budget or, if that is null, the policy
                                        // default.
                                        totalBudget += orgSettings.OrganizationAzureSettings.Budget ?? defaultBudget;

                                        var region = billingProfile.Country;
                                        // Asks for days 1 through currentDayOnBillingPeriod. Rows
                                        // come back per day and per resource group in descending
                                        // day order, so they are regrouped below.
                                        var orgReports = GetOrganizationAzureConsumedReportsByDaysByGroups(userId, org.Id, billingYear, billingMonth,
                                            1, currentDayOnBillingPeriod, billingCurrency, region, onCollecting);
                                        reports.AddRange(orgReports);
                                    }
                                }

                                // Set even when the requested organization lacks Azure settings or
                                // a currency, so reaching it ends the search either way.
                                orgFound = organizationItemId != 0;
                            }

                            if (orgFound) break;
                        }

                        if (orgFound) break;
                    }

                    // Filtering runs on per-resource-group rows before they are merged by day, so
                    // the daily totals contain only the selected groups.
                    if (resourceGroups.Any())
                    {
                        reports = reports.Where(r => resourceGroups.Any(g => r.ResourceGroup.Equals(g, StringComparison.OrdinalIgnoreCase)))
                            .ToList();
                    }

                    // Merges rows from all organizations and groups into one row per day, summing
                    // cost, price and margin and keeping the earliest BillingPeriodStartDate.
                    // Sorting by day makes FirstOrDefault below return the lowest day.
                    reports = reports.GroupBy(item => item.Day)
                        .Select(groups => new ConsumedReportSummarize
                        {
                            Day = groups.Key,
                            ExternalCost = groups.Sum(r => r.ExternalCost),
                            ExternalPrice = groups.Sum(r => r.ExternalPrice),
                            Margin = groups.Sum(r => r.Margin),
                            BillingPeriodStartDate = groups.Min(r => r.BillingPeriodStartDate)
                        })
                        .OrderBy(r => r.Day).ToList();

                    // Adds exactly one entry per billing-period day; a day with no row uses a new
                    // ConsumedReportSummarize. Values are rounded to 2 decimals, margins are left
                    // unrounded.
                    for (var day = 1; day <= currentDayOnBillingPeriod; day++)
                    {
                        var report = reports.FirstOrDefault(r => r.Day == day) ?? new ConsumedReportSummarize();
                        var externalCost = isSystemLevelMode ? report.ExternalCost : report.ExternalPrice;
                        externalCost = Math.Round(externalCost, 2);
                        var margin = report.Margin;
                        burnRateData.MonthToDateValues.Add(externalCost);
                        burnRateData.MonthToDateMargins.Add(margin);
                    }
                    // With no rows at all, BillingPeriodStartDate keeps whatever BurnRateData was
                    // created with.
                    var rep = reports.FirstOrDefault();
                    if (rep != null)
                    {
                        burnRateData.BillingPeriodStartDate = rep.BillingPeriodStartDate;
                    }

                    burnRateData.Currency = billingCurrency;
                    burnRateData.Budget = totalBudget;
                    burnRateData.SystemwideLimit = systemwideLimit;

                    // the costs of the first day = 0
                    burnRateData.MonthToDateValues.Insert(0, 0.0D);
                    // Both lists get the leading zero so they keep equal length, which
                    // GetExtCostMarginsValues relies on when it indexes them together. With 16
                    // period days each list holds 17 entries.
                    burnRateData.MonthToDateMargins.Insert(0, 0.0D);
                    // Values and margins are forecast separately, from the same billing period
                    // start and from the zero-prefixed arrays.
                    burnRateData.ForecastValues = service.GetForecastData(billingYear, billingMonth, azureBillingPeriodStartDay,
                        burnRateData.MonthToDateValues.ToArray()).ToList();
                    burnRateData.ForecastMargins = service.GetForecastData(billingYear, billingMonth, azureBillingPeriodStartDay,
                        burnRateData.MonthToDateMargins.ToArray()).ToList();
                    
                    // Must follow the forecast assignments, since the second helper reads
                    // ForecastValues and ForecastMargins.
                    burnRateData.ExtCostMargins.AddRange(GetExtCostMarginsValues(burnRateData));
                    burnRateData.ForecastExtCostMargins.AddRange(GetForecastExtCostMarginsValues(burnRateData));
                }

                return burnRateData;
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
        /// Finds the month's last day by taking the 1st, adding one month and stepping back a day.
        /// A 30-day month gives 30, and February in a leap year gives 29. An invalid month throws
        /// from the DateTime constructor.
        /// </summary>
        private static bool IsLastMonthDay(int year, int month, int day)
        {
            var dateTime = new DateTime(year, month, 1);
            dateTime = dateTime.AddMonths(1);
            var lastDate = dateTime.AddDays(-1);
            return day == lastDate.Day;
        }

        /// <summary>
        /// Caps the policy value that GetIntArrayElementOrZero returns for index 3 with the package
        /// quota Mos.AzureMaxSystemwideSpend; a quota of -1 means no cap. Example: policy 500 and
        /// quota 300 give 300, while quota -1 gives 500.
        /// </summary>
        private static double GetSystemwideConsumptionLimit(int userId, PackageInfo userPackage)
        {
            var billingPolicy = UserController.GetUserSettings(userId, "AzurePolicy");
            var systemwideConsumptionLimit = billingPolicy.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 3);
            var limit = PackageController.GetPackageQuota(userPackage.PackageId, "Mos.AzureMaxSystemwideSpend").QuotaAllocatedValue;
            if (limit != -1)
            {
                return Math.Min(systemwideConsumptionLimit, limit);
            }
            else
            {
                return systemwideConsumptionLimit;
            }
        }

        /// <summary>
        /// Returns per-day, per-resource-group summaries for one organization, walking from endDay
        /// down to startDay. With no rate card for the currency and region it returns an empty list
        /// and opens no unit of work. The cache check and cache updates take one RepeatableRead
        /// unit of work. It is committed once after every day and rolled back, with the exception
        /// rethrown, if any step fails.
        /// </summary>
        private static List<ConsumedReportSummarize> GetOrganizationAzureConsumedReportsByDaysByGroups(
            int userId, int organizationItemId, int billingYear, int billingMonth, int startDay, int endDay,
            string currency, string region, bool onCollecting)
        {
            var resultReports = new List<ConsumedReportSummarize>();
            var marginPercent = GetMarginPercent(OrganizationController.GetOrganization(organizationItemId));
            var azureBillingPeriodStartDay = AzureSubscriptionsController.GetAzureBillingPeriodStartDay(userId);

            var rateCards = new List<RateCard>();
            // Rate cards are loaded and filtered in memory on each call; the first card with
            // matching Currency and Region is used.
            var rateCardsDataSet = Singleton<AzureDataProvider>.Inst.GetAzureRateCards();
            ObjectUtils.FillCollectionFromDataSet(rateCards, rateCardsDataSet);
            var rateCard = rateCards.FirstOrDefault(r => r.Currency == currency && r.Region == region);
            if (rateCard != null)
            {
                using (var unitOfWork = new UnitOfWork(isolationLevel: IsolationLevel.RepeatableRead))
                {
                    try
                    {
                        // Recomputing starts when collecting, or when no cache exists for endDay,
                        // and stays on while fresh days differ from the cache.
                        bool isNeededRecalculation = onCollecting ||
                            !Singleton<AzureDataProvider>.Inst.CheckConsumedReportSummarizeCacheExisting(organizationItemId, billingYear, billingMonth, endDay, unitOfWork);
                        for (var day = endDay; day >= startDay; day--)
                        {
                            List<ConsumedReportSummarize> dayAzureReports;
                            if (isNeededRecalculation)
                            {
                                dayAzureReports = CalculateConsumedReportSummarizes(userId, organizationItemId, billingYear, billingMonth, rateCard, azureBillingPeriodStartDay, day, marginPercent);
                                var cachedReport = Singleton<AzureDataProvider>.Inst.GetConsumedReportSummarizeCache(userId, organizationItemId, billingYear, billingMonth, day);
                                // A total-price difference above 0.0009 rewrites that day's cache.
                                // Otherwise the fresh rows still serve as this day's result, and
                                // the cleared flag makes every earlier day come from the cache.
                                // Example: fresh 12.3456 against cached 12.3450 differs by 0.0006,
                                // so the cache is left as is.
                                if (Math.Abs(dayAzureReports.Sum(r => r.ExternalPrice) - cachedReport.Sum(r => r.ExternalPrice)) > 0.0009)
                                {
                                    Singleton<AzureDataProvider>.Inst.UpdateConsumedReportSummarizeCache(dayAzureReports, unitOfWork, onCollecting);
                                }
                                else
                                {
                                    isNeededRecalculation = false;
                                }
                            }
                            else
                            {
                                dayAzureReports = Singleton<AzureDataProvider>.Inst.GetConsumedReportSummarizeCache(userId, organizationItemId, billingYear, billingMonth, day);
                            }
                            resultReports.AddRange(dayAzureReports);
                        }

                        // Committing only after the whole day range means a failure on any day
                        // rolls back every cache update of this call.
                        unitOfWork.Commit();
                    }
                    catch (Exception)
                    {
                        unitOfWork.Rollback();
                        throw;
                    }
                }
            }

            return resultReports;
        }

        /// <summary>
        /// Fetches one day's consumed report priced with the given rate card and margin, then
        /// splits it by resource group. i is both the day passed to the provider and the Day stored
        /// on each row.
        /// </summary>
        private static List<ConsumedReportSummarize> CalculateConsumedReportSummarizes(int userId, int organizationItemId, int billingYear, int billingMonth, RateCard rateCard, int azureBillingPeriodStartDay, int i, int marginPercent)
        {
            return Singleton<AzureDataProvider>.Inst.GetOrganizationAzureConsumedReport(organizationItemId,
                                                                    rateCard.Id, billingYear, billingMonth,
                                                                    azureBillingPeriodStartDay, i, marginPercent).GroupByResourceGroup(userId, organizationItemId, billingYear, billingMonth, i);
        }

        /// <summary>
        /// Groups items by lowercased resource group, so 'Web' and 'WEB' become one row; the stored
        /// ResourceGroup is one of the original spellings, picked with Min. Each row carries summed
        /// cost, price and margin plus the user, organization, year, month and day it belongs to.
        /// </summary>
        private static List<ConsumedReportSummarize> GroupByResourceGroup(this ConsumedReport report, int userId, int organizationItemId, int billingYear, int billingMonth, int i)
        {
            return report.ReportItems.GroupBy(item => new { ResourceGroup = item.ResourceGroup.ToLower() })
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
                }).ToList();
        }

        /// <summary>
        /// The Mos.AzureMarginPercent quota is read without a license refresh and converted through
        /// its string form with int.Parse. A value that is not a plain integer throws.
        /// </summary>
        private static int GetMarginPercent(Providers.HostedSolution.Organization organization)
        {
            return int.Parse(PackageController.GetPackageQuotaWithoutRefreshLicense(organization.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue.ToString());
        }

        /// <summary>
        /// Adds value and margin index by index. MonthToDateMargins must be at least as long as
        /// MonthToDateValues, which holds because both get one entry per day plus the leading zero.
        /// </summary>
        private static IEnumerable<double> GetExtCostMarginsValues(BurnRateData burnRateData)
        {
            var extCostMarginValues = new List<double>();

            for (var monthToDateValuesIndex = 0; monthToDateValuesIndex < burnRateData.MonthToDateValues.Count; monthToDateValuesIndex++)
            {
                extCostMarginValues.Add(burnRateData.MonthToDateValues[monthToDateValuesIndex] + burnRateData.MonthToDateMargins[monthToDateValuesIndex]);
            }

            return extCostMarginValues;
        }

        /// <summary>
        /// Pairs the forecast lists the same way; ForecastMargins needs at least as many entries as
        /// ForecastValues, or indexing throws.
        /// </summary>
        private static IEnumerable<double> GetForecastExtCostMarginsValues(BurnRateData burnRateData)
        {
            var forecastExtCostMarginValues = new List<double>();

            for (var forecastValuesIndex = 0; forecastValuesIndex < burnRateData.ForecastValues.Count; forecastValuesIndex++)
            {
                forecastExtCostMarginValues.Add(burnRateData.ForecastValues[forecastValuesIndex] + burnRateData.ForecastMargins[forecastValuesIndex]);
            }

            return forecastExtCostMarginValues;
        }

        /// <summary>
        /// Builds a flat list of chart items, one value per resource, from a single day's report
        /// for the selected organization or all of them. isSystemLevelMode uses ExternalCost,
        /// otherwise ExternalPrice. In system-level mode with organizationItemId 0, labels move one
        /// level up: organization becomes category, category path becomes group, resource name
        /// becomes resource. It keeps the effective user id and passes currentDay to the provider
        /// unadjusted.
        /// </summary>
        public static AzureResourcesDataChart GetAzureCostByResourcesData(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory,
            string resourceGroup, bool isSystemLevelMode, string[] resourceGroups)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_COST_BY_RESOURCES_DATA");
            try
            {
                // A null filter becomes an empty array, which the Length check below treats as no
                // filter.
                resourceGroups = resourceGroups ?? new string[0];
                var resourceCostChart = new AzureResourcesDataChart
                {
                    SelectedResourceCategory = resourceCategory,
                    SelectedResourceGroup = resourceGroup
                };
                var userId = SecurityContext.User.EffectiveUserId;
                var myPackages = PackageController.GetMyPackages(userId);
                foreach (var resellerPackage in myPackages)
                {
                    var organizations = OrganizationController.GetOrganizations(resellerPackage.PackageId, recursive: true);
                    // Runs once per package: each package's items are appended to Items, while
                    // each package that has reports overwrites start date and currency.
                    var azureConsumedReports = GetReportsForAllOrganizationsOrOne(organizationItemId != 0
                        ? (int?)organizationItemId : null, billingYear, billingMonth, currentDay, organizations, userId);
                    
                    // Start date and currency come from the first report returned for this
                    // package.
                    if (azureConsumedReports.Any())
                    {
                        resourceCostChart.BillingPeriodStartUtc = azureConsumedReports.First().BillingPeriodStartDate;
                        resourceCostChart.Dimension = azureConsumedReports.First().Currency;

                        // Groups items by category path, resource name, resource group, resource
                        // and organization. The path drops a trailing slash, so an empty
                        // subcategory yields 'Compute' rather than 'Compute/'. The group filter
                        // sees the ResourceGroup after the label shift, so in system-level
                        // all-organization mode it matches the category path. Values of zero or
                        // less are dropped and the rest are ordered by category.
                        var resourceCosts = azureConsumedReports
                            .Aggregate(new List<Tuple<string, ConsumedReportItem>>(), (list, report) => {
                                // The seed list is mutated and returned at each step, collecting
                                // (organization name, item) pairs from every report.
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
                                ResourceCategory = (isSystemLevelMode && organizationItemId == 0 ? itemGroup.Key.OrganizarionName : itemGroup.Key.ResourceCategory),
                                ResourceGroup = (isSystemLevelMode && organizationItemId == 0 ? itemGroup.Key.ResourceCategory : itemGroup.Key.ResourceGroup),
                                Resource = (isSystemLevelMode && organizationItemId == 0 ? itemGroup.Key.ResourceName : itemGroup.Key.Resource),
                                Value = itemGroup.Sum(i => isSystemLevelMode ? i.Item2.ExternalCost : i.Item2.ExternalPrice)
                            }).Where(r => resourceGroups.Length == 0 || resourceGroups.Any(rc => r.ResourceGroup.Equals(rc, StringComparison.OrdinalIgnoreCase)))
                            .OrderBy(r => r.ResourceCategory).Where(r => r.Value > 0).ToList();

                        // This package's items are appended after those of earlier packages, with
                        // values converted to decimal. A null Items is replaced by an empty list
                        // first.
                        resourceCostChart.Items = (resourceCostChart.Items ?? new List<ResourcesItemChart>()).Concat(resourceCosts
                            .Select(r => new ResourcesItemChart(r.ResourceCategory, r.ResourceGroup, r.Resource, (decimal)r.Value))).ToList();
                    }
                }

                return resourceCostChart;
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
        /// Collects one single-day report per eligible organization; a null
        /// organizationItemIdForOneResult means all organizations in the list. The currency check
        /// compares only with the first report gathered in this call, so it spans one package's
        /// organizations.
        /// </summary>
        private static List<ConsumedReport> GetReportsForAllOrganizationsOrOne(int? organizationItemIdForOneResult, int billingYear, int billingMonth, int currentDay, List<Providers.HostedSolution.Organization> organizations, int userId)
        {
            List<ConsumedReport> azureConsumedReports = new List<ConsumedReport>();
            foreach (var org in organizations)
            {
                if (!organizationItemIdForOneResult.HasValue || org.Id == organizationItemIdForOneResult.Value)
                {
                    var orgSettings = OrganizationController.GetOrganizationO365Settings(org.Id);
                    if (orgSettings.TenantId != null && orgSettings.OrganizationAzureSettings?.SubscriptionId != null)
                    {
                        var billingProfile = MicrosoftOnlineServicesController
                            .GetPartnerBillingProfileFromServiceSettings(org.PackageId);
                        if (!string.IsNullOrEmpty(billingProfile.BillingCurrency)) {
                            var currency = billingProfile.BillingCurrency;
                            var region = billingProfile.Country;

                            if (azureConsumedReports.Any() && azureConsumedReports.First().Currency != currency)
                            {
                                throw new Exception("All Organizations should have the same Azure Currency (2)");
                            }

                            var orgReport = GetAzureConsumedReportOnDay(userId,
                                org.Id, billingYear, billingMonth, currentDay, currency, region);
                            // An organization with no matching rate card adds nothing here, so it
                            // cannot set the reference currency.
                            if (orgReport != null)
                            {
                                azureConsumedReports.Add(orgReport);
                            }
                        }
                    }
                }
            }

            return azureConsumedReports;
        }

        /// <summary>
        /// Reads the margin quota, billing period start and rate card the same way as the loaders,
        /// then fetches the report for dayOfMonth straight from AzureDataProvider, with no cache.
        /// OrganizationName and Currency are set because the caller groups by the name and compares
        /// currencies. Returns null when no rate card matches.
        /// </summary>
        private static ConsumedReport GetAzureConsumedReportOnDay(int userId, int organizationItemId, int billingYear,
                                                                 int billingMonth, int dayOfMonth, string currency,
                                                                 string region)
        {
            var org = OrganizationController.GetOrganization(organizationItemId);
            var marginPercent = int.Parse(PackageController.GetPackageQuotaWithoutRefreshLicense(org.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue.ToString());
            var azureBillingPeriodStartDay = AzureSubscriptionsController.GetAzureBillingPeriodStartDay(userId);
            var rateCards = new List<RateCard>();
            var rateCardsDataSet = Singleton<AzureDataProvider>.Inst.GetAzureRateCards();
            ObjectUtils.FillCollectionFromDataSet(rateCards, rateCardsDataSet);
            var rateCard = rateCards.FirstOrDefault(r => r.Currency == currency && r.Region == region);
            if (rateCard != null)
            {
                var azureReport = Singleton<AzureDataProvider>.Inst.GetOrganizationAzureConsumedReport(organizationItemId,
                                                                        rateCard.Id, billingYear, billingMonth,
                                                                        azureBillingPeriodStartDay, dayOfMonth, marginPercent);
                azureReport.OrganizationName = org.Name;
                azureReport.Currency = currency;
                return azureReport;
            }
            return null;
        }

        /// <summary>
        /// Produces one stacked series per organization with a nonzero cost total, holding each
        /// billing-period day's ExternalCost. Only a user whose role is Administrator may run it,
        /// and the role check comes before any data is read. Organizations are visited in name
        /// order within each package, and all included ones must share a currency.
        /// </summary>
        public static PerDayStackData GetAzurePerDayPerOrganizationData(int billingYear, int billingMonth,
            int currentDay, bool onCollecting)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_BY_DAT_BY_ORG_DATA");
            try
            {
                var burnRateData = new PerDayStackData();
                var userId = SecurityContext.User.EffectiveUserId;
                var user = UserController.GetUser(userId);
                if (user.Role != UserRole.Administrator)
                    throw new System.Security.SecurityException("Only serveradmin can run this report");
                var azureBillingPeriodStartDay = AzureSubscriptionsController.GetAzureBillingPeriodStartDay(userId);
                var currentDayOnBillingPeriod = IsLastMonthDay(billingYear, billingMonth, currentDay)
                    ? currentDay
                    : currentDay - (azureBillingPeriodStartDay - 1);

                var myPackages = PackageController.GetMyPackages(userId);
                if (myPackages.Any())
                {
                    foreach (var resellerPackage in myPackages)
                    {
                        var organizations = OrganizationController.GetOrganizations(resellerPackage.PackageId, recursive: true).OrderBy(o => o.Name);
                        foreach (var org in organizations)
                        {
                            var orgSettings = OrganizationController.GetOrganizationO365Settings(org.Id);
                            if (orgSettings.TenantId != null && orgSettings.OrganizationAzureSettings?.SubscriptionId != null)
                            {
                                var billingProfile = MicrosoftOnlineServicesController
                                    .GetPartnerBillingProfileFromServiceSettings(org.PackageId);
                                if (!string.IsNullOrEmpty(billingProfile.BillingCurrency))
                                {
                                    
                                    var currency = billingProfile.BillingCurrency;
                                    var region = billingProfile.Country;
                                    // Collapses resource-group rows to one ExternalCost total per
                                    // day; price and margin are not carried over.
                                    var reports = GetOrganizationAzureConsumedReportsByDaysByGroups(userId, org.Id, billingYear, billingMonth,
                                            1, currentDayOnBillingPeriod, currency, region, onCollecting)
                                        .GroupBy(item => item.Day)
                                        .Select(groups => new ConsumedReportSummarize
                                        {
                                            Day = groups.Key,
                                            ExternalCost = groups.Sum(r => r.ExternalCost),
                                            BillingPeriodStartDate = groups.Min(r => r.BillingPeriodStartDate)
                                        })
                                        .OrderBy(r => r.Day).ToList();

                                    // An organization whose summed cost is not above 0.00009 gets
                                    // no series, which also means reports.First() below always has
                                    // a row.
                                    if (reports.Sum(consumedReport => consumedReport.ExternalCost) > 0.00009)
                                    {
                                        var stackData = new StackData
                                        {
                                            StackName = org.Name,
                                        };
                                        // Writes one entry per period day, with a missing day
                                        // summing to 0. The start date is overwritten on each
                                        // pass, so the last organization added decides it.
                                        for (var day = 1; day <= currentDayOnBillingPeriod; day++)
                                        {
                                            double todayExternalCost = reports.Where(r => r.Day == day).Sum(r => r.ExternalCost);
                                            todayExternalCost = Math.Round(todayExternalCost, 2);
                                            stackData.Data.Add(todayExternalCost);
                                            burnRateData.BillingPeriodStartDate = reports.First().BillingPeriodStartDate;
                                        }
                                        burnRateData.AddDataSet(stackData);
                                        // The currency check runs after the series is added, and a
                                        // mismatch still aborts the whole call.
                                        if (!string.IsNullOrEmpty(burnRateData.Currency) && burnRateData.Currency != currency)
                                        {
                                            throw new Exception("All Organizations should have the same Azure Currency (3)");
                                        }

                                        burnRateData.Currency = currency;
                                    }
                                }
                            }
                        }
                    }

                    //in Data convert all accumulation costs to one-day ones and round costs to 4 digits
                    foreach (var dataSet in burnRateData.DataSets)
                    {
                        // Walks backwards so each subtraction uses the previous original total,
                        // not a converted value; index 0 keeps its total. Example: [1.00, 2.50,
                        // 4.00] becomes [1.00, 1.50, 1.50]. Walking forwards would give [1.00,
                        // 1.50, 2.50].
                        for (int i = dataSet.Data.Count - 1; i > 0; i--)
                        {
                            dataSet.Data[i] = dataSet.Data[i] - dataSet.Data[i - 1];
                            dataSet.Data[i] = Math.Round(dataSet.Data[i], 4);
                        }
                    }
                }
                return burnRateData;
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
        /// Produces one stacked series per resource category path, summed over the selected
        /// organization or all of them. isAdminReport demands the Administrator role and switches
        /// values from ExternalPrice to ExternalCost. Reports are looked up under the owner id when
        /// the user has one.
        /// </summary>
        public static PerDayStackData GetAzurePerDayPerResourceData(int organizationItemId, int billingYear,
            int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups, bool onCollecting)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_BY_DAYS_BY_RESOURCES_DATA");
            try
            {
                resourceGroups = resourceGroups ?? new string[0];
                var burnRateData = new PerDayStackData();
                var userId = SecurityContext.User.EffectiveUserId;
                if (isAdminReport)
                {
                    var user = UserController.GetUser(userId);
                    if (user.Role != UserRole.Administrator)
                        throw new System.Security.SecurityException("Only serveradmin can run this report");
                }

                var azureBillingPeriodStartDay = AzureSubscriptionsController.GetAzureBillingPeriodStartDay(userId);
                var currentDayOnBillingPeriod = IsLastMonthDay(billingYear, billingMonth, currentDay)
                    ? currentDay
                    : currentDay - (azureBillingPeriodStartDay - 1);

                var myPackages = PackageController.GetMyPackages(userId);
                if (myPackages.Any())
                {
                    // The owner swap comes after the billing start day was read with the effective
                    // user id.
                    var realUser = UserController.GetUser(userId);
                    userId = realUser.OwnerId > 0 ? realUser.OwnerId : userId;

                    List<ConsumedReportSummarize> allReportsOfAllSelectedOrganizations = new List<ConsumedReportSummarize>();
                    string billingCurrency = null;
                    var orgFound = false;
                    foreach (var resellerPackage in myPackages)
                    {
                        var organizations = OrganizationController.GetOrganizations(resellerPackage.PackageId, recursive: true).OrderBy(o => o.Name);
                        foreach (var org in organizations)
                        {
                            // With a specific organizationItemId every other organization is
                            // skipped, and orgFound is set as soon as the requested one is
                            // reached.
                            if (organizationItemId != 0 && org.Id != organizationItemId) continue;
                            orgFound = organizationItemId != 0;

                            var orgSettings = OrganizationController.GetOrganizationO365Settings(org.Id);
                            if (orgSettings.TenantId != null && orgSettings.OrganizationAzureSettings?.SubscriptionId != null)
                            {
                                var billingProfile = MicrosoftOnlineServicesController
                                    .GetPartnerBillingProfileFromServiceSettings(org.PackageId);
                                if (!string.IsNullOrEmpty(billingProfile.BillingCurrency))
                                {
                                    if (!String.IsNullOrEmpty(billingCurrency) && billingCurrency != billingProfile.BillingCurrency)
                                    {
                                        throw new Exception("All Organizations should have the same Azure Currency (4)");
                                    }
                                    
                                    billingCurrency = billingProfile.BillingCurrency;
                                    var region = billingProfile.Country;
                                    var reports = GetOrganizationAzureConsumedReportsByDaysByResources(userId, org.Id, billingYear, billingMonth, 1, currentDayOnBillingPeriod, billingCurrency, region, onCollecting);
                                    // The total uses the same cost-or-price field as the series.
                                    // Organizations at or below 0.00009 contribute no rows.
                                    if (reports.Sum(r => isAdminReport ? r.ExternalCost : r.ExternalPrice) > 0.00009)
                                    {
                                        allReportsOfAllSelectedOrganizations.AddRange(reports);
                                    }

                                    // Leaves the inner loop only when the requested organization
                                    // has a currency. Otherwise the inner loop runs on, skipping
                                    // the rest, and the outer break ends the search.
                                    if (orgFound) break;
                                }
                            }
                        }
                        if (orgFound) break;
                    }

                    // Filtering before categories are listed means a category whose groups were
                    // all filtered out gets no series.
                    if (resourceGroups.Any())
                    {
                        allReportsOfAllSelectedOrganizations = allReportsOfAllSelectedOrganizations.Where(r => resourceGroups.Any(g => r.ResourceGroup.Equals(g, StringComparison.OrdinalIgnoreCase))).ToList();
                    }

                    // The distinct, sorted category paths set the series order.
                    var resourceCategories = allReportsOfAllSelectedOrganizations
                        .Select(r => r.ResourceCategory).Distinct()
                        .Select(r => r).OrderBy(r => r).ToList();
                    foreach (var resourceCategory in resourceCategories)
                    {
                        var stackData = new StackData
                        {
                            StackName = resourceCategory,
                        };

                        // Each day sums all rows of the category across organizations and groups,
                        // rounded to 2 decimals. First() always has a row, because a category
                        // exists only when the list has rows.
                        for (var day = 1; day <= currentDayOnBillingPeriod; day++)
                        {
                            double todayExternalCost = allReportsOfAllSelectedOrganizations
                                .Where(r => r.ResourceCategory == resourceCategory && r.Day == day)
                                    .Sum(r => isAdminReport ? r.ExternalCost : r.ExternalPrice);
                            todayExternalCost = Math.Round(todayExternalCost, 2);
                            stackData.Data.Add(todayExternalCost);
                            burnRateData.BillingPeriodStartDate = allReportsOfAllSelectedOrganizations.First().BillingPeriodStartDate;
                        }
                        // A series whose days sum to 0 or less is left out.
                        if (stackData.Data.Sum(d => d) > 0)
                        {
                            burnRateData.AddDataSet(stackData);
                        }
                    }

                    // Stays null when no organization had a currency.
                    burnRateData.Currency = billingCurrency;
                    //in Data convert all accumulation costs to one-day ones and round costs to 4 digits
                    foreach (var dataSet in burnRateData.DataSets)
                    {
                        // Runs backwards for the same reason as in the per-organization report, so
                        // each day subtracts the previous original total.
                        for (int i = dataSet.Data.Count - 1; i > 0; i--)
                        {
                            dataSet.Data[i] = dataSet.Data[i] - dataSet.Data[i - 1];
                            dataSet.Data[i] = Math.Round(dataSet.Data[i], 4);
                        }
                    }
                }

                return burnRateData;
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
        /// Uses the same backwards, cache-aware walk as the resource-group loader, but groups rows
        /// by category path and resource group and uses the by-resources cache calls. Recomputing
        /// stops at the first day whose total price matches the cache within 0.0009. One
        /// RepeatableRead unit of work is committed at the end or rolled back on failure.
        /// </summary>
        private static List<ConsumedReportSummarize> GetOrganizationAzureConsumedReportsByDaysByResources(
            int userId, int organizationItemId, int billingYear, int billingMonth, int startDay, int endDay,
            string currency, string region, bool onCollecting)
        {
            var resultReports = new List<ConsumedReportSummarize>();
            var org = OrganizationController.GetOrganization(organizationItemId);
            // Parses the margin quota the same way as GetMarginPercent, so a non-integer value
            // throws here too.
            var marginPercent = int.Parse(PackageController.GetPackageQuotaWithoutRefreshLicense(org.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue.ToString());
            var azureBillingPeriodStartDay = AzureSubscriptionsController.GetAzureBillingPeriodStartDay(userId);

            var rateCards = new List<RateCard>();
            var rateCardsDataSet = Singleton<AzureDataProvider>.Inst.GetAzureRateCards();
            ObjectUtils.FillCollectionFromDataSet(rateCards, rateCardsDataSet);
            var rateCard = rateCards.FirstOrDefault(r => r.Currency == currency && r.Region == region);
            if (rateCard != null)
            {
                using (var unitOfWork = new UnitOfWork(isolationLevel: IsolationLevel.RepeatableRead))
                {
                    try
                    {
                        // Collecting, or a missing by-resources cache for endDay, starts the walk
                        // in recompute mode.
                        bool isNeededRecalculation = onCollecting ||
                            !Singleton<AzureDataProvider>.Inst.CheckConsumedReportByResourcesSummarizeCacheExisting(organizationItemId, billingYear, billingMonth, endDay, unitOfWork);
                        for (var day = endDay; day >= startDay; day--)
                        {
                            List<ConsumedReportSummarize> dayAzureReports;
                            if (isNeededRecalculation)
                            {
                                dayAzureReports = Singleton<AzureDataProvider>.Inst.GetOrganizationAzureConsumedReport(organizationItemId,
                                                                        rateCard.Id, billingYear, billingMonth,
                                                                        azureBillingPeriodStartDay, day, marginPercent).GroupReportByCategoryAndResourceGroup(userId, organizationItemId, billingYear, billingMonth, day);
                                var cachedReport = Singleton<AzureDataProvider>.Inst.GetConsumedReportByResourcesSummarizeCache(userId, organizationItemId, billingYear, billingMonth, day);
                                // A price difference above 0.0009 rewrites the day's cache;
                                // otherwise the fresh rows are kept and earlier days come from the
                                // cache.
                                if (Math.Abs(dayAzureReports.Sum(item => item.ExternalPrice) - cachedReport.Sum(item => item.ExternalPrice)) > 0.0009)
                                {
                                    Singleton<AzureDataProvider>.Inst.UpdateConsumedReportByResourcesSummarizeCache(dayAzureReports, unitOfWork, onCollecting);
                                }
                                else
                                {
                                    isNeededRecalculation = false;
                                }
                            }
                            else
                            {
                                dayAzureReports = Singleton<AzureDataProvider>.Inst.GetConsumedReportByResourcesSummarizeCache(userId, organizationItemId, billingYear, billingMonth, day);
                            }

                            resultReports.AddRange(dayAzureReports);
                        }
                        // Nothing is committed until every day in the range is done.
                        unitOfWork.Commit();
                    }
                    catch (Exception)
                    {
                        unitOfWork.Rollback();
                        throw;
                    }
                }
            }

            return resultReports;
        }

        /// <summary>
        /// The path keeps a trailing slash when the subcategory is empty, so 'Compute' becomes
        /// 'Compute/', unlike the cost-by-resource chart. Groups are matched without case;
        /// ResourceCategory comes from the key and ResourceGroup is one original spelling picked
        /// with Min.
        /// </summary>
        private static List<ConsumedReportSummarize> GroupReportByCategoryAndResourceGroup(this ConsumedReport consumedReport, int userId, int organizationItemId, int billingYear, int billingMonth, int i)
        {
            return consumedReport.ReportItems.GroupBy(item => new { ResourceCategory = item.ResourceCategory + "/" + item.ResourceSubcategory, ResourceGroup = item.ResourceGroup.ToLower() })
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
                }).ToList();
        }
    }
}
