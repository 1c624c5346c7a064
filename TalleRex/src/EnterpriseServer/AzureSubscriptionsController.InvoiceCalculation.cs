/*
 * Builds Azure invoice line items for an organization's billing periods and sorts usage records
 * into those periods. Consumption-based items are the difference between a freshly computed
 * consumption report and the items already invoiced for the same period. Azure plan items are
 * summed straight from utilization records. Both paths group by lowercased resource id and URI and
 * drop groups whose cost nets to zero. Period keys come from GetBillingPeriodForDate, and
 * AddInvoicesDataToMiddleResult gathers each period's items and total into the intermediate list
 * for a later step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Rest.Azure;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.CoreEnterpriseServer.Code.Common.Renewal.AzureRenewal;
using TalleRex.Core.Common.Providers.Azure;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Data;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        private void AddInvoicesDataToMiddleResult(List<AzureEcInvoiceItem> newInvoiceItems, List<MiddleDataForInvoicesCalc> middleDataForInvoicesCalc, DateTime period, List<UtilizationRecord> notInvoicedRecordsForPeriod, InitialDataForInvoicesCalc organizationDataForCalc)
        {
            // The items' already-rounded costs are summed without rounding again, so the period
            // amount matches the sum of its invoice lines.
            var preCalculatedTotalCostRounded = newInvoiceItems.Sum(i => i.CostRounded);
            // One entry is appended per call, so calling this twice for the same period adds two
            // entries.
            middleDataForInvoicesCalc.Add(new MiddleDataForInvoicesCalc
            {
                Period = period,
                Amount = preCalculatedTotalCostRounded,
                NotInvoicedRecords = notInvoicedRecordsForPeriod,
                InvoiceItems = newInvoiceItems,
                OrganizationItemId = organizationDataForCalc.OrganizationItemId
            });
        }

        private List<AzureEcInvoiceItem> CalcNewInvoiceItemsWithUsingConsumptionReport(UnitOfWork unitOfWork, int billingPeriodStartDay, bool forAzurePlan, InitialDataForInvoicesCalc dataForCalc, DateTime period, DateTime? minUsageStartTimeUtc)
        {
            // Both provider calls get the same year, month, start day, minimum usage time and plan
            // flag, so the report and the existing invoice items cover the same window and can be
            // netted.
            var consumptionReport = Singleton<AzureDataProvider>.Inst.GetOrganizationAzureConsumedReport(_systemController, dataForCalc.OrganizationItemId, dataForCalc.RateCardId, period.Year, period.Month, billingPeriodStartDay, 0, (double)dataForCalc.MarginPercent, unitOfWork, minUsageStartTimeUtc, forAzurePlan);
            var newInvoiceItems = Singleton<AzureDataProvider>.Inst.GetInvoiceItemsForPeriod(dataForCalc.OrganizationItemId, period.Year,
                period.Month, billingPeriodStartDay, unitOfWork, minUsageStartTimeUtc, forAzurePlan);
            return CalcNewInvoiceItemsUsingConsumptionReport(consumptionReport, newInvoiceItems);
        }

        /// <summary>
        /// Report items count as positive and already-invoiced items as negative, so each group's
        /// sum is what has not been invoiced yet. For example, a report cost of 12.50 against 10.00
        /// already invoiced for the same resource gives a new item of 2.50. A fully invoiced
        /// resource sums to 0 and is dropped, and a report lower than what was invoiced (8.00
        /// against 10.00) leaves -2.00, which is kept.
        /// </summary>
        private List<AzureEcInvoiceItem> CalcNewInvoiceItemsUsingConsumptionReport(ConsumedReport consumptionReport, List<AzureEcInvoiceItem> existingInvoiceItemsForPeriod)
        {
            return consumptionReport.ReportItems.Select(item =>
                    new AzureEcInvoiceItem
                    {
                        ResourceId = item.ResourceId.ToLower(),
                        ResourceUri = item.ResourceUri.ToLower(),
                        ResourceCategory = item.ResourceCategory ?? "",
                        ResourceSubcategory = item.ResourceSubcategory ?? "",
                        ResourceName = item.ResourceName ?? "",
                        Unit = item.Unit,
                        Currency = item.Currency,
                        ConsumedBillable = item.Billable,
                        CostRounded = item.ExternalPriceRounded,
                        StartDateTime = item.StartDateTime,
                        EndDateTime = item.EndDateTime
                    })
                .Union(existingInvoiceItemsForPeriod.Select(item =>
                    new AzureEcInvoiceItem
                    {
                        ResourceId = item.ResourceId.ToLower(),
                        ResourceUri = item.ResourceUri.ToLower(),
                        ResourceCategory = item.ResourceCategory,
                        ResourceSubcategory = item.ResourceSubcategory,
                        ResourceName = item.ResourceName,
                        Unit = item.Unit,
                        Currency = item.Currency,
                        ConsumedBillable = -item.ConsumedBillable,
                        CostRounded = -item.CostRounded,
                        StartDateTime = item.EndDateTime,
                        EndDateTime = item.EndDateTime
                    }))
                .GroupBy(item => new { item.ResourceId, item.ResourceUri })
                .Select(items => new AzureEcInvoiceItem
                {
                    ResourceId = items.Key.ResourceId,
                    ResourceUri = items.Key.ResourceUri,
                    ResourceCategory = items.Last().ResourceCategory,
                    ResourceSubcategory = items.Last().ResourceSubcategory,
                    ResourceName = items.Last().ResourceName,
                    Unit = items.Last().Unit,
                    Currency = items.Last().Currency,
                    ConsumedBillable = items.Sum(item => item.ConsumedBillable),
                    CostRounded = items.Sum(item => item.CostRounded),
                    StartDateTime = items.Max(item => item.StartDateTime),
                    EndDateTime = items.Max(item => item.EndDateTime)
                })
                .Where(item => item.CostRounded != decimal.Zero)
                .ToList();
        }

        /// <summary>
        /// Only the records passed in are summed; no earlier invoice is subtracted. Two records of
        /// 3.20 and 1.80 for one resource give a single item of 5.00 covering the earliest start to
        /// the latest end.
        /// </summary>
        private List<AzureEcInvoiceItem> CalcNewInvoiceItemsUsingUtilizationRecords(IEnumerable<UtilizationRecordAzurePlan> notInvoicedUtilizationRecords)
        {
            return notInvoicedUtilizationRecords.Select(item =>
                    new AzureEcInvoiceItem
                    {
                        ResourceId = item.ResourceId.ToLower(),
                        ResourceUri = item.ResourceUri.ToLower(),
                        ResourceCategory = item.ResourceCategory,
                        ResourceSubcategory = item.ResourceSubcategory,
                        ResourceName = item.ResourceName,
                        Unit = item.Unit,
                        Currency = item.Currency,
                        ConsumedBillable = item.Quantity,
                        CostRounded = (decimal)item.BillingTotal,
                        StartDateTime = item.UsageStartTimeUtc,
                        EndDateTime = item.UsageEndTimeUtc
                    })
                .GroupBy(item => new { item.ResourceId, item.ResourceUri })
                .Select(items => new AzureEcInvoiceItem
                {
                    ResourceId = items.Key.ResourceId,
                    ResourceUri = items.Key.ResourceUri,
                    ResourceCategory = items.Last().ResourceCategory,
                    ResourceSubcategory = items.Last().ResourceSubcategory,
                    ResourceName = items.Last().ResourceName,
                    Unit = items.Last().Unit,
                    Currency = items.Last().Currency,
                    ConsumedBillable = items.Sum(item => item.ConsumedBillable),
                    CostRounded = items.Sum(item => item.CostRounded),
                    StartDateTime = items.Min(item => item.StartDateTime),
                    EndDateTime = items.Max(item => item.EndDateTime)
                })
                .Where(item => item.CostRounded != decimal.Zero)
                .ToList();
        }

        /// <summary>
        /// Records are sorted by local start time before the lookup, and each period's list keeps
        /// that order, so it comes out in time order. Each key is the first day of a month.
        /// </summary>
        public Dictionary<DateTime, List<UtilizationRecord>> GroupAzureUtilizationRecordsByPeriods(List<UtilizationRecord> utilizationRecords, int billingPeriodStartDay)
        {
            return utilizationRecords.OrderBy(record => TimeHelper.ConvertToLocal(record.UsageStartTimeUtc))
                .ToLookup(record => GetBillingPeriodForDate(TimeHelper.ConvertToLocal(record.UsageStartTimeUtc), billingPeriodStartDay), record => record)
                .ToDictionary(records => records.Key, records => records.ToList());
        }

        /// <summary>
        /// Works the same way as the grouping above, for Azure plan records.
        /// </summary>
        public Dictionary<DateTime, List<UtilizationRecordAzurePlan>> GroupAzurePlanUtilizationRecordsByPeriods(List<UtilizationRecordAzurePlan> utilizationRecords, int billingPeriodStartDay)
        {
            return utilizationRecords.OrderBy(record => TimeHelper.ConvertToLocal(record.UsageStartTimeUtc))
                .ToLookup(record => GetBillingPeriodForDate(TimeHelper.ConvertToLocal(record.UsageStartTimeUtc), billingPeriodStartDay), record => record)
                .ToDictionary(records => records.Key, records => records.ToList());
        }

        /// <summary>
        /// A date belongs to the period that opened on the start day on or before it. With a start
        /// day of 15, 20 March maps to 1 March and 10 March maps to 1 February. With a start day of
        /// 1 every date maps to its own month. With 31, 30 April maps to 1 March. The time of day
        /// is dropped.
        /// </summary>
        private DateTime GetBillingPeriodForDate(DateTime dateTime, int billingPeriodStartDay)
        {
            if (dateTime.Day >= billingPeriodStartDay)
            {
                return new DateTime(dateTime.Year, dateTime.Month, 1);
            }
            // AddMonths(-1) carries over the year, so a January date before the start day maps to
            // 1 December of the previous year.
            var previousMonth = dateTime.AddMonths(-1);
            return new DateTime(previousMonth.Year, previousMonth.Month, 1);
        }

        /// <summary>
        /// Returns the generated document's bytes, built from the package controller and the
        /// hosting environment.
        /// </summary>
        public byte[] GetDemoPdfDocument()
        {
            var generator = new DemoPdfGenerator();
            return generator.GenerateDocument(_packageController, _hostingEnvironment);
        }
    }
}
