/*
 * Builds column-oriented spreadsheet data for Azure usage reports in three shapes: a
 * month-by-resource-group price matrix, a line-item listing per organization and subscription with
 * subtotals, and a per-customer summary that flags consumption with nothing to bill it against.
 * Each report is a list of ExcelSheetColumn whose Values lists grow together, so a row is the set
 * of values at one index across all columns. A row is usually added by appending null to every
 * column with AddColumnsEmptyValues, and then single cells of that newest row are filled by
 * SetColumnLastValue, which finds a column by its header text. Header strings are therefore both
 * the displayed titles and the lookup keys, kept in the static fields at the end of the class.
 * Cell strings carry prefixes from ExcelReportGenerator such as Bold, Number2, Number4, Red,
 * CenterAlign and ColumnNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    /// <summary>
    /// Holds no mutable state: each method works only on column lists it builds or is given, so
    /// calls don't depend on one another.
    /// </summary>
    public static class ReportsManager
    {
        /// <summary>
        /// Produces one header row, then one row per month, with a column per resource group of the
        /// first month, each followed by a column per category of that group; a null report throws
        /// ArgumentNullException.
        /// </summary>
        public static IEnumerable<ExcelSheetColumn> GenerateAggregatedConsumedReportExcelData(AggregatedConsumedReport report)
        {
            ArgumentNullException.ThrowIfNull(report);

            // An empty Items list yields a single header-only column, so callers still get a sheet
            // to render.
            if (!report.Items.Any())
            {
                var aggregatedConsumedReportDataNotAvailable = new ExcelSheetColumn
                {
                    Name = "Azure Usage data not available",
                    Width = 10,
                    Values = [],
                };
                return new List<ExcelSheetColumn>
                {
                    aggregatedConsumedReportDataNotAvailable,
                };
            }

            // Month, Budget and Price headers use style index 9, as category headers do, while
            // resource group headers use 10.
            var aggregatedConsumedMonth = new ExcelSheetColumn
            {
                Name = "Month",
                Width = 15,
                Values = [],
                NameStyleIndex = 9,
            };
            var aggregatedConsumedBudget = new ExcelSheetColumn
            {
                Name = "Budget",
                Width = 15,
                Values = [],
                NameStyleIndex = 9,
            };
            var aggregatedConsumedPrice = new ExcelSheetColumn
            {
                Name = "Price",
                Width = 15,
                Values = [],
                NameStyleIndex = 9,
            };
            // These three columns must stay at positions 0, 1 and 2, because the month loop writes
            // to them by index.
            var excelSheetColumns = new List<ExcelSheetColumn>
            {
                aggregatedConsumedMonth,
                aggregatedConsumedBudget,
                aggregatedConsumedPrice,
            };

            // The layout comes only from the first month, with groups sorted by ResourceGroup and
            // categories by CategorySubCategory; the month loop sorts the same way so positions
            // line up. Example: groups A (categories x, y) and B (category z) give columns 3 = A,
            // 4 = x, 5 = y, 6 = B, 7 = z.
            foreach (var group in report.Items.First().Items.OrderBy(r => r.ResourceGroup))
            {
                excelSheetColumns.Add(new ExcelSheetColumn
                {
                    Name = $"Resource Group\n[{group.ResourceGroup}]",
                    Width = 25,
                    Values = [],
                    NameStyleIndex = 10,
                });
                foreach (var category in group.Items.OrderBy(r => r.CategorySubCategory))
                {
                    excelSheetColumns.Add(new ExcelSheetColumn
                    {
                        Name = category.CategorySubCategory ?? string.Empty,
                        Width = 25,
                        Values = [],
                        NameStyleIndex = 9,
                    });
                }
            }

            // Header block: a blank row, a row holding "Organization:" under Month and the bold
            // organization name under Budget, then another blank row.
            AddColumnsEmptyValues(excelSheetColumns);
            AddColumnsEmptyValues(excelSheetColumns);
            SetColumnLastValue(excelSheetColumns, excelSheetColumns[0].Name, "Organization:");
            SetColumnLastValue(excelSheetColumns, excelSheetColumns[1].Name, ExcelReportGenerator.Bold + report.OrganizationName);
            AddColumnsEmptyValues(excelSheetColumns);

            // Each month appends a value straight to Month, Budget, Price and to each group and
            // category column it reaches, without a blank row first; Budget repeats the
            // report-wide value in every month.
            foreach (var monthlyConsumedReport in report.Items)
            {
                excelSheetColumns[0].Values.Add(monthlyConsumedReport.Month ?? string.Empty);
                excelSheetColumns[1].Values.Add($"{ExcelReportGenerator.Number2}{report.Budget}");
                excelSheetColumns[2].Values.Add($"{ExcelReportGenerator.Number2}{monthlyConsumedReport.ExternalPrice}");

                // Pre-incremented before each write, so the first resource group lands in column
                // 3, as in the layout example.
                var i = 2; // skip month, budget, and price
                // Matching is by position only: resource group names of later months are never
                // compared with the header names.
                foreach (var resourceGroup in monthlyConsumedReport.Items.OrderBy(r => r.ResourceGroup))
                {
                    // Once i reaches the column count, the indexer throws and the catch covers
                    // only the current resource group: cells written earlier in the same month
                    // stay, and the next group, whose index is also past the end, is tried and
                    // caught the same way.
                    try
                    {
                        i++;
                        excelSheetColumns[i].Values.Add($"{ExcelReportGenerator.Number2}{resourceGroup.ExternalPrice}");
                        foreach (var category in resourceGroup.Items.OrderBy(r => r.CategorySubCategory))
                        {
                            i++;
                            excelSheetColumns[i].Values.Add($"{ExcelReportGenerator.Number2}{category.ExternalPrice}");
                        }
                    }
                    catch
                    {
                        // months whose resource groups do not match the column layout are skipped
                    }
                }
            }

            return excelSheetColumns;
        }

        /// <summary>
        /// Uses the admin layout, with the Ext Cost, Margin and Billed columns included.
        /// </summary>
        public static IEnumerable<ExcelSheetColumn> GenerateConsumedReportExcelData(IEnumerable<ConsumedReport> consumedReports, IOrganizationController organizationController, IAzureSubscriptionsController azureSubscriptionsController)
        {
            return GenerateConsumedReportExcelData(consumedReports, true, organizationController, azureSubscriptionsController);
        }

        /// <summary>
        /// Lists every usage item per organization, grouped by subscription, with subscription,
        /// organization and grand totals; null controllers throw ArgumentNullException, and a null
        /// consumedReports throws from ToArray.
        /// </summary>
        public static IEnumerable<ExcelSheetColumn> GenerateConsumedReportExcelData(IEnumerable<ConsumedReport> consumedReports, bool isAdminFormat, IOrganizationController organizationController, IAzureSubscriptionsController azureSubscriptionsController)
        {
            ArgumentNullException.ThrowIfNull(organizationController);
            ArgumentNullException.ThrowIfNull(azureSubscriptionsController);

            // Materialized once because the sequence is enumerated more than once and indexed at
            // [0] for the billing period title.
            var consumedReportsArray = consumedReports as ConsumedReport[] ?? consumedReports.ToArray();
            if (!consumedReportsArray.Any())
            {
                var consumedReportDataNotAvailable = new ExcelSheetColumn
                {
                    Name = "Azure Usage data not available",
                    Width = 10,
                    Values = [],
                };
                return new List<ExcelSheetColumn>
                {
                    consumedReportDataNotAvailable
                };
            }

            // Titles given through the static fields are the ones later looked up by
            // SetColumnLastValue; the rest are only displayed.
            var colStartTime = new ExcelSheetColumn
            {
                Name = _startTimeTitle,
                Width = 25,
                Values = [],
            };

            var colEndTime = new ExcelSheetColumn
            {
                Name = _endTimeTitle,
                Width = 25,
                Values = [],
            };

            var colResourceId = new ExcelSheetColumn
            {
                Name = "ResourceId",
                Width = 40,
                Values = [],
            };

            var colSubscriptionName = new ExcelSheetColumn
            {
                Name = "Subscription Name",
                Width = 40,
                Values = [],
            };

            var colCategory = new ExcelSheetColumn
            {
                Name = "Category",
                Width = 20,
                Values = [],
            };

            var colSubCategory = new ExcelSheetColumn
            {
                Name = "Sub Category",
                Width = 20,
                Values = [],
            };

            var colName = new ExcelSheetColumn
            {
                Name = "Name",
                Width = 30,
                Values = [],
            };

            var colResourceGroup = new ExcelSheetColumn
            {
                Name = "Resource Group",
                Width = 20,
                Values = [],
            };

            var colResource = new ExcelSheetColumn
            {
                Name = _resourceTitle,
                Width = 30,
                Values = [],
            };

            var colConsumed = new ExcelSheetColumn
            {
                Name = _consumedTitle,
                Width = 15,
                Values = [],
            };

            var colUnit = new ExcelSheetColumn
            {
                Name = "Unit",
                Width = 10,
                Values = [],
            };

            var colBillable = new ExcelSheetColumn
            {
                Name = _billableTitle,
                Width = 15,
                Values = [],
            };

            var colPrice = new ExcelSheetColumn
            {
                Name = _rateTitle,
                Width = 15,
                Values = [],
            };

            var colCurrency = new ExcelSheetColumn
            {
                Name = "Currency",
                Width = 10,
                Values = [],
            };

            var colExternalCost = new ExcelSheetColumn
            {
                Name = _extCostTitle,
                Width = 15,
                Values = [],
            };

            var colMargin = new ExcelSheetColumn
            {
                Name = _marginTitle,
                Width = 15,
                Values = [],
            };

            var colExternalPrice = new ExcelSheetColumn
            {
                Name = ExtPriceTitle(isAdminFormat),
                Width = 15,
                Values = [],
            };

            var colBilled = new ExcelSheetColumn
            {
                Name = _billed,
                Width = 15,
                Values = [],
            };

            // The order here is the left-to-right column order of the sheet.
            var result = new List<ExcelSheetColumn>()
            {
                colStartTime,
                colEndTime,
                colResourceId,
                colSubscriptionName,
                colCategory,
                colSubCategory,
                colName,
                colResourceGroup,
                colResource,
                colConsumed,
                colUnit,
                colBillable,
                colPrice,
                colCurrency,
                colExternalCost,
                colMargin,
                colExternalPrice,
                colBilled,
            };

            // The customer layout drops Ext Cost, Margin and Billed. Any SetColumnLastValue call
            // for those titles must stay behind an isAdminFormat check, since First throws
            // InvalidOperationException when no column matches. Item rows still add to these
            // column objects directly, which leaves result unchanged.
            if (!isAdminFormat)
            {
                result.Remove(colExternalCost);
                result.Remove(colMargin);
                result.Remove(colBilled);
            }
            // Marker row numbering Billable 1, Rate 2, Ext Cost 3, Margin 4 and Ext Price 5, the
            // numbers the titles "Ext Cost (=1*2)" and "Ext Price (=3+4)" refer to; in the
            // customer layout the price column, titled "Cost", gets 3.
            AddColumnsEmptyValues(result);
            SetColumnLastValue(result, _billableTitle, $"{ExcelReportGenerator.ColumnNumber}1");
            SetColumnLastValue(result, _rateTitle, $"{ExcelReportGenerator.ColumnNumber}2");
            if (isAdminFormat)
            {
                SetColumnLastValue(result, _extCostTitle, $"{ExcelReportGenerator.ColumnNumber}3");
                SetColumnLastValue(result, _marginTitle, $"{ExcelReportGenerator.ColumnNumber}4");
                SetColumnLastValue(result, ExtPriceTitle(isAdminFormat), $"{ExcelReportGenerator.ColumnNumber}5");
            }
            else
            {
                SetColumnLastValue(result, ExtPriceTitle(isAdminFormat), $"{ExcelReportGenerator.ColumnNumber}3");
            }
            // The billing period shown comes from the first report only.
            AddConsumedReportTitle(consumedReportsArray[0], result);

            // Grand totals over all organizations, increased by AddSubscriptionSubTotal through
            // ref parameters.
            double reportsExternalCost = 0, reportsMargin = 0, reportsExternalPrice = 0;
            foreach (var consumedReport in consumedReportsArray)
            {
                var organization = organizationController.GetOrganizationO365Settings(consumedReport.OrganizationItemId);
                var subscriptions = Array.Empty<PartnerSubscription>();
                // Only exceptions whose message contains "not found", in any case, are swallowed;
                // subscriptions then stays empty and every group of this organization is labeled
                // "Reservations, etc.". Any other exception ends the whole report.
                try
                {
                    subscriptions = azureSubscriptionsController.GetCustomerAzurePlanSubscriptionsById(consumedReport.OrganizationItemId, organization.OrganizationAzureSettings.AzurePlanId);
                }
                catch (Exception ex) when (ex.Message.Contains("not found", StringComparison.InvariantCultureIgnoreCase))
                {
                    // ignore exceptions when only reservations exist in usage reports
                }

                // A blank row separates organizations, followed by the two organization title
                // rows.
                AddColumnsEmptyValues(result);
                AddConsumedReportOrganizationTitle(consumedReport, result);

                // Per-organization totals start at zero for each report and feed the "Org Sub
                // Total:" row.
                double reportOrgExternalCost = 0, reportOrgMargin = 0, reportOrgExternalPrice = 0;
                // One group per SubscriptionId, sorted by that key, so each subscription gets a
                // title row, its items and a subtotal row.
                var subscriptionReportItems = consumedReport.ReportItems.GroupBy(i => i.SubscriptionId).OrderBy(i => i.Key).ToArray();
                // An organization with no items gets one message row under Start Time and no "Org
                // Sub Total:" row.
                if (subscriptionReportItems.Length == 0)
                {
                    AddColumnsEmptyValues(result);
                    SetColumnLastValue(result, _startTimeTitle, "No Consumption Reported during this period");
                }
                else
                {
                    foreach (var group in subscriptionReportItems)
                    {
                        // Matched on Id with EqualsCI; no match gives null, which the title and
                        // every item row show as "Reservations, etc.".
                        var subscription = Array.Find(subscriptions, s => s.Id.EqualsCI(group.Key));
                        AddConsumedReportOrganizationSubscriptionTitle(result, group.Key, subscription);

                        // Materialized because the items are used both for the rows and for the
                        // subtotal sums.
                        var reportSubscriptionItems = group.ToList();
                        // Each item adds exactly one value to each of the eighteen column objects,
                        // keeping them equal in length; items are ordered by start time.
                        foreach (var item in reportSubscriptionItems.OrderBy(i => i.StartDateTime))
                        {
                            // The "s" pattern yields a sortable yyyy-MM-ddTHH:mm:ss text whose
                            // layout doesn't change with the culture passed.
                            colStartTime.Values.Add(item.StartDateTime.ToString("s", global::System.Globalization.CultureInfo.CurrentCulture));
                            colEndTime.Values.Add(item.EndDateTime.ToString("s", global::System.Globalization.CultureInfo.CurrentCulture));
                            colResourceId.Values.Add(item.ResourceId);
                            colSubscriptionName.Values.Add(subscription?.FriendlyName ?? "Reservations, etc.");
                            colCategory.Values.Add(item.ResourceCategory);
                            colSubCategory.Values.Add(item.ResourceSubcategory);
                            colName.Values.Add(item.ResourceName);
                            colResourceGroup.Values.Add(item.ResourceGroup);
                            colResource.Values.Add(item.Resource);
                            // Numbers use the invariant culture so the decimal separator is always
                            // a dot, whatever the server culture.
                            colConsumed.Values.Add(item.Consumed.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                            colUnit.Values.Add(item.Unit);
                            colBillable.Values.Add(item.Billable.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                            // The admin layout shows Price under Rate; the customer layout shows
                            // PriceWithMargin instead.
                            colPrice.Values.Add(isAdminFormat
                                ? ExcelReportGenerator.Number4 + item.BillableItem.Price.ToString(global::System.Globalization.CultureInfo.InvariantCulture)
                                : ExcelReportGenerator.Number4 + item.BillableItem.PriceWithMargin.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                            colCurrency.Values.Add(item.Currency);
                            colExternalCost.Values.Add(ExcelReportGenerator.Number4 + item.ExternalCost.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                            colMargin.Values.Add(ExcelReportGenerator.Number4 + item.Margin.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                            colExternalPrice.Values.Add(ExcelReportGenerator.Number4 + item.ExternalPrice.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                            // Billed reads "Yes" for items marked IsAccounted and "No" otherwise.
                            colBilled.Values.Add(ExcelReportGenerator.CenterAlign + (item.IsAccounted ? "Yes" : "No"));
                        }
                        // Appends the subscription subtotal row and adds its sums to both the
                        // organization and the grand totals.
                        AddSubscriptionSubTotal(isAdminFormat,
                            result,
                            reportSubscriptionItems,
                            ref reportOrgExternalCost,
                            ref reportOrgMargin,
                            ref reportOrgExternalPrice,
                            ref reportsExternalCost,
                            ref reportsMargin,
                            ref reportsExternalPrice);
                    }

                    // Written once after all subscriptions of an organization, from the totals
                    // collected by the subtotal calls.
                    AddReportTotal(isAdminFormat,
                        result,
                        reportOrgExternalCost,
                        reportOrgMargin,
                        reportOrgExternalPrice,
                        "Org Sub Total:");
                }
            }

            // The grand total row is always appended, showing zeros when no organization had
            // items.
            AddReportTotal(isAdminFormat, result, reportsExternalCost, reportsMargin, reportsExternalPrice, "Total:");

            if (!colStartTime.Values.Any())
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Appends a blank row and a total row, with the title under Resource. Ext Cost and Margin
        /// are filled only in the admin layout, and the price column is found through ExtPriceTitle
        /// with the same flag that built the columns.
        /// </summary>
        private static void AddReportTotal(bool isAdminFormat, List<ExcelSheetColumn> columns, double totalExternalCost, double totalMargin, double totalExternalPrice, string title)
        {
            AddColumnsEmptyValues(columns);
            AddColumnsEmptyValues(columns);
            SetColumnLastValue(columns, _resourceTitle, title);
            if (isAdminFormat)
            {
                SetColumnLastValue(columns, _extCostTitle, ExcelReportGenerator.Number4 + totalExternalCost.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                SetColumnLastValue(columns, _marginTitle, ExcelReportGenerator.Number4 + totalMargin.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
            }
            SetColumnLastValue(columns, ExtPriceTitle(isAdminFormat), ExcelReportGenerator.Number4 + totalExternalPrice.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sums ExternalCost, Margin and ExternalPrice over one subscription's items, writes them
        /// into a new row and adds them to both sets of ref totals. Example: ExternalPrice values
        /// 10.5 and 4.25 give 14.75, added to the organization and grand totals.
        /// </summary>
        private static void AddSubscriptionSubTotal(
            bool isAdminFormat,
            List<ExcelSheetColumn> columns,
            List<ConsumedReportItem> reportSubscriptionItems,
            ref double reportOrgExternalCost,
            ref double reportOrgMargin,
            ref double reportOrgExternalPrice,
            ref double reportsExternalCost,
            ref double reportsMargin,
            ref double reportsExternalPrice)
        {
            AddColumnsEmptyValues(columns);
            // The row is appended even for an empty list; it then stays blank and no total
            // changes.
            if (reportSubscriptionItems.Count > 0)
            {
                SetColumnLastValue(columns, _resourceTitle, "Subscription Sub Total:");
                var subExternalCost = reportSubscriptionItems.Sum(i => i.ExternalCost);
                var subMargin = reportSubscriptionItems.Sum(i => i.Margin);
                var subExternalPrice = reportSubscriptionItems.Sum(i => i.ExternalPrice);
                if (isAdminFormat)
                {
                    SetColumnLastValue(columns, _extCostTitle, ExcelReportGenerator.Number4 + subExternalCost.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                    SetColumnLastValue(columns, _marginTitle, ExcelReportGenerator.Number4 + subMargin.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                }
                SetColumnLastValue(columns, ExtPriceTitle(isAdminFormat), ExcelReportGenerator.Number4 + subExternalPrice.ToString(global::System.Globalization.CultureInfo.InvariantCulture));

                reportOrgExternalCost += subExternalCost;
                reportOrgMargin += subMargin;
                reportOrgExternalPrice += subExternalPrice;

                reportsExternalCost += subExternalCost;
                reportsMargin += subMargin;
                reportsExternalPrice += subExternalPrice;
            }
        }

        /// <summary>
        /// One summary row per report with billed amount, price and billing flags, then a total row
        /// and, if needed, a section of customers whose consumption can't be billed; null
        /// controllers throw ArgumentNullException.
        /// </summary>
        public static IEnumerable<ExcelSheetColumn> GenerateConsumedReportAggregatedExcelData(IEnumerable<ConsumedReport> consumedReports, IAzureSubscriptionsController azureSubscriptionsController,
            IPackageController packageController, IOrganizationController organizationController)
        {
            ArgumentNullException.ThrowIfNull(azureSubscriptionsController);
            ArgumentNullException.ThrowIfNull(packageController);
            ArgumentNullException.ThrowIfNull(organizationController);

            var consumedReportsArray = consumedReports as ConsumedReport[] ?? consumedReports.ToArray();
            if (!consumedReportsArray.Any())
            {
                var consumedReportDataNotAvailable = new ExcelSheetColumn
                {
                    Name = "Azure Usage data not available",
                    Width = 10,
                    Values = [],
                };
                return new List<ExcelSheetColumn>
                {
                    consumedReportDataNotAvailable,
                };
            }

            var customerReport = new ExcelSheetColumn
            {
                Name = "Customer",
                Width = 25,
                Values = [],
            };

            var billedAmount = new ExcelSheetColumn
            {
                Name = "Billed Amount, $",
                Width = 15,
                Values = [],
            };

            var price = new ExcelSheetColumn
            {
                Name = "Price, $",
                Width = 15,
                Values = [],
            };

            var startBillingTime = new ExcelSheetColumn
            {
                Name = "Start Billing Date",
                Width = 25,
                Values = [],
            };

            var enabledForAzure = new ExcelSheetColumn
            {
                Name = "Subscription for Azure Enabled",
                Width = 30,
                Values = [],
            };

            var azureQuotaEnabled = new ExcelSheetColumn
            {
                Name = "Azure Quota Enabled",
                Width = 30,
                Values = [],
            };

            var excelSheetColumns = new List<ExcelSheetColumn>
            {
                customerReport,
                billedAmount,
                price,
                startBillingTime,
                enabledForAzure,
                azureQuotaEnabled,
            };

            // Running totals for the "Total:" row, plus the customers collected for the unbillable
            // section.
            double reportsConsumedAmount = 0, reportsPrice = 0;
            var unbillableConsumptions = new List<UnbillableConsumption>();
            foreach (var consumedReport in consumedReportsArray)
            {
                ArgumentNullException.ThrowIfNull(azureSubscriptionsController);
                // A value from GetEcSubscriptionIdForOrganization above zero counts as enabled;
                // zero or negative counts as not enabled.
                var enabledMosForAzureSubscription = azureSubscriptionsController.GetEcSubscriptionIdForOrganization(consumedReport.OrganizationItemId) > 0;
                var organization = organizationController.GetOrganization(consumedReport.OrganizationItemId);
                // Looks up the "Mos.EnableAzureSubscriptions" quota in the context of the
                // organization's package.
                var enabledAzureQuota = packageController.GetPackageContext(organization.PackageId, false).HasQuota("Mos.EnableAzureSubscriptions");
                // Billed Amount counts only IsAccounted items, while Price counts all of them.
                // Example: an accounted 30 and an unaccounted 20 give 30 and 50.
                var consumedValue = consumedReport.ReportItems.Where(i => i.IsAccounted).Sum(i => i.ExternalPrice);
                var priceValue = consumedReport.ReportItems.Sum(i => i.ExternalPrice);
                // Flagged only when the price is nonzero and either check fails. Example: a price
                // of 50 with subscription id 0 is flagged; a price of 0 never is, even with both
                // checks failing.
                var nothingToBill = priceValue != 0 && (!enabledMosForAzureSubscription || !enabledAzureQuota);
                if (nothingToBill)
                {
                    unbillableConsumptions.Add(new UnbillableConsumption(consumedReport.OrganizationName, priceValue, enabledMosForAzureSubscription, enabledAzureQuota));
                }

                // A flagged customer's name gets the Red prefix in the main list as well as in the
                // unbillable section.
                customerReport.Values.Add((nothingToBill ? ExcelReportGenerator.Red : string.Empty) + consumedReport.OrganizationName);
                billedAmount.Values.Add(ExcelReportGenerator.Number4 + consumedValue.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                price.Values.Add(ExcelReportGenerator.Number4 + priceValue.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                // The start billing date is shown only when the subscription check passes,
                // otherwise the cell is empty.
                startBillingTime.Values.Add(enabledMosForAzureSubscription ? consumedReport.BillingPeriodStartDate.ToString("s", global::System.Globalization.CultureInfo.CurrentCulture) : string.Empty);
                enabledForAzure.Values.Add(ExcelReportGenerator.CenterAlign + (enabledMosForAzureSubscription ? "Yes" : "No"));
                azureQuotaEnabled.Values.Add(ExcelReportGenerator.CenterAlign + (enabledAzureQuota ? "Yes" : "No"));

                reportsConsumedAmount += consumedValue;
                reportsPrice += priceValue;
            }

            // After a blank row, the total values are appended to the Customer, Billed Amount and
            // Price columns only.
            AddColumnsEmptyValues(excelSheetColumns);
            customerReport.Values.Add("Total:");
            billedAmount.Values.Add(ExcelReportGenerator.Number4 + reportsConsumedAmount.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
            price.Values.Add(ExcelReportGenerator.Number4 + reportsPrice.ToString(global::System.Globalization.CultureInfo.InvariantCulture));

            // Placed after the totals, so the unbillable section is the last block on the sheet.
            AddUnbillableConsumptionSection(excelSheetColumns, unbillableConsumptions);

            return excelSheetColumns;
        }

        /// <summary>
        /// Reads the header names at positions 0, 2, 4 and 5 (Customer, Price, the subscription
        /// flag and the quota flag), so it depends on the column order built by
        /// GenerateConsumedReportAggregatedExcelData; an empty list adds no rows.
        /// </summary>
        private static void AddUnbillableConsumptionSection(List<ExcelSheetColumn> columns, List<UnbillableConsumption> unbillable)
        {
            if (unbillable.Count == 0)
            {
                return;
            }

            var customerHeader = columns[0].Name;
            var costHeader = columns[2].Name;
            var ecommerceHeader = columns[4].Name;
            var quotaHeader = columns[5].Name;

            // Two rows: a blank spacer, then the bold section heading under Customer.
            AddColumnsEmptyValues(columns);
            AddColumnsEmptyValues(columns);
            SetColumnLastValue(columns, customerHeader, ExcelReportGenerator.Bold + "Consumption with nothing to bill it against:");

            // One row per flagged customer: the red name, its total price and both Yes/No flags
            // centered.
            foreach (var u in unbillable)
            {
                AddColumnsEmptyValues(columns);
                SetColumnLastValue(columns, customerHeader, ExcelReportGenerator.Red + u.OrganizationName);
                SetColumnLastValue(columns, costHeader, ExcelReportGenerator.Number4 + u.Cost.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                SetColumnLastValue(columns, ecommerceHeader, ExcelReportGenerator.CenterAlign + (u.EcommerceEnabled ? "Yes" : "No"));
                SetColumnLastValue(columns, quotaHeader, ExcelReportGenerator.CenterAlign + (u.QuotaEnabled ? "Yes" : "No"));
            }
        }

        /// <summary>
        /// Uses ordinal, case-sensitive equality and writes through SetLastValue of the first
        /// column with that title; with duplicate titles only the first is written, and with none
        /// First throws InvalidOperationException.
        /// </summary>
        private static void SetColumnLastValue(IEnumerable<ExcelSheetColumn> columns, string columnTitle, string value)
        {
            columns.First(c => c.Name == columnTitle).SetLastValue(value);
        }

        /// <summary>
        /// Adds two bold rows under Start Time: customer and company name, then the organization
        /// name.
        /// </summary>
        private static void AddConsumedReportOrganizationTitle(ConsumedReport consumedReport, IEnumerable<ExcelSheetColumn> excelSheetColumns)
        {
            // ToArray copies only the references, so values appended to the copy land in the
            // caller's column objects.
            var excelSheetColumnsArray = excelSheetColumns as ExcelSheetColumn[] ?? excelSheetColumns.ToArray();
            AddColumnsEmptyValues(excelSheetColumnsArray);
            SetColumnLastValue(excelSheetColumnsArray, _startTimeTitle, ExcelReportGenerator.Bold + consumedReport.CustomerName + " - " + consumedReport.CompanyName);
            AddColumnsEmptyValues(excelSheetColumnsArray);
            SetColumnLastValue(excelSheetColumnsArray, _startTimeTitle, ExcelReportGenerator.Bold + "Organization: " + consumedReport.OrganizationName);
        }

        /// <summary>
        /// Adds one bold row under Start Time with the subscription id and its friendly name, or
        /// "Reservations, etc." when no subscription was matched.
        /// </summary>
        private static void AddConsumedReportOrganizationSubscriptionTitle(IEnumerable<ExcelSheetColumn> excelSheetColumns, string subscriptionId, PartnerSubscription subscription)
        {
            var excelSheetColumnsArray = excelSheetColumns as ExcelSheetColumn[] ?? excelSheetColumns.ToArray();
            AddColumnsEmptyValues(excelSheetColumnsArray);
            var colName = _startTimeTitle;
            SetColumnLastValue(excelSheetColumnsArray, colName, $"{ExcelReportGenerator.Bold}Subscription: '{subscriptionId}' {subscription?.FriendlyName ?? "Reservations, etc."}");
        }

        /// <summary>
        /// Adds a "Billing Period:" label row, then a row with the start date under Start Time and
        /// the day before BillingPeriodEndDate under End Time, both in the current culture's short
        /// date format.
        /// </summary>
        private static void AddConsumedReportTitle(ConsumedReport consumedReport, IEnumerable<ExcelSheetColumn> excelSheetColumns)
        {
            var excelSheetColumnsArray = excelSheetColumns as ExcelSheetColumn[] ?? excelSheetColumns.ToArray();
            AddColumnsEmptyValues(excelSheetColumnsArray);
            SetColumnLastValue(excelSheetColumnsArray, _startTimeTitle, "_bold:Billing Period:");
            AddColumnsEmptyValues(excelSheetColumnsArray);
            SetColumnLastValue(excelSheetColumnsArray, _startTimeTitle, $"{ExcelReportGenerator.Bold}{consumedReport.BillingPeriodStartDate:d}");
            var colName = _endTimeTitle;
            SetColumnLastValue(excelSheetColumnsArray, colName, $"{ExcelReportGenerator.Bold}{consumedReport.BillingPeriodEndDate.AddDays(-1):d}");
        }

        /// <summary>
        /// Appends one null to every column, creating a blank row; row-building steps in this class
        /// call it first so that SetColumnLastValue writes into the new row. A null argument throws
        /// ArgumentNullException.
        /// </summary>
        public static void AddColumnsEmptyValues(IEnumerable<ExcelSheetColumn> columns)
        {
            ArgumentNullException.ThrowIfNull(columns);

            foreach (var col in columns)
            {
                col.Values.Add(null);
            }
        }

        /// <summary>
        /// The "=3+4" and "=1*2" in these titles refer to the numbers in the marker row written
        /// under the columns.
        /// </summary>
        private const string _extPriceAdminTitle = "Ext Price (=3+4)";

        /// <summary>
        /// Each title serves as both header and lookup key, so changing a string here changes both
        /// together.
        /// </summary>
        private static readonly string _startTimeTitle = "Start Time";
        private static readonly string _endTimeTitle = "End Time";
        private static readonly string _resourceTitle = "Resource";
        private static readonly string _consumedTitle = "Consumed";
        private static readonly string _billableTitle = "Billable";
        /// <summary>
        /// Must be called with the same flag used to build the columns; a mismatch finds no column
        /// and SetColumnLastValue throws.
        /// </summary>
        private static string ExtPriceTitle(bool isAdminFormat) => isAdminFormat ? _extPriceAdminTitle : "Cost";
        private static readonly string _extCostTitle = "Ext Cost (=1*2)";
        private static readonly string _marginTitle = "Margin";
        private static readonly string _rateTitle = "Rate";
        private static readonly string _billed = "Billed";

        /// <summary>
        /// One flagged customer's name, total price and the two check results, used to build the
        /// unbillable section.
        /// </summary>
        private sealed record UnbillableConsumption(string OrganizationName, double Cost, bool EcommerceEnabled, bool QuotaEnabled);
    }
}
