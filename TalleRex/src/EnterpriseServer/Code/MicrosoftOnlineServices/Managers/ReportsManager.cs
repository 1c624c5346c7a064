/*
 * Builds a spreadsheet column by column from consumption reports. Each column object holds a
 * header and a list of cell strings, and a row is simply the same index across every list. A row
 * is opened by appending a null to every column (AddColumnsEmptyValues) and is then filled by
 * overwriting the last cell of a named column (SetColumnLastValue). Those two calls must come in
 * that order, and every column in the returned list must keep the same length.
 * GenerateConsumedReportExcelData writes a numbered header row and a billing-period title. For
 * each report it then writes an organization title, item rows, billable sub-rows and a subtotal,
 * and it ends with a grand total. The admin format adds cost and margin columns and shows base
 * rates, while the other format shows rates with margin.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    public static class ReportsManager
    {
        /// <summary>
        /// These titles are used both to name columns and to find them again in SetColumnLastValue,
        /// so changing one changes both.
        /// </summary>
        private static string _startTimeTitle = "Start Time";
        private static string _endTimeTitle = "End Time";
        private static string _resourceTitle = "Resource";
        private static string _consumedTitle = "Consumed";
        private static string _billableTitle = "Billable";
        private static string _extCostTitle = "Ext Cost (=1*2)";
        private static string _marginTitle = "Margin";
        private static string _rateTitle = "Rate";

        /// <summary>
        /// Generates the consumed report excel data.
        /// </summary>
        public static IEnumerable<ExcelSheetColumn> GenerateConsumedReportExcelData(IEnumerable<ConsumedReport> consumedReports, bool isAdminFormat = true)
        {
            // The price header depends on the format and is kept local to this call.
            var extPriceTitle = isAdminFormat ? "Ext Price (=3+4)" : "Cost (=1*2)";

            // Materializes the input once, reusing it if it is already an array, so the checks and
            // loops below do not enumerate it again.
            var consumedReportsList = consumedReports as ConsumedReport[] ?? consumedReports.ToArray();
            if (!consumedReportsList.Any())
            {
                // With no reports, the result is one header-only column carrying a message and no
                // rows, so no header row, titles or totals are produced.
                var noDataColumns = new ExcelSheetColumn { Name = "Azure Usage data not available", Width = 10, Values = new List<string>() };
                return new List<ExcelSheetColumn> { noDataColumns };
            }

            var startTimeCol = new ExcelSheetColumn { Name = _startTimeTitle, Width = 25, Values = new List<string>() };
            var endTimeCol = new ExcelSheetColumn { Name = _endTimeTitle, Width = 25, Values = new List<string>() };
            var resourceIdCol = new ExcelSheetColumn { Name = "ResourceId", Width = 40, Values = new List<string>() };
            var resourceCategoryCol = new ExcelSheetColumn { Name = "Category", Width = 20, Values = new List<string>() };
            var resourceSubcategoryCol = new ExcelSheetColumn { Name = "Sub Category", Width = 20, Values = new List<string>() };
            var resourceNameCol = new ExcelSheetColumn { Name = "Name", Width = 30, Values = new List<string>() };
            var resourceGroupCol = new ExcelSheetColumn { Name = "Resource Group", Width = 20, Values = new List<string>() };
            var resourceCol = new ExcelSheetColumn { Name = _resourceTitle, Width = 30, Values = new List<string>() };
            var consumedCol = new ExcelSheetColumn { Name = _consumedTitle, Width = 15, Values = new List<string>() };
            var includedCol = new ExcelSheetColumn { Name = "Included", Width = 10, Values = new List<string>() };
            var unitCol = new ExcelSheetColumn { Name = "Unit", Width = 10, Values = new List<string>() };
            var billableCol = new ExcelSheetColumn { Name = _billableTitle, Width = 15, Values = new List<string>() };
            var minValueCol = new ExcelSheetColumn { Name = "MinValue", Width = 15, Values = new List<string>() };
            var rateCol = new ExcelSheetColumn { Name = _rateTitle, Width = 15, Values = new List<string>() };
            var currencyCol = new ExcelSheetColumn { Name = "Currency", Width = 10, Values = new List<string>() };
            var extCostCol = new ExcelSheetColumn { Name = _extCostTitle, Width = 15, Values = new List<string>() };
            var marginCol = new ExcelSheetColumn { Name = _marginTitle, Width = 15, Values = new List<string>() };
            var extPriceCol = new ExcelSheetColumn { Name = extPriceTitle, Width = 15, Values = new List<string>() };


            // The order of this list is the left-to-right column order of the sheet.
            var columns = new List<ExcelSheetColumn>
            {
                startTimeCol,
                endTimeCol,
                resourceIdCol, 
                resourceCategoryCol,
                resourceSubcategoryCol,
                resourceNameCol,
                resourceGroupCol,
                resourceCol,
                consumedCol,
                includedCol,
                unitCol,
                billableCol,
                minValueCol,
                rateCol,
                currencyCol,
                extCostCol,
                marginCol,
                extPriceCol
            };

            // The customer format drops cost and margin from the output. Later code still appends
            // to these two column objects in places, but since they are no longer in the list they
            // are never returned.
            if (!isAdminFormat)
            {
                columns.Remove(extCostCol);
                columns.Remove(marginCol);
            }

            // The first row holds number markers that the formula headers refer to. In admin
            // format Billable=1, Rate=2, Ext Cost=3, Margin=4 and Ext Price=5, so "Ext Cost
            // (=1*2)" is billable times rate and "Ext Price (=3+4)" is cost plus margin. In
            // customer format "Cost (=1*2)" is column 3.
            AddColumnsEmptyValues(columns);

            SetColumnLastValue(columns, _billableTitle, ExcelReportGenerator.ColumnNumber + "1");
            SetColumnLastValue(columns, _rateTitle, ExcelReportGenerator.ColumnNumber + "2");
            // SetColumnLastValue fails when no column has the title, so lookups of the removed
            // cost and margin columns must stay inside admin-only branches.
            if (isAdminFormat)
            {
                SetColumnLastValue(columns, _extCostTitle, ExcelReportGenerator.ColumnNumber + "3");
                SetColumnLastValue(columns, _marginTitle, ExcelReportGenerator.ColumnNumber + "4");
                SetColumnLastValue(columns, extPriceTitle, ExcelReportGenerator.ColumnNumber + "5");
            }
            else
            {
                SetColumnLastValue(columns, extPriceTitle, ExcelReportGenerator.ColumnNumber + "3");
            }

            // The billing-period title is taken from the first report only and serves for the
            // whole sheet.
            AddConsumedReportTitle(consumedReportsList.First(), columns);

            var totalPrice = 0d;
            var totalMargin = 0d;
            var totalExternalPrice = 0d;

            foreach (var consumedReport in consumedReportsList)
            {
                // Leaves a blank row between reports, followed by two organization title rows.
                AddColumnsEmptyValues(columns);
                AddConsumedReportOrganizationTitle(consumedReport, columns);
                // Items are listed in start-time order whatever order the report holds them in.
                foreach (var cri in consumedReport.ReportItems.OrderBy(i => i.StartDateTime))
                {
                    // The "s" format writes the sortable yyyy-MM-ddTHH:mm:ss pattern, which does
                    // not depend on culture.
                    startTimeCol.Values.Add(cri.StartDateTime.ToString("s"));
                    endTimeCol.Values.Add(cri.EndDateTime.ToString("s"));
                    resourceIdCol.Values.Add(cri.ResourceId);
                    resourceCategoryCol.Values.Add(cri.ResourceCategory);
                    resourceSubcategoryCol.Values.Add(cri.ResourceSubcategory);
                    resourceNameCol.Values.Add(cri.ResourceName);
                    resourceGroupCol.Values.Add(cri.ResourceGroup);
                    resourceCol.Values.Add(cri.Resource);
                    // The invariant culture keeps "." as the decimal separator whatever the server
                    // culture is.
                    consumedCol.Values.Add(cri.Consumed.ToString(CultureInfo.InvariantCulture));
                    includedCol.Values.Add(cri.IncludedQuantity.ToString(CultureInfo.InvariantCulture));
                    unitCol.Values.Add(cri.Unit);
                    billableCol.Values.Add(cri.Billable.ToString(CultureInfo.InvariantCulture));

                    // With exactly one billable item, its minimum and rate go on the item row.
                    // With several, these cells stay blank and a lighter sub-row per item follows.
                    // With none, they stay blank and no sub-rows are added. Admin rows show Price
                    // and customer rows show PriceWithMargin.
                    if (cri.BillableItems.Count == 1)
                    {
                        minValueCol.Values.Add(cri.BillableItems.First().MinimumValue.ToString(CultureInfo.InvariantCulture));
                        rateCol.Values.Add(isAdminFormat ? ExcelReportGenerator.Number4 + cri.BillableItems.First().Price.ToString(CultureInfo.InvariantCulture) : ExcelReportGenerator.Number4 + cri.BillableItems.First().PriceWithMargin.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        minValueCol.Values.Add(string.Empty);
                        rateCol.Values.Add(string.Empty);
                    }
                    currencyCol.Values.Add(cri.Currency);
                    // Cost and margin are appended in both formats, which keeps these columns
                    // aligned in admin format; in customer format they were removed and are not
                    // output.
                    extCostCol.Values.Add(ExcelReportGenerator.Number4 + cri.ExternalCost.ToString(CultureInfo.InvariantCulture));
                    marginCol.Values.Add(ExcelReportGenerator.Number4 + cri.Margin.ToString(CultureInfo.InvariantCulture));
                    extPriceCol.Values.Add(ExcelReportGenerator.Number4 + cri.ExternalPrice.ToString(CultureInfo.InvariantCulture));
                    // Each sub-row blanks the descriptive columns and repeats unit and currency,
                    // so every billable item shows its own value, minimum, rate and price.
                    if (cri.BillableItems.Count > 1)
                    {
                        foreach (var billableItem in cri.BillableItems)
                        {
                            startTimeCol.Values.Add(string.Empty);
                            endTimeCol.Values.Add(string.Empty);
                            resourceIdCol.Values.Add(string.Empty);
                            resourceCategoryCol.Values.Add(string.Empty);
                            resourceSubcategoryCol.Values.Add(string.Empty);
                            resourceNameCol.Values.Add(string.Empty);
                            resourceGroupCol.Values.Add(string.Empty);
                            resourceCol.Values.Add(string.Empty);
                            consumedCol.Values.Add(string.Empty);
                            includedCol.Values.Add(string.Empty);
                            unitCol.Values.Add(ExcelReportGenerator.Light + cri.Unit);
                            billableCol.Values.Add(ExcelReportGenerator.Light + billableItem.BillableValue.ToString(CultureInfo.InvariantCulture));
                            minValueCol.Values.Add(ExcelReportGenerator.Light + billableItem.MinimumValue.ToString(CultureInfo.InvariantCulture));
                            rateCol.Values.Add(isAdminFormat ? ExcelReportGenerator.Light + ExcelReportGenerator.Number4 + billableItem.Price.ToString(CultureInfo.InvariantCulture) : ExcelReportGenerator.Light + ExcelReportGenerator.Number4 + billableItem.PriceWithMargin.ToString(CultureInfo.InvariantCulture));
                            currencyCol.Values.Add(ExcelReportGenerator.Light + cri.Currency);
                            // Cost and margin are added only in admin format here, unlike the item
                            // row. This leaves the removed columns shorter, which does not matter
                            // because they are not returned.
                            if (isAdminFormat)
                            {
                                extCostCol.Values.Add(ExcelReportGenerator.Light + ExcelReportGenerator.Number4 + billableItem.ExternalCost.ToString(CultureInfo.InvariantCulture));
                                marginCol.Values.Add(ExcelReportGenerator.Light + ExcelReportGenerator.Number4 + billableItem.Margin.ToString(CultureInfo.InvariantCulture));
                            }
                            extPriceCol.Values.Add(ExcelReportGenerator.Light + ExcelReportGenerator.Number4 + billableItem.ExternalPrice.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
                // Opens the subtotal row for this report.
                AddColumnsEmptyValues(columns);
                if (consumedReport.ReportItems.Count > 0)
                {
                    SetColumnLastValue(columns, _resourceTitle, "Sub Total:");
                    // Subtotals sum the item-level amounts, not the billable sub-rows, so sub-rows
                    // are never counted twice.
                    var price = consumedReport.ReportItems.Sum(i => i.ExternalCost);
                    var margin = consumedReport.ReportItems.Sum(i => i.Margin);
                    var externalPrice = consumedReport.ReportItems.Sum(i => i.ExternalPrice);
                    if (isAdminFormat)
                    {
                        SetColumnLastValue(columns, _extCostTitle, ExcelReportGenerator.Number4 + price.ToString(CultureInfo.InvariantCulture));
                        SetColumnLastValue(columns, _marginTitle, ExcelReportGenerator.Number4 + margin.ToString(CultureInfo.InvariantCulture));
                    }
                    SetColumnLastValue(columns, extPriceTitle, ExcelReportGenerator.Number4 + externalPrice.ToString(CultureInfo.InvariantCulture));

                    // Only reports with items add to the grand totals.
                    totalPrice += price;
                    totalMargin += margin;
                    totalExternalPrice += externalPrice;
                }
                else
                {
                    // A report with no items gets this message in the Start Time column, and the
                    // totals are left unchanged.
                    SetColumnLastValue(columns, _startTimeTitle, "No Consumption Reported during this period");
                }
            }

            // The first appended row stays empty as a spacer, and the second one holds the grand
            // total.
            AddColumnsEmptyValues(columns);
            AddColumnsEmptyValues(columns);
            SetColumnLastValue(columns, _resourceTitle, "Total:");
            if (isAdminFormat)
            {
                SetColumnLastValue(columns, _extCostTitle, ExcelReportGenerator.Number4 + totalPrice.ToString(CultureInfo.InvariantCulture));
                SetColumnLastValue(columns, _marginTitle, ExcelReportGenerator.Number4 + totalMargin.ToString(CultureInfo.InvariantCulture));
            }
            SetColumnLastValue(columns, extPriceTitle, ExcelReportGenerator.Number4 + totalExternalPrice.ToString(CultureInfo.InvariantCulture));

            return startTimeCol.Values.Any() ? columns : null;
        }

        /// <summary>
        /// Overwrites the last cell of the first column whose name matches exactly; the title must
        /// belong to a column that is still in the list.
        /// </summary>
        private static void SetColumnLastValue(IEnumerable<ExcelSheetColumn> columns, string columnTitle, string value)
        {
            columns.First(c => c.Name == columnTitle).SetLastValue(value);
        }

        /// <summary>
        /// Writes two bold title rows: customer and company joined by " - ", then the organization
        /// name. Both go in the Start Time column.
        /// </summary>
        private static void AddConsumedReportOrganizationTitle(ConsumedReport consumedReport, IEnumerable<ExcelSheetColumn> excelSheetColumns)
        {
            // Copies the sequence to an array once, so that both rows are appended across the same
            // set of columns.
            var excelSheetColumnsArray = excelSheetColumns as ExcelSheetColumn[] ?? excelSheetColumns.ToArray();

            AddColumnsEmptyValues(excelSheetColumnsArray);
            SetColumnLastValue(excelSheetColumnsArray, _startTimeTitle, ExcelReportGenerator.Bold + consumedReport.CustomerName + " - " + consumedReport.CompanyName);

            AddColumnsEmptyValues(excelSheetColumnsArray);
            SetColumnLastValue(excelSheetColumnsArray, _startTimeTitle, ExcelReportGenerator.Bold + "Organization: " + consumedReport.OrganizationName);
        }

        private static void AddConsumedReportTitle(ConsumedReport consumedReport, IEnumerable<ExcelSheetColumn> excelSheetColumns)
        {
            var excelSheetColumnsArray = excelSheetColumns as ExcelSheetColumn[] ?? excelSheetColumns.ToArray();
            
            AddColumnsEmptyValues(excelSheetColumnsArray);
            // Writes the label and the dates on two separate rows in the Start Time column.
            SetColumnLastValue(excelSheetColumnsArray, _startTimeTitle, "_bold:Billing Period:");

            AddColumnsEmptyValues(excelSheetColumnsArray);
            SetColumnLastValue(excelSheetColumnsArray, _startTimeTitle, $"{ExcelReportGenerator.Bold}{consumedReport.BillingPeriodStartDate:d}");
            // One day is subtracted, so the stored end date is treated as exclusive. A period
            // stored as the 1st of one month to the 1st of the next displays as ending on the last
            // day of the first month. The "d" format follows the current culture.
            SetColumnLastValue(excelSheetColumnsArray, _endTimeTitle, $"{ExcelReportGenerator.Bold}{consumedReport.BillingPeriodEndDate.AddDays(-1):d}");
        }

        /// <summary>
        /// Appends one null cell to every column, which opens a new, aligned row. Any cell left
        /// unset stays null.
        /// </summary>
        public static void AddColumnsEmptyValues(IEnumerable<ExcelSheetColumn> columns)
        {
            foreach (var column in columns)
            {
                column.Values.Add(null);
            }
        }
    }
}
