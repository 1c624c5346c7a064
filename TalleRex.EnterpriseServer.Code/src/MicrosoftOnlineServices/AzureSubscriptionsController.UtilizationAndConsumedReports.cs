/*
 * Reads and records Azure plan data for organizations and turns consumption data into Excel
 * workbooks. Subscription id lookups first use the ids cached in an organization's O365 settings;
 * otherwise they ask the partner service, retrying on an empty answer, and write the result back.
 * Utilization processing pulls previous-period and then current-period records through the default
 * partner proxy, groups them by customer and hands each group to a caller's callback with the
 * matching organization id. The report methods run inside task-manager scopes, build sheet columns
 * through ReportsManager and render them with ExcelReportGenerator. The aggregated report can also
 * be queued as a one-time scheduled task.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        public string[] GetAzurePlanSubscriptions(int itemId)
        {
            // Resolves the proxy and loads the organization's O365 settings in one call; every
            // later branch depends on these settings.
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
            // Without a tenant id there is no customer to query, so an empty array comes back.
            if (!o365Settings.TenantId.HasValue)
            {
                return [];
            }
            // Cached ids win: once a non-empty list has been saved by a previous call, no partner
            // request is made.
            if (o365Settings.OrganizationAzureSettings != null && o365Settings.OrganizationAzureSettings.SubscriptionsIds.Any())
            {
                return o365Settings.OrganizationAzureSettings.SubscriptionsIds;
            }
            // Without Azure settings there is no plan id to query, and this branch returns null,
            // not an empty array.
            if (o365Settings.OrganizationAzureSettings == null)
            {
                return null;
            }
            // The "D" format gives the hyphenated 36-character GUID string, which is passed to the
            // proxy as the customer id.
            var customerId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
            var azurePlanSubscriptions = mos.GetAzurePlanSubscriptionsFullInfo(customerId, o365Settings.OrganizationAzureSettings.AzurePlanId);
            if (azurePlanSubscriptions == null || !azurePlanSubscriptions.Any())
            {
                // An empty or null first answer triggers Utils.RepeatingRunAttempts with arguments
                // 5 and 10000, which reruns the lookup until the lambda reports a non-empty list;
                // the lambda assigns the outer variable, so the last attempt's result is used
                // below.
                var microsoftProviderEndpointsRunWithRepeatWorkaroundIsEnabled = Utils.RepeatingRunAttempts(5, 10000, () =>
                {
                    azurePlanSubscriptions = mos.GetAzurePlanSubscriptionsFullInfo(customerId, o365Settings.OrganizationAzureSettings.AzurePlanId);
                    return azurePlanSubscriptions != null && azurePlanSubscriptions.Any();
                });
                // A false result from the retry helper means no attempt returned any subscription,
                // so only a warning is written and processing continues with whatever the last
                // attempt returned.
                if (!microsoftProviderEndpointsRunWithRepeatWorkaroundIsEnabled)
                {
                    // ReSharper disable once LocalizableElement
                    _taskManager.WriteWarning("GetAzurePlanSubscriptions is not return SubscriptionsIds. ReSave subscriptions settings after same time.");
                }
            }
            // A null list becomes an empty array, so the join, the save and the return below never
            // see null.
            var subscriptionIds = azurePlanSubscriptions?.Select(s => s.Id).ToArray() ?? Array.Empty<string>();
            // ReSharper disable once LocalizableElement
            _taskManager.Write("AzurePlanSubscriptionIds = '" + string.Join(";", subscriptionIds) + "'");
            // The ids are saved even when empty; because the cache check needs Any(), an empty
            // saved list sends the next call back to the partner service.
            o365Settings.OrganizationAzureSettings.SubscriptionsIds = subscriptionIds;
            _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
            // Returns a fresh copy, so callers cannot change the array now stored in the settings
            // object.
            return subscriptionIds.ToArray();
        }

        public bool SubscriptionIsAzurePlan(int itemId, string subscriptionId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
            if (!o365Settings.TenantId.HasValue)
            {
                return false;
            }
            // Any stored Azure plan subscription id for the organization makes this return true
            // without a partner call.
            if (o365Settings.OrganizationAzureSettings != null && o365Settings.OrganizationAzureSettings.SubscriptionsIds.Any())
            {
                return true;
            }
            return SubscriptionIsAzurePlan(o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture), subscriptionId, mos);
        }

        /// <summary>
        /// Is subscription an azure plan for specified customer?
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <param name="subscriptionId">Subscription Id</param>
        /// <param name="mos">MicrosoftOnlineServicesProxy</param>
        /// <returns>bool</returns>
        private static bool SubscriptionIsAzurePlan(string customerId, string subscriptionId, MicrosoftOnlineServicesProxy mos)
        {
            // The subscription counts as an Azure plan when its OrderId does not parse as a GUID;
            // a GUID OrderId yields false.
            return !Guid.TryParse(mos.GetCustomerSubscription(customerId, subscriptionId).OrderId, CultureInfo.InvariantCulture, out var _);
        }

        /// <summary>
        /// Checks whether the exception (or any inner exception) indicates that an Azure plan
        /// subscription cannot be reactivated, e.g. because the subscription is not eligible
        /// to be auto-renewed or reactivated.
        /// </summary>
        /// <param name="ex">Exception to inspect.</param>
        /// <returns>True if the exception indicates an ineligible Azure plan subscription.</returns>
        private static bool IsAzurePlanReactivationIneligible(Exception ex)
        {
            // Walks the exception and each inner exception in turn, so a match deep in a wrapped
            // exception still counts.
            for (var current = ex; current != null; current = current.InnerException)
            {
                var message = current.Message;
                // Null or empty messages are skipped rather than ending the walk.
                if (string.IsNullOrEmpty(message))
                {
                    continue;
                }
                // All three substring tests ignore case, and any single match is enough; for
                // example an outer message without any of them but an inner one containing "not
                // eligible to be reactivated" returns true.
                if (message.IndexOf("800093", StringComparison.OrdinalIgnoreCase) >= 0
                    || message.IndexOf("not eligible to be auto-renewed", StringComparison.OrdinalIgnoreCase) >= 0
                    || message.IndexOf("not eligible to be reactivated", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            // Reached only when no exception in the chain matched, including when ex itself is
            // null.
            return false;
        }

        /// <summary>
        /// Every call throws NotImplementedException; none of the arguments are read.
        /// </summary>
        [Obsolete("This method is deprecated and will be removed in future versions.")]

        public void ProcessAzurePlanUtilizationRecords(int rootPackageId, string taskName, Action<int, UtilizationRecordAzurePlan[]> action, bool useAdditionalSubscriptions = false)
        {
            throw new NotImplementedException("This method is deprecated and will be removed in future versions.");
        }

        public void ProcessAzurePlanUtilizationRecordsV2(int rootPackageId, string taskName, Action<int, UtilizationRecordAzurePlan[]> action)
        {
            // The task scope is disposed when the block exits, whether normally or through one of
            // the rethrows below.
            using (_ = _taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", taskName))
            {
                try
                {
                    _taskManager.Write("Process started");
                    // The billing currency from the partner billing profile is passed to both
                    // period requests, so both use the same currency.
                    var currency = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(rootPackageId).BillingCurrency;
                    var msolServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();
                    // One proxy for the default service is created once and reused for both
                    // periods.
                    var partnerCenterProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(msolServiceId, 0);

                    try
                    {
                        try
                        {
                            // Any failure for the previous period is swallowed here, so the
                            // current period is still processed; the failure itself was already
                            // logged inside ProcessUtilizationRecordsForPeriod.
                            ProcessUtilizationRecordsForPeriod(action, partnerCenterProxy, currency, AzurePlanInvoicePeriod.Previous);
                        }
                        catch
                        {
                            //skip previous month error
                        }
                        // A failure for the current period is logged by the catch below and not
                        // rethrown, so the task ends normally.
                        ProcessUtilizationRecordsForPeriod(action, partnerCenterProxy, currency, AzurePlanInvoicePeriod.Current);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is rethrown at both levels so it reaches the caller instead
                        // of being logged as an error.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex);
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // WriteError returns the exception it logs, which is rethrown here for
                    // failures outside the period processing, such as loading the currency or the
                    // proxy.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        private void ProcessUtilizationRecordsForPeriod(Action<int, UtilizationRecordAzurePlan[]> action, MicrosoftOnlineServicesProxy mos, string currency, AzurePlanInvoicePeriod azurePlanInvoicePeriod)
        {
            // Checked before the remote call, so a cancelled task stops before requesting either
            // period.
            _taskManager.InterruptionPoint();
            UtilizationRecordAzurePlan[] utilizations;
            var period = azurePlanInvoicePeriod == AzurePlanInvoicePeriod.Previous ? "Previous" : "Current";
            try
            {
                utilizations = mos.GetAzurePlanUtilizationRecordsV2(currency, azurePlanInvoicePeriod);
                // Logs how many records arrived before any grouping or matching.
                _taskManager.Write($"{period} month data got from server. '$count={utilizations.Length}.");
            }
            catch (Exception ex)
            {
                _taskManager.Write($"Fail attempt of get Utilization records for {period} month. {ex}");
                // Rethrows after logging so the caller decides whether the failure is fatal.
                throw;
            }

            // Records are grouped by CustomerId, so the callback runs once per customer rather
            // than once per record; for example 3 records for customer A and 2 for B give two
            // groups of 3 and 2.
            var data = utilizations.GroupBy(u => u.CustomerId)
                .Select(plans => new
                {
                    plans.Key,
                    UtilizationRecords = plans.Select(p => p).ToArray()
                });
            foreach (var rd in data)
            {
                // Each group triggers its own lookup, which reads the O365 settings of every
                // organization.
                var organization = GetOrganizationByCustomerId(rd.Key);
                // Groups whose customer id matches no organization tenant are skipped without a
                // log entry; in the example above, if B has no organization the callback runs
                // once, with A's organization id and its 3 records.
                if (organization != null)
                {
                    // With a null callback the records are fetched and matched but nothing is done
                    // with them.
                    action?.Invoke(organization.Id, rd.UtilizationRecords);
                }
            }
        }

        private Organization GetOrganizationByCustomerId(string customerId)
        {
            // Settings without a tenant id are filtered out first, because the next step reads
            // TenantId.Value.
            var organizationInfoWithOrgId = _organizationController.Value.GetAllOrganizationSettingsWithOrgId<OrganizationO365Settings>("O365Settings")
                .Where(s => s.Item2.TenantId.HasValue)
                .FirstOrDefault(s => s.Item2.TenantId.Value.ToString("D").EqualsCI(customerId));
            if (organizationInfoWithOrgId == null)
            {
                return null;
            }

            // Item1 carries the organization id paired with the matched settings.
            var organizationId = organizationInfoWithOrgId.Item1;
            // The organization itself is loaded by id, so a settings match without a stored
            // organization depends on what GetOrganization returns.
            return _organizationController.Value.GetOrganization(organizationId, false);
        }

        private int GetAzureSubscriptionCode(int itemId, string subscriptionId)
        {
            // The context is disposed after the lookup, or after the insert when the subscription
            // is new.
            using (var db = _dbContextFactory.Create())
            {
                // new Guid throws FormatException when subscriptionId is not a GUID string, before
                // any row is read or written.
                var subscription = db.AzureSubscriptions
                    .FirstOrDefault(subscription => subscription.OrganizationItemId == itemId && subscription.SubscriptionId == new Guid(subscriptionId));
                // An existing row for this organization and subscription pair returns its stored
                // Code unchanged.
                if (subscription is not null)
                {
                    return subscription.Code;
                }
                // Otherwise a row with only the organization and subscription is inserted.
                subscription = new AzureSubscriptionsEntity
                {
                    OrganizationItemId = itemId,
                    SubscriptionId = new Guid(subscriptionId)
                };
                db.AzureSubscriptions.Add(subscription);
                db.SaveChanges();
                // Code is read only after SaveChanges, so a value set by the store on insert is
                // picked up.
                return subscription.Code;
            }
        }

        /// <summary>
        /// Gets the organizations azure consumed report excel data.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="customerItemId">The customer item id.</param>
        /// <param name="billingYear">The billing year.</param>
        /// <param name="billingMonth">The billing month.</param>
        /// <param name="billingPeriodStartDay">The billing period start day.</param>
        /// <param name="isAdminFormat">if set to <c>true</c> [is admin format].</param>
        /// <returns>excel data</returns>
        public MemoryStream GetOrganizationsAzureConsumedReportExcelData(int packageId, int customerItemId, int billingYear, int billingMonth, int billingPeriodStartDay, bool isAdminFormat = true)
        {
            // The task scope groups the log entries of this report run, and any failure is logged
            // before it is rethrown.
            using (_ = _taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_CONSUMED_REPORT"))
            {
                try
                {
                    // Both the consumed records and the workbook are produced in the same scope,
                    // so an error in either is logged against this task.
                    var reports = GetAzureConsumedReports( billingYear, billingMonth, billingPeriodStartDay, packageId, customerItemId);
                    return GetOrganizationsAzureConsumedReportExcelData(isAdminFormat, reports);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Gets the organizations azure consumed report excel data.
        /// </summary>
        /// <param name="isAdminFormat">if set to <c>true</c> [is admin format].</param>
        /// <param name="reports">The reports.</param>
        /// <returns></returns>
        public MemoryStream GetOrganizationsAzureConsumedReportExcelData(bool isAdminFormat, List<ConsumedReport> reports)
        {
            // The per-line sheet is always present; isAdminFormat is passed through to choose its
            // column layout.
            var columns = ReportsManager.GenerateConsumedReportExcelData(reports, isAdminFormat, _organizationController.Value, this);
            var listSheets = new List<ExcelSheetReportData> { new()
            {
                Name = "ConsumedReport",
                Columns = columns
            } };
            // Admin format adds a second sheet that aggregates the same reports, so admin
            // workbooks have two sheets and others have one.
            if (isAdminFormat)
            {
                var aggeregatedReports = ReportsManager.GenerateConsumedReportAggregatedExcelData(reports, this, _packageController.Value, _organizationController.Value);
                listSheets.Add(new ExcelSheetReportData
                {
                    Name = "AggregatedConsumedReport",
                    Columns = aggeregatedReports
                });
            }
            // Sheets appear in the workbook in list order, so the detail sheet comes first.
            var excelGenerator = new ExcelReportGenerator(listSheets);
            return excelGenerator.Generate();
        }

        /// <summary>
        /// Gets the azure consumed report.
        /// </summary>
        /// <param name="billingYear">The billing year.</param>
        /// <param name="billingMonth">The billing month.</param>
        /// <param name="organizationItemId">The organization item id.</param>
        /// <returns></returns>
        public ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, int organizationItemId)
        {
            var organization = _organizationController.Value.GetOrganization(organizationItemId, false);
            var user = _packageController.Value.GetPackageOwner(organization.PackageId);
            // The package owner's Azure policy settings hold the billing policy text read next.
            var userSettings = _userController.Value.GetUserSettings(user.UserId, UserSettings.AZURE_POLICY);
            var pricePackageText = userSettings[UserSettings.AZURE_BILLING_POLICY];
            // Only the first ';'-separated field is used and must be an integer; for example
            // "12;x" gives 12, while a non-numeric first field makes int.Parse throw.
            var pricePackage = int.Parse(pricePackageText.Split(';')[0]);
            // When no report matches, an empty ConsumedReport is returned, so callers never
            // receive null.
            return GetAzureConsumedReports(billingYear, billingMonth, pricePackage, organization.PackageId, organizationItemId).FirstOrDefault() ?? new ConsumedReport();
        }

        /// <summary>
        /// Generates the aggregated consumption report data.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="billingYearFrom">The billing year from.</param>
        /// <param name="billingMonthFrom">The billing month from.</param>
        /// <param name="billingYearTo">The billing year to.</param>
        /// <param name="billingMonthTo">The billing month to.</param>
        /// <returns></returns>
        public byte[] GenerateAggregatedConsumptionReportData(int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo)
        {
            var user = _securityContext.User;
            // Access depends on the effective user's role, so only an Administrator gets past the
            // check below.
            var isPeServer = _userController.Value.GetUser(user.EffectiveUserId).Role == UserRole.Administrator;
            if (!isPeServer)
            {
                throw new Exception("Only serveradmin has access.");
            }
            // MemoryStream.ToArray copies the whole buffer whatever the stream's position, so the
            // returned bytes are the full workbook.
            return GetAggregatedConsumptionReportExcelData(itemId, billingYearFrom, billingMonthFrom, billingYearTo, billingMonthTo).ToArray();
        }

        public int RunGenerateAggregatedConsumptionReportDataTask(int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo, UserInfo userForNotification)
        {
            // The organization supplies the package the task is created under and the name shown
            // in the task title.
            var organization = _organizationController.Value.GetOrganization(itemId, false);
            // Each value is stored as a string typed Int32 under its parameter id; the task reads
            // them back by these ids.
            var taskParameters = new List<ScheduleTaskParameterInfo>
            {
                new ScheduleTaskParameterInfo
                {
                    // ToString uses the current culture; for ints this gives the plain digits for
                    // normal values.
                    DataType = ScheduleTaskParameterType.Int32,
                    ParameterId = "ITEM_ID",
                    ParameterValue = itemId.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int32,
                    ParameterId = "USER_FOR_NOTIFY_ID",
                    ParameterValue = userForNotification.Id.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int32,
                    ParameterId = "BILLING_MONTH_FROM",
                    ParameterValue = billingMonthFrom.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int32,
                    ParameterId = "BILLING_YEAR_FROM",
                    ParameterValue = billingYearFrom.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int32,
                    ParameterId = "BILLING_MONTH_TO",
                    ParameterValue = billingMonthTo.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int32,
                    ParameterId = "BILLING_YEAR_TO",
                    ParameterValue = billingYearTo.ToString()
                }
            };
            // Returns the new schedule id, so the caller can refer to the queued task instead of
            // waiting for the workbook.
            var scheduleId = _schedulerController.Value.CreateOneTimeTask(organization.PackageId, "SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT",
                "Azure Aggregated Consumption report: '" + organization.Name + "'", taskParameters.ToArray(), int.MaxValue, 1);
            return scheduleId;
        }

        /// <summary>
        /// Gets the azure consumed report excel data.
        /// </summary>
        /// <param name="customerItemId">The customer item id.</param>
        /// <param name="billingYearFrom">The billing year from.</param>
        /// <param name="billingMonthFrom">The billing month from.</param>
        /// <param name="billingYearTo">The billing year to.</param>
        /// <param name="billingMonthTo">The billing month to.</param>
        /// <returns>Excel Data</returns>
        private MemoryStream GetAggregatedConsumptionReportExcelData(int customerItemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo)
        {
            // A separate task name keeps aggregated report runs apart from the per-period consumed
            // report runs in the task log.
            using (_ = _taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AGGREGATED_CONSUMED_REPORT"))
            {
                try
                {
                    // Any error from building the report or rendering it is logged through
                    // WriteError and rethrown.
                    return GetAggregatedConsumptionReportExcelData(GetAggregatedConsumptionReport(billingYearFrom, billingMonthFrom, billingYearTo, billingMonthTo, customerItemId));
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Gets the aggregated consumption report excel data.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <returns></returns>
        private static MemoryStream GetAggregatedConsumptionReportExcelData(AggregatedConsumedReport report)
        {
            // The aggregated report yields a single sheet with no admin or customer variant.
            var columns = ReportsManager.GenerateAggregatedConsumedReportExcelData(report);
            var excelGenerator = new ExcelReportGenerator(new List<ExcelSheetReportData> { new()
            {
                Name = "AggregatedConsumedReport",
                Columns = columns
            } });
            // Returns the generated workbook stream to the caller;
            // GenerateAggregatedConsumptionReportData turns it into a byte array.
            return excelGenerator.Generate();
        }
    }
}
