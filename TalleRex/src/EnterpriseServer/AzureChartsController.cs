/*
 * Builds chart data for Azure consumption: a month-to-date burn rate with forecast, cost totals by
 * resource, and per-day stacked series by organization or by resource category. Every public
 * method runs inside a task opened with StartTask and closed by CompleteTask in its finally block,
 * and each walks the caller's packages and their organizations. Organizations without a tenant, an
 * Azure subscription or a billing currency are skipped. The daily-series methods collect per-day
 * summaries through a cache-backed helper. That helper recomputes days from the newest backwards
 * until a day agrees with the cache, then reads the rest from the cache, all inside one unit of
 * work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.CoreEnterpriseServer;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.EnterpriseServer.Data;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;
using TalleRex.EnterpriseServer.Code.Common;
using System.Security;
using TalleRex.CoreEnterpriseServer.Base.ResourcesChart;

namespace TalleRex.EnterpriseServer
{
	public class AzureChartsController : IAzureChartsController
	{
		/// <summary>
		/// Each dependency is held as a Lazy and resolved only on first use of .Value, so a method
		/// touches only the services it actually calls.
		/// </summary>
		private readonly Lazy<SecurityContext> _securityContext;
		private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
		private readonly Lazy<IUserController> _userController;
		private readonly Lazy<IPackageController> _packageController;
		private readonly Lazy<IOrganizationController> _organizationController;
		private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
		private readonly Lazy<ITaskManager> _taskManager;
		private readonly Lazy<ISystemController> _systemController;

		/// <summary>
		/// Only stores the lazy references; no dependency is created or resolved here.
		/// </summary>
		public AzureChartsController(
			Lazy<SecurityContext> securityContext,
			Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
			Lazy<IUserController> userController,
			Lazy<IPackageController> packageController,
			Lazy<IOrganizationController> organizationController,
			Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
			Lazy<ITaskManager> taskManager,
			Lazy<ISystemController> systemController)
		{
			_systemController = systemController;
			_taskManager = taskManager;
			_securityContext = securityContext;
			_azureSubscriptionsController = azureSubscriptionsController;
			_userController = userController;
			_packageController = packageController;
			_organizationController = organizationController;
			_microsoftOnlineServicesController = microsoftOnlineServicesController;
		}

		/// <summary>
		/// Returns one value per day from 1 to numberOfDays, preceded by a leading zero, plus
		/// forecasts and value+margin series. With organizationItemId 0 all organizations are
		/// summed; otherwise only the matching one is used. isSystemLevelMode picks ExternalCost
		/// instead of ExternalPrice for the values.
		/// </summary>
		public BurnRateData GetAzureBurnRateData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups, bool onCollecting)
		{
			// Paired with CompleteTask in the finally block, so the task is closed on success and
			// on failure alike.
			_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_BURNRATE_DATA");

			try
			{
				// A null filter becomes empty, which later means no resource-group filtering.
				resourceGroups = resourceGroups ?? new string[] { };
				var forecastTemplate = new AzureConsumptionForecastLine();
				var burnRateData = new BurnRateData();

				var currentUserId = _securityContext.Value.User.EffectiveUserId;
				int billingStartDay = _azureSubscriptionsController.Value.GetAzureBillingPeriodStartDay(currentUserId);
				// Element at index 1 of the ';'-separated AzureBillingPolicy setting, or zero;
				// used as the budget for organizations with no budget of their own.
				var estimatedUsageLimit = _userController.Value.GetUserSettings(currentUserId, "AzurePolicy").GetIntArrayElementOrZero("AzureBillingPolicy", ';', 1);

				// On the last day of the month all days count; otherwise days before the billing
				// start day are excluded. Example: start day 5, current day 20, not month end,
				// gives 20 - 4 = 16 days.
				int numberOfDays = (IsLastMonthDay(billingYear, billingMonth, currentDay) ? currentDay : currentDay - (billingStartDay - 1));

				var myPackages = _packageController.Value.GetMyPackages(currentUserId);
				// With no packages the freshly created BurnRateData is returned with its lists
				// untouched.
				if (myPackages.Any())
				{
					List<ConsumedReportSummarize> azureConsumedReportsByDays = new List<ConsumedReportSummarize>();
					string lastCurrency = null;
					double budget = 0.0;
					// The package quota cap is read from the first package only.
					double systemwideLimit = GetSystemwideConsumptionLimit(currentUserId, myPackages[0]);
					bool found = false;

					var user = _userController.Value.GetUser(currentUserId);
					// From here the owner's id, when one is set, is used for report and cache
					// lookups. The billing start day and limits above were already read with the
					// effective user id.
					currentUserId = user.OwnerId > 0 ? user.OwnerId : currentUserId;

					foreach (var myPackage in myPackages)
					{
						foreach (Organization organization in _organizationController.Value.GetOrganizations(myPackage.PackageId, true))
						{
							// An id of 0 means every organization; otherwise only the one with
							// that id passes.
							if (organizationItemId == 0 || organization.Id == organizationItemId)
							{
								var settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
								if (settings.TenantId.HasValue)
								{
									if (settings.OrganizationAzureSettings?.SubscriptionId != null)
									{
										PartnerBillingProfile partnerBilling = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(organization.PackageId);
										if (!string.IsNullOrEmpty(partnerBilling.BillingCurrency))
										{
											// Summing across organizations needs one currency, so
											// a second, different currency aborts the whole
											// report.
											if (!string.IsNullOrEmpty(lastCurrency) && lastCurrency != partnerBilling.BillingCurrency)
											{
												throw new Exception("All Organizations should have the same Azure Currency (1)");
											}

											lastCurrency = partnerBilling.BillingCurrency;
											// Organization budgets are added up; an organization
											// with a null budget contributes the estimated usage
											// limit instead.
											budget += settings.OrganizationAzureSettings.Budget ?? estimatedUsageLimit;
											string region = partnerBilling.Country;
											var consumedReportByDays = GetOrganizationAzureConsumedReportsByDaysByGroups(currentUserId, organization.Id, billingYear, billingMonth, 1, numberOfDays, lastCurrency, region, onCollecting);
											azureConsumedReportsByDays.AddRange(consumedReportByDays);
										}
									}
								}
								// Set only after a specific organization was handled, so the two
								// breaks below stop both loops once it is found. With id 0 it
								// stays false and all packages are scanned.
								found = organizationItemId != 0;
							}
							if (found)
							{
								break;
							}
						}
						if (found)
						{
							break;
						}
					}

					if (resourceGroups.Any())
					{
						// Keeps summaries whose resource group matches any requested group,
						// ignoring case.
						azureConsumedReportsByDays = azureConsumedReportsByDays.Where(r=>resourceGroups.Any(g=> r.ResourceGroup.Equals(g, StringComparison.OrdinalIgnoreCase))).ToList();
					}
					// Collapses all organizations and resource groups into one summary per day.
					// Costs, prices and margins are summed, and the earliest billing period start
					// is kept.
					azureConsumedReportsByDays = azureConsumedReportsByDays.GroupBy(item => item.Day).OrderBy(item => item.Key).Select(groups => new ConsumedReportSummarize
					{
						Day = groups.Key,
						ExternalCost = groups.Sum(r => r.ExternalCost),
						ExternalPrice = groups.Sum(r => r.ExternalPrice),
						Margin = groups.Sum(r => r.Margin),
						BillingPeriodStartDate = groups.Min(r => r.BillingPeriodStartDate)
					}).OrderBy(r => r.Day).ToList();

					// Days without a summary get a new, empty summary, so both lists always hold
					// exactly numberOfDays entries before the leading zero is added.
					for (int day = 1; day <= numberOfDays; day++)
					{
						var burnRateConsumedReport = azureConsumedReportsByDays.FirstOrDefault(r => r.Day == day) ?? new ConsumedReportSummarize();
						var burnRateValue = (isSystemLevelMode ? burnRateConsumedReport.ExternalCost : burnRateConsumedReport.ExternalPrice);
						// Only the value is rounded to 2 decimals; margins are kept unrounded.
						burnRateValue = Math.Round(burnRateValue, 2);
						var burnMarginRateValue = burnRateConsumedReport.Margin;
						burnRateData.MonthToDateValues.Add(burnRateValue);
						burnRateData.MonthToDateMargins.Add(burnMarginRateValue);
					}

					// The list is ordered by day, so this is the earliest day present.
					var firstReport = azureConsumedReportsByDays.FirstOrDefault();
					if (firstReport != null)
					{
						burnRateData.BillingPeriodStartDate = firstReport.BillingPeriodStartDate;
					}
					burnRateData.Currency = lastCurrency;
					burnRateData.Budget = budget;
					burnRateData.SystemwideLimit = systemwideLimit;

					// A zero is put in front of both series, so each starts from zero and both
					// lists stay the same length.
					burnRateData.MonthToDateValues.Insert(0, 0);
					burnRateData.MonthToDateMargins.Insert(0, 0);

					// Values and margins are forecast separately with the same year, month and
					// start day.
					burnRateData.ForecastValues = forecastTemplate.GetForecastData(billingYear, billingMonth, billingStartDay, burnRateData.MonthToDateValues.ToArray()).ToList();
					burnRateData.ForecastMargins = forecastTemplate.GetForecastData(billingYear, billingMonth, billingStartDay, burnRateData.MonthToDateMargins.ToArray()).ToList();

					// The value+margin series are built from lists that are already filled, so
					// this must follow the forecast step.
					burnRateData.ExtCostMargins.AddRange(GetExtCostMarginsValues(burnRateData));
					burnRateData.ForecastExtCostMargins.AddRange(GetForecastExtCostMarginsValues(burnRateData));
				}

				return burnRateData;
			}
			catch (Exception ex)
			{
				// The exception returned by WriteError is what the caller receives.
				throw _taskManager.Value.WriteError(ex);
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}

		/// <summary>
		/// Going to the first of the next month and back one day gives the month's last day. For
		/// February of a leap year that is 29, so only day 29 returns true.
		/// </summary>
		private bool IsLastMonthDay(int year, int month, int day)
		{
			var nextMonthDate = new DateTime(year, month, 1).AddMonths(1);
			var lastMonthDate = nextMonthDate.AddDays(-1);
			return day == lastMonthDate.Day;
		}

		/// <summary>
		/// Takes element 3 of the AzureBillingPolicy setting, or zero, and caps it by the package
		/// quota. Example: setting 5000 and quota 3000 gives 3000.
		/// </summary>
		private double GetSystemwideConsumptionLimit(int userId, PackageInfo userPackage)
		{
			double result = _userController.Value.GetUserSettings(userId, "AzurePolicy").GetIntArrayElementOrZero("AzureBillingPolicy", ';', 3);
			int maxAzureSystemwideLimit = _packageController.Value.GetPackageQuota(userPackage.PackageId, "Mos.AzureMaxSystemwideSpend").QuotaAllocatedValue;
			// A quota of -1 leaves the setting value uncapped.
			if (maxAzureSystemwideLimit != -1)
			{
				return Math.Min(result, maxAzureSystemwideLimit);
			}
			else
			{
				return result;
			}
		}

		/// <summary>
		/// Returns resource-group summaries for each day from endDay down to startDay. When no rate
		/// card matches the currency and region, it returns an empty list and nothing is read or
		/// written.
		/// </summary>
		private List<ConsumedReportSummarize> GetOrganizationAzureConsumedReportsByDaysByGroups(int userId, int organizationItemId, int billingYear, int billingMonth, int startDay, int endDay, string currency, string region, bool onCollecting)
		{
			List<ConsumedReportSummarize> collection = new List<ConsumedReportSummarize>();
			Organization organization = _organizationController.Value.GetOrganization(organizationItemId, false);
			int MarginPercent = GetMarginPercent(organization);
			int azureBillingPeriodStartDay = _azureSubscriptionsController.Value.GetAzureBillingPeriodStartDay(userId);
			var rateCards = new List<RateCard>();
			var data = Singleton<AzureDataProvider>.Inst.GetAzureRateCards();
			ObjectUtils.FillCollectionFromDataSet(rateCards, data);
			// The first rate card with an exact match on both currency and region is used.
			RateCard rateCard = rateCards.FirstOrDefault(r => r.Currency == currency && r.Region == region);
			if (rateCard != null)
			{
				// Cache checks, reads and updates for all days share this RepeatableRead unit of
				// work and are committed together.
				using (var uow = new UnitOfWork(IsolationLevel.RepeatableRead))
				{
					try
					{
						// Recalculation starts when collecting is requested or when no cache
						// exists for endDay.
						bool createCache = onCollecting || !Singleton<AzureDataProvider>.Inst.CheckConsumedReportSummarizeCacheExisting(organizationItemId, billingYear, billingMonth, endDay, uow);
						// Days run newest first, so recalculation can stop at the first day whose
						// cached totals still agree.
						for (int day = endDay; day >= startDay; day--)
						{
							List<ConsumedReportSummarize> collectionByDay;
							if (createCache)
							{
								collectionByDay = CalculateConsumedReportSummarizes(userId, organizationItemId, billingYear, billingMonth,
								rateCard, azureBillingPeriodStartDay, day, MarginPercent);
								var cacheCollectionByDay = Singleton<AzureDataProvider>.Inst.GetConsumedReportSummarizeCache(userId, organizationItemId, billingYear, billingMonth, day);
								// The fresh and cached totals of ExternalPrice are compared. A
								// difference above 0.0009 rewrites that day's cache entries.
								if (Math.Abs(collectionByDay.Sum(r => r.ExternalPrice) - cacheCollectionByDay.Sum(r => r.ExternalPrice)) > 0.0009)
								{
									Singleton<AzureDataProvider>.Inst.UpdateConsumedReportSummarizeCache(collectionByDay, uow, onCollecting);
								}
								else
								{
									// Once a day matches, every earlier day is read from the
									// cache. Example: endDay 10, days 10 and 9 differ, day 8
									// matches, so days 7 to 1 come from the cache. Day 8 itself
									// keeps the freshly computed rows.
									createCache = false;
								}
							}
							else
							{
								collectionByDay = Singleton<AzureDataProvider>.Inst.GetConsumedReportSummarizeCache(userId, organizationItemId, billingYear, billingMonth, day);
							}

							collection.AddRange(collectionByDay);
						}
						// Commits only after every day was collected; a failure on any day rolls
						// back all cache writes below.
						uow.Commit();
					}
					catch (Exception)
					{
						// On any failure the cache writes are rolled back and the exception is
						// passed on to the caller.
						uow.Rollback();
						throw;
					}
				}
			}

			return collection;
		}

		/// <summary>
		/// Fetches the organization's consumed report for day i at the given rate card and margin,
		/// then reduces it to one summary per resource group.
		/// </summary>
		private List<ConsumedReportSummarize> CalculateConsumedReportSummarizes(int userId, int organizationItemId, int billingYear, int billingMonth,
			RateCard rateCard, int azureBillingPeriodStartDay, int i, int marginPercent)
		{
			var consumedReport = Singleton<AzureDataProvider>.Inst.GetOrganizationAzureConsumedReport(_systemController, organizationItemId, rateCard.Id, billingYear, billingMonth, azureBillingPeriodStartDay, i, marginPercent);
			return GroupByResourceGroup(consumedReport, userId, organizationItemId, billingYear, billingMonth, i);
		}

		private List<ConsumedReportSummarize> GroupByResourceGroup(ConsumedReport report, int userId, int organizationItemId, int billingYear, int billingMonth, int i)
		{
			// Groups by lower-cased resource group, so "RG1" and "rg1" merge. The stored name is
			// the smallest original spelling under the default string comparer, and costs, prices
			// and margins are summed.
			return report.ReportItems.GroupBy(item => ((item.ResourceGroup.ToLower())), (items) => new ConsumedReportSummarize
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
        /// Reads the package's Mos.AzureMarginPercent quota and parses its text form as an int.
        /// </summary>
        private int GetMarginPercent(Organization organization)
        {
			return int.Parse(_packageController.Value.GetPackageQuotaWithoutRefreshLicense(organization.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue.ToString());
		}

		/// <summary>
		/// Pairs the value and margin lists by index; both gained the same number of entries in
		/// GetAzureBurnRateData, so their lengths match.
		/// </summary>
		private IEnumerable<double> GetExtCostMarginsValues(BurnRateData burnRateData)
		{
			List<double> extCostMarginList = new List<double>();
			for (int i = 0; i < burnRateData.MonthToDateValues.Count; i++)
			{
				extCostMarginList.Add(burnRateData.MonthToDateValues[i] + burnRateData.MonthToDateMargins[i]);
			}
			return extCostMarginList;
		}

		/// <summary>
		/// Iterates over ForecastValues and indexes ForecastMargins at the same positions, so
		/// ForecastMargins must be at least as long.
		/// </summary>
		private IEnumerable<double> GetForecastExtCostMarginsValues(BurnRateData burnRateData)
		{
			List<double> forecastExtCostMarginList = new List<double>();
			for (int i = 0; i < burnRateData.ForecastValues.Count; i++)
			{
				forecastExtCostMarginList.Add(burnRateData.ForecastValues[i] + burnRateData.ForecastMargins[i]);
			}
			return forecastExtCostMarginList;
		}

		/// <summary>
		/// Builds resource cost items from each organization's report for currentDay. Results from
		/// every package are appended to one chart, and in system-level mode costs are used instead
		/// of prices.
		/// </summary>
		public AzureResourcesDataChart GetAzureCostByResourcesData(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups)
		{
			_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_COST_BY_RESOURCES_DATA");

			try
			{
				resourceGroups = resourceGroups ?? new string[] { };
				var resourceDataChart = new AzureResourcesDataChart { SelectedResourceCategory = resourceCategory, SelectedResourceGroup = resourceGroup };

				var currentUserId = _securityContext.Value.User.EffectiveUserId;

				var myPackages = _packageController.Value.GetMyPackages(currentUserId);
				foreach (var myPackage in myPackages)
				{
					var organizations = _organizationController.Value.GetOrganizations(myPackage.PackageId, true);
					// Passing null instead of 0 tells the helper to include every organization.
					var consumedReports = GetReportsForAllOrganizationsOrOne(organizationItemId == 0 ? (int?)null : organizationItemId,
					billingYear, billingMonth, currentDay, organizations, currentUserId);

					// When system-level mode covers all organizations, each level shifts up: the
					// organization becomes the category, the category the group and the resource
					// name the resource. The resource-group filter then compares against the
					// category text that now sits in ResourceGroup.
					if (consumedReports.Any())
					{
						// Start date and currency come from the first report; a later package with
						// reports overwrites them.
						resourceDataChart.BillingPeriodStartUtc = consumedReports.First().BillingPeriodStartDate;
						resourceDataChart.Dimension = consumedReports.First().Currency;
						// Items are tagged with their organization name and grouped by
						// category/subcategory, name, group, resource and organization. TrimEnd
						// turns "Compute/" into "Compute" when the subcategory is empty. Groups
						// with a total of zero or less are dropped.
						var items =
							consumedReports.Aggregate(new List<Tuple<string, ConsumedReportItem>>(), (list, report) =>
							{
								list.AddRange(report.ReportItems.Select(ri => new Tuple<string, ConsumedReportItem>(report.OrganizationName, ri)));
								return list;
							})
							.GroupBy(item => new	{
								ResourceCategory = (item.Item2.ResourceCategory + "/" + item.Item2.ResourceSubcategory).TrimEnd('/'),
								ResourceName = item.Item2.ResourceName,
								ResourceGroup = item.Item2.ResourceGroup,
								Resource = item.Item2.Resource,
								OrganizarionName = item.Item1
							})
							.Select(itemGroup => new
							{
								ResourceCategory = isSystemLevelMode && organizationItemId == 0 ? itemGroup.Key.OrganizarionName : itemGroup.Key.ResourceCategory,
								ResourceGroup = isSystemLevelMode && organizationItemId == 0 ? itemGroup.Key.ResourceCategory : itemGroup.Key.ResourceGroup,
								Resource = isSystemLevelMode && organizationItemId == 0 ? itemGroup.Key.ResourceName : itemGroup.Key.Resource,
								Value = itemGroup.Sum(i => isSystemLevelMode ? i.Item2.ExternalCost : i.Item2.ExternalPrice)
							})
							.Where(r => resourceGroups.Length == 0 || resourceGroups.Any(rc => r.ResourceGroup.Equals(rc, StringComparison.OrdinalIgnoreCase)))
							.OrderBy(r => r.ResourceCategory)
							.Where(r => r.Value > 0);

						// Items of each package that returns reports are added to those already collected.
						resourceDataChart.Items.AddRange(items
							.Select(r => new ResourcesItemChart(r.ResourceCategory, r.ResourceGroup, r.Resource, (decimal)r.Value)));
					}
				}
				return resourceDataChart;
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
		/// A null id collects reports for every organization in the list; otherwise only the one
		/// with that id is included. Organizations without a tenant, subscription, currency or
		/// matching rate card add nothing.
		/// </summary>
		private List<ConsumedReport> GetReportsForAllOrganizationsOrOne(int? organizationItemIdForOneResult, int billingYear, int billingMonth, int currentDay, List<Organization> organizations, int userId)
		{
			var result = new List<ConsumedReport>();
			foreach (var organization in organizations)
			{
				if (!organizationItemIdForOneResult.HasValue || organization.Id == organizationItemIdForOneResult.Value)
				{
					var settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
					if (settings.TenantId.HasValue)
					{
						if (settings.OrganizationAzureSettings?.SubscriptionId != null)
						{
							PartnerBillingProfile partnerBilling = _microsoftOnlineServicesController.Value
								.GetPartnerBillingProfileFromServiceSettings(organization.PackageId);
							if (!string.IsNullOrEmpty(partnerBilling.BillingCurrency))
							{
								string currency = partnerBilling.BillingCurrency;
								string region = partnerBilling.Country;
								// Compares against the currency of the first report already
								// collected in this call; a mismatch aborts.
								if (result.Any() && result.First().Currency != currency)
								{
									throw new Exception("All Organizations should have the same Azure Currency (2)");
								}
								ConsumedReport consumedReport = GetAzureConsumedReportOnDay(userId, organization.Id, billingYear, billingMonth, currentDay, currency, region);
								// A null report means no rate card matched, and the organization
								// is left out.
								if (consumedReport != null)
								{
									result.Add(consumedReport);
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null when no rate card matches the currency and region. Otherwise it returns the
		/// report for that day, labelled with the organization name and currency.
		/// </summary>
		private ConsumedReport GetAzureConsumedReportOnDay(int userId, int organizationItemId, int billingYear, int billingMonth, int dayOfMonth, string currency, string region)
		{
			var organization = _organizationController.Value.GetOrganization(organizationItemId, false);
			int MarginPercent = int.Parse(_packageController.Value.GetPackageQuotaWithoutRefreshLicense(organization.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue.ToString());
			int azureBillingPeriodStartDay = _azureSubscriptionsController.Value.GetAzureBillingPeriodStartDay(userId);
			var rateCards = new List<RateCard>();
			var data = Singleton<AzureDataProvider>.Inst.GetAzureRateCards();
			ObjectUtils.FillCollectionFromDataSet(rateCards, data);
			RateCard rateCard = rateCards.FirstOrDefault(r => r.Currency == currency && r.Region == region);
			if (rateCard != null)
			{
				var consumedReport = Singleton<AzureDataProvider>.Inst.GetOrganizationAzureConsumedReport(_systemController, organizationItemId, rateCard.Id, billingYear, billingMonth, azureBillingPeriodStartDay, dayOfMonth, MarginPercent);
				// The organization name and currency are set here because the chart builder reads
				// them from the report.
				consumedReport.OrganizationName = organization.Name;
				consumedReport.Currency = currency;
				return consumedReport;
			}
			return null;
		}

		/// <summary>
		/// Administrator-only report with one stack per organization, ordered by name. Each stack
		/// holds per-day ExternalCost changes derived from the daily totals.
		/// </summary>
		public PerDayStackData GetAzurePerDayPerOrganizationData(int billingYear, int billingMonth, int currentDay, bool onCollecting)
		{
			_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_BY_DAT_BY_ORG_DATA");
			try
			{
				var dataSet = new PerDayStackData();
				var currentUserId = _securityContext.Value.User.EffectiveUserId;

				// Any role other than Administrator gets a SecurityException before any data is
				// read.
				if (_userController.Value.GetUser(currentUserId).Role != UserRole.Administrator)
				{
					throw new SecurityException("Only serveradmin can run this report");
				}

				int azureBillingPeriodStartDay = _azureSubscriptionsController.Value.GetAzureBillingPeriodStartDay(currentUserId);
				// Same day count rule as the burn-rate report.
				int numberOfDays = (IsLastMonthDay(billingYear, billingMonth, currentDay) ? currentDay : currentDay - (azureBillingPeriodStartDay - 1));

				var myPackages = _packageController.Value.GetMyPackages(currentUserId);
				if (myPackages.Any())
				{
					foreach (var myPackage in myPackages)
					{
						var organizations = _organizationController.Value.GetOrganizations(myPackage.PackageId, true);
						foreach (var organization in organizations.OrderBy(o => o.Name).ToList())
						{
							var settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
							if (settings.TenantId.HasValue)
							{
								if (settings.OrganizationAzureSettings?.SubscriptionId != null)
								{
									PartnerBillingProfile partnerBilling = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(organization.PackageId);
									if (!string.IsNullOrEmpty(partnerBilling.BillingCurrency))
									{
										string currency = partnerBilling.BillingCurrency;
										string region = partnerBilling.Country;
										// Resource-group summaries are summed by day; only
										// ExternalCost and the start date are carried over.
										var consumedReportSummarizes = GetOrganizationAzureConsumedReportsByDaysByGroups(currentUserId, organization.Id, billingYear, billingMonth, 1, numberOfDays, currency, region, onCollecting)
											.GroupBy(g => g.Day).Select(groups => new ConsumedReportSummarize
											{
												Day = groups.Key,
												ExternalCost = groups.Sum(r => r.ExternalCost),
												BillingPeriodStartDate = groups.Min(r => r.BillingPeriodStartDate)
											}).OrderBy(r => r.Day).ToList();

										// Organizations whose total cost is not above 0.00009 get
										// no stack.
										if (consumedReportSummarizes.Sum(consumedReport => consumedReport.ExternalCost) > 0.00009)
										{
											var stack = new StackData
											{
												StackName = organization.Name
											};
											for (int day = 1; day <= numberOfDays; day++)
											{
												var dayTotal = consumedReportSummarizes.Where(r => r.Day == day).Sum(r => r.ExternalCost);
												dayTotal = Math.Round(dayTotal, 2);
												stack.Data.Add(dayTotal);
												// Set on every pass to the first summary's start
												// date; the last organization processed decides the
												// final value.
												dataSet.BillingPeriodStartDate = consumedReportSummarizes.First().BillingPeriodStartDate;
											}

											dataSet.AddDataSet(stack);
											// The check runs after the stack is added, but the
											// exception still aborts the whole report.
											if (!string.IsNullOrEmpty(dataSet.Currency) && dataSet.Currency != currency)
											{
												throw new Exception("All Organizations should have the same Azure Currency (3)");
											}
											dataSet.Currency = currency;
										}
									}
								}
							}
						}
					}

					// Turns each stack of running totals into per-day increments.
					foreach (var stack in dataSet.DataSets)
					{
						// Walking from the end keeps each previous element unchanged until it is
						// used. Example: [3, 5, 9] becomes [3, 2, 4].
						for (int i = stack.Data.Count - 1; i > 0; i--)
						{
							stack.Data[i] = stack.Data[i] - stack.Data[i - 1];
							stack.Data[i] = Math.Round(stack.Data[i], 4);
						}
					}
				}
				return dataSet;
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
		/// Builds one stack per resource category ("category/subcategory") from the resource cache.
		/// With organizationItemId 0 all organizations are used. isAdminReport requires the
		/// Administrator role and uses ExternalCost instead of ExternalPrice.
		/// </summary>
		public PerDayStackData GetAzurePerDayPerResourceData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups, bool onCollecting)
		{
			_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_BY_DAYS_BY_RESOURCES_DATA");
			try
			{
				resourceGroups = resourceGroups ?? new string[] { };
				var dataSet = new PerDayStackData();
				var currentUserId = _securityContext.Value.User.EffectiveUserId;

				// The role check applies only to admin reports.
				if (isAdminReport && _userController.Value.GetUser(currentUserId).Role != UserRole.Administrator)
				{
					throw new SecurityException("Only serveradmin can run this report");
				}

				int azureBillingPeriodStartDay = _azureSubscriptionsController.Value.GetAzureBillingPeriodStartDay(currentUserId);
				int numberOfDays = (IsLastMonthDay(billingYear, billingMonth, currentDay) ? currentDay : currentDay - (azureBillingPeriodStartDay - 1));

				var myPackages = _packageController.Value.GetMyPackages(currentUserId);
				if (myPackages.Any())
				{
					var user = _userController.Value.GetUser(currentUserId);
					// As in the burn-rate report, the owner's id replaces the user id for data and
					// cache lookups.
					currentUserId = user.OwnerId > 0 ? user.OwnerId : currentUserId;
					List<ConsumedReportSummarize> consumedReportSummarizes = new List<ConsumedReportSummarize>();
					string lastCurrency = null;
					bool found = false;

					foreach (var myPackage in myPackages)
					{
						var organizations = _organizationController.Value.GetOrganizations(myPackage.PackageId, true);
						foreach (var organization in organizations.OrderBy(o => o.Name).ToList())
						{
							if (organizationItemId == 0 || organization.Id == organizationItemId)
							{
								// Set before the settings checks. If the chosen organization turns
								// out to lack Azure data, the outer break still stops the scan
								// after this package.
								found = organizationItemId != 0;
								var settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
								if (settings.TenantId.HasValue)
								{
									if (settings.OrganizationAzureSettings?.SubscriptionId != null)
									{
										PartnerBillingProfile partnerBilling = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(organization.PackageId);
										if (!string.IsNullOrEmpty(partnerBilling.BillingCurrency))
										{
											if (!string.IsNullOrEmpty(lastCurrency) && lastCurrency != partnerBilling.BillingCurrency)
											{
												throw new Exception("All Organizations should have the same Azure Currency (4)");
											}
											lastCurrency = partnerBilling.BillingCurrency;
											string region = partnerBilling.Country;

											var consumedReportSummarizesByDay = GetOrganizationAzureConsumedReportsByDaysByResources(currentUserId, organization.Id, billingYear, billingMonth, 1, numberOfDays, lastCurrency, region, onCollecting);
											// Organizations whose chosen total is not above
											// 0.00009 are left out.
											if (consumedReportSummarizesByDay.Sum(r => isAdminReport ? r.ExternalCost : r.ExternalPrice) > 0.00009)
											{
												consumedReportSummarizes.AddRange(consumedReportSummarizesByDay);
											}
											// Ends the organization loop once the requested
											// organization is handled; the outer check then ends
											// the package loop.
											if (found)
											{
												break;
											}
										}
									}
								}
							}
						}
						if (found)
						{
							break;
						}
					}

					if (resourceGroups.Any())
					{
						consumedReportSummarizes = consumedReportSummarizes.Where(r => resourceGroups.Any(g => r.ResourceGroup.Equals(g, StringComparison.OrdinalIgnoreCase))).ToList();
					}

					// Categories are taken distinct and sorted, so stacks appear in alphabetical
					// order. Subcategory text is not trimmed here, so "Compute/" stays as it is.
					foreach (var resourceCategory in consumedReportSummarizes.Select(r => r.ResourceCategory).Distinct().OrderBy(r=>r).ToList())
					{
						var stack = new StackData
						{
							StackName = resourceCategory
						};
						for (int day = 1; day <= numberOfDays; day++)
						{
							var dayTotal = consumedReportSummarizes.Where(r => r.ResourceCategory == resourceCategory && r.Day == day).Sum(r => isAdminReport ? r.ExternalCost : r.ExternalPrice);
							dayTotal = Math.Round(dayTotal, 2);
							stack.Data.Add(dayTotal);
							// The list is not empty inside this loop, because the categories came
							// from it.
							dataSet.BillingPeriodStartDate = consumedReportSummarizes.First().BillingPeriodStartDate;
						}
						// Categories whose daily totals add up to zero or less are not charted.
						if (stack.Data.Sum(d => d) > 0)
						{
							dataSet.AddDataSet(stack);
						}
					}
					dataSet.Currency = lastCurrency;
					// The same backward differencing as the per-organization report turns running
					// totals into per-day increments.
					foreach (var stack in dataSet.DataSets)
					{
						for (int i = stack.Data.Count - 1; i > 0; i--)
						{
							stack.Data[i] = stack.Data[i] - stack.Data[i - 1];
							stack.Data[i] = Math.Round(stack.Data[i], 4);
						}
					}
				}
				return dataSet;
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
		/// Mirrors the resource-group cache helper but uses the per-resource cache and groups by
		/// category and resource group. It returns an empty list when no rate card matches.
		/// </summary>
		private List<ConsumedReportSummarize> GetOrganizationAzureConsumedReportsByDaysByResources(int userId, int organizationItemId, int billingYear, int billingMonth, int startDay, int endDay, string currency, string region, bool onCollecting)
		{
			List<ConsumedReportSummarize> collection = new List<ConsumedReportSummarize>();
			Organization organization = _organizationController.Value.GetOrganization(organizationItemId, false);
			int MarginPercent = int.Parse(_packageController.Value.GetPackageQuotaWithoutRefreshLicense(organization.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue.ToString());
			int azureBillingPeriodStartDay = _azureSubscriptionsController.Value.GetAzureBillingPeriodStartDay(userId);
			var rateCards = new List<RateCard>();
			var data = Singleton<AzureDataProvider>.Inst.GetAzureRateCards();
			ObjectUtils.FillCollectionFromDataSet(rateCards, data);
			RateCard rateCard = rateCards.FirstOrDefault(r => r.Currency == currency && r.Region == region);
			if (rateCard != null)
			{
				using (var uow = new UnitOfWork(IsolationLevel.RepeatableRead))
				{
					try
					{
						// Recalculation starts when collecting is requested or when the resource
						// cache lacks endDay. It then stops at the first day, counted backwards,
						// whose ExternalPrice total agrees within 0.0009.
						bool updateCache = onCollecting || !Singleton<AzureDataProvider>.Inst.CheckConsumedReportByResourcesSummarizeCacheExisting(organizationItemId, billingYear, billingMonth, endDay, uow);
						for (int day = endDay; day >= startDay; day--)
						{
							List<ConsumedReportSummarize> collectionByDay;
							if (updateCache)
							{
								var consumedReport = Singleton<AzureDataProvider>.Inst.GetOrganizationAzureConsumedReport(_systemController, organizationItemId, rateCard.Id, billingYear, billingMonth, azureBillingPeriodStartDay, day, MarginPercent);
								// Unlike the resource-group helper, the raw report is fetched and
								// grouped inline.
								collectionByDay = GroupReportByCategoryAndResourceGroup(consumedReport, userId, organizationItemId, billingYear, billingMonth, day);
								var cachedCollectionByDay = Singleton<AzureDataProvider>.Inst.GetConsumedReportByResourcesSummarizeCache(userId, organizationItemId, billingYear, billingMonth, day);
								// Only a day whose fresh total differs from the cached total is
								// rewritten.
								if (Math.Abs(collectionByDay.Sum(item => item.ExternalPrice) - cachedCollectionByDay.Sum(item => item.ExternalPrice)) > 0.0009)
								{
									Singleton<AzureDataProvider>.Inst.UpdateConsumedReportByResourcesSummarizeCache(collectionByDay, uow, onCollecting);
								}
								else
								{
									updateCache = false;
								}
							}
							else
							{
								collectionByDay = Singleton<AzureDataProvider>.Inst.GetConsumedReportByResourcesSummarizeCache(userId, organizationItemId, billingYear, billingMonth, day);
							}
							collection.AddRange(collectionByDay);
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

			return collection;
		}

		/// <summary>
		/// One summary per pair of "category/subcategory" and lower-cased resource group. The
		/// stored group name is the smallest original spelling, and costs, prices and margins are
		/// summed.
		/// </summary>
		private List<ConsumedReportSummarize> GroupReportByCategoryAndResourceGroup(ConsumedReport consumedReport, int userId, int organizationItemId, int billingYear, int billingMonth, int i)
		{
			return consumedReport.ReportItems.GroupBy(item => new { ResourceCategory = item.ResourceCategory + "/" + item.ResourceSubcategory, ResourceGroup = item.ResourceGroup.ToLower() }, (items) => new ConsumedReportSummarize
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
