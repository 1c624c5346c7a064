/*
 * Stores and reads Azure billing data in SQL Server through SqlHelper: rate cards with their
 * meters, rates and tags, raw utilization records, per-day report caches, and the invoices built
 * from consumption. Writes of parent rows read the stored procedure's RETURN value as the new id
 * and only then add child rows under it. The consumed report reads priced usage rows, folds them
 * into report items per meter and interval, merges tiered items per resource, then stamps the
 * caller's margin on every rate. CreateEcInvoice and the cache writers run every statement on the
 * caller's UnitOfWork transaction, so an invoice header, its links to utilization records and its
 * item rows commit or roll back together.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Configuration.Provider;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.EnterpriseServer.Data
{
    /// <summary>
    /// ConnectionString comes from DataProviderBase; calls that pass it instead of a UnitOfWork
    /// transaction open their own connection, so those statements are not part of any caller
    /// transaction.
    /// </summary>
    public class AzureDataProvider : DataProviderBase<AzureDataProvider>
    {
        #region Azure Billing

        /// <summary>
        /// Creates a rate card and returns the integer the AddAzureRateCard procedure RETURNs.
        /// </summary>
        public int AddAzureRateCard(string currency, string region)
        {
            // Direction ReturnValue makes SqlClient fill this parameter with the procedure's
            // RETURN value once the call has run.
            var outParamId = new SqlParameter("@ReturnValue", SqlDbType.Int)
            {
                Direction = ParameterDirection.ReturnValue
            };

            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "AddAzureRateCard",
                new SqlParameter("@Currency", currency),
                new SqlParameter("@Region", region),
                outParamId);

            // Value is only set after ExecuteNonQuery completes; the direct (int) unbox throws if
            // it holds anything other than a boxed int.
            return (int)outParamId.Value;
        }

        /// <summary>
        /// Inserts one meter under a rate card, then its price levels and tags keyed by the meter
        /// id the procedure returns. The passed meter is changed in place when its EffectiveDate is
        /// clamped.
        /// </summary>
        public void AddAzureRateCardMeter(int rateCardId, Meter meter)
        {
            var outParamId = new SqlParameter("@ReturnValue", SqlDbType.BigInt)
            {
                Direction = ParameterDirection.ReturnValue
            };

            // SQL Server datetime cannot hold values earlier than SqlDateTime.MinValue, so an
            // unset EffectiveDate such as DateTime.MinValue would make the insert fail with an
            // out-of-range error; it is raised to that minimum instead, and the caller's Meter
            // object keeps the new value.
            if (meter.EffectiveDate < System.Data.SqlTypes.SqlDateTime.MinValue.Value) meter.EffectiveDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "AddAzureRateCardMeter",
                    new SqlParameter("@RateCardId", rateCardId),
                    new SqlParameter("@ResourceId", meter.ResourceId),
                    new SqlParameter("@EffectiveDate", meter.EffectiveDate),
                    new SqlParameter("@Name", meter.Name),
                    new SqlParameter("@Category", meter.Category),
                    new SqlParameter("@Subcategory", meter.Subcategory),
                    new SqlParameter("@Region", meter.Region),
                    new SqlParameter("@Unit", meter.Unit),
                    new SqlParameter("@IncludedQuantity", meter.IncludedQuantity),
                    outParamId);

            // Convert.ToInt64 reads the RETURN value whatever numeric type it is boxed as, where a
            // direct cast would need the exact type.
            var meterId = Convert.ToInt64(outParamId.Value);
            // A zero or negative return means no meter id came back, so no rates or tags are
            // written. With a positive id, each rate and each tag is its own procedure call in
            // list order, with no transaction shared between them or with the meter insert.
            if(meterId > 0)
            {
                foreach (var rate in meter.Rates)
                {
                    SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "AddAzureRateCardMeterRate",
                        new SqlParameter("@MeterId", meterId),
                        new SqlParameter("@MinimumValue", rate.MinimumValue),
                        new SqlParameter("@Price", rate.Price));
                }

                foreach (var tag in meter.Tags)
                {
                    SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "AddAzureRateCardMeterTag",
                            new SqlParameter("@MeterId", meterId),
                            new SqlParameter("@Tag", tag)
                        );
                }
            }
        }

        public DataSet GetAzureRateCadrMetersPaged(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureRateCardMetersPaged",                
                new SqlParameter("@FilterAdditionalExpression", filterAdditionalExpression),
                new SqlParameter("@FilterColumn", filterColumn),
                new SqlParameter("@FilterValue", filterValue),
                new SqlParameter("@SortColumn", sortColumn),
                new SqlParameter("@StartRow", startRowIndex),
                new SqlParameter("@MaximumRows", maximumRows)
            );
        }

        /// <summary>
        /// Returns the price levels stored for one meter as the procedure's DataSet, without
        /// mapping them to objects.
        /// </summary>
        public DataSet GetAzureRateCardMeterRates(long meterId)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureRateCardMeterRates",
                new SqlParameter("@MeterId", meterId)
            );
        }

        /// <summary>
        /// Returns whatever the GetAzureRateCards procedure yields, as a raw DataSet; it takes no
        /// filter.
        /// </summary>
        public DataSet GetAzureRateCards()
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureRateCards");
        }

        /// <summary>
        /// Saves one usage record for an organization and, when the procedure returns a positive
        /// record id, adds the record's info fields and tags under that id.
        /// </summary>
        public void AddOrUpdateAzureUtilizationRecord(int organizationItemId, int subscriptionCode, UtilizationRecord utilizationRecord)
        {
            var outParamId = new SqlParameter("@ReturnValue", SqlDbType.BigInt)
            {
                Direction = ParameterDirection.ReturnValue
            };

            // Quantity is pinned to SqlDbType.Float, so it is sent as a float rather than as the
            // type SqlClient would infer from the property.
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "AddAzureUtilizationRecord",
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@UsageStartTimeUtc", utilizationRecord.UsageStartTimeUtc),
                new SqlParameter("@UsageEndTimeUtc", utilizationRecord.UsageEndTimeUtc),
                new SqlParameter("@OriginTimeOffset", utilizationRecord.OriginTimeOffset),
                new SqlParameter("@ResourceId", utilizationRecord.ResourceId),
                new SqlParameter("@ResourceName", utilizationRecord.ResourceName),
                new SqlParameter("@ResourceCategory", utilizationRecord.ResourceCategory),
                new SqlParameter("@ResourceSubcategory", utilizationRecord.ResourceSubcategory),
                new SqlParameter("@Quantity", utilizationRecord.Quantity) { SqlDbType = SqlDbType.Float },
                new SqlParameter("@Unit", utilizationRecord.Unit),
                new SqlParameter("@ResourceUri", utilizationRecord.ResourceUri),
                new SqlParameter("@Location", utilizationRecord.Location),
                new SqlParameter("@PartNumber", utilizationRecord.PartNumber),
                new SqlParameter("@OrderNumber", utilizationRecord.OrderNumber),
                new SqlParameter("@AttributesObjectType", utilizationRecord.AttributesObjectType),
                new SqlParameter("@SubscriptionCode", subscriptionCode),
                outParamId);

            // Same conversion as for the meter id: Convert.ToInt64 accepts the RETURN value
            // however it is boxed.
            var utilizationRecordId = Convert.ToInt64(outParamId.Value);

            // If the returned id is zero or negative, the record's InfoFields and Tags are not
            // stored at all; otherwise each field and each tag is a separate call with no shared
            // transaction.
            if (utilizationRecordId > 0)
            {
                foreach (var infoField in utilizationRecord.InfoFields)
                {
                    SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "AddAzureUtilizationRecordInfoFields",
                        new SqlParameter("@UtilizationRecordId", utilizationRecordId),
                        new SqlParameter("@Name", infoField.Name),
                        new SqlParameter("@Value", infoField.Value)
                    );
                }

                foreach (var tag in utilizationRecord.Tags)
                {
                    // A null tag Value is sent as an empty string; the tag Name and info field
                    // values are sent as they are.
                    SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "AddAzureUtilizationRecordTags",
                        new SqlParameter("@UtilizationRecordId", utilizationRecordId),
                        new SqlParameter("@Name", tag.Name),
                        new SqlParameter("@Value", tag.Value ?? "")
                    );
                }
            }
        }

        /// <summary>
        /// Saves one Azure plan usage record, which carries BillingTotal, Currency and
        /// RateOfPartnerEarnedCredit in addition to the fields the non-plan record sends; Quantity
        /// and BillingTotal are both pinned to Float, and no child rows are added here.
        /// </summary>
        public void AddOrUpdateAzurePlanUtilizationRecord(int organizationItemId, int subscriptionCode, UtilizationRecordAzurePlan utilizationRecord)
        {
            var outParamId = new SqlParameter("@ReturnValue", SqlDbType.BigInt)
            {
                Direction = ParameterDirection.ReturnValue
            };

            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "AddAzurePlanUtilizationRecord",
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@UsageStartTimeUtc", utilizationRecord.UsageStartTimeUtc),
                new SqlParameter("@UsageEndTimeUtc", utilizationRecord.UsageEndTimeUtc),
                new SqlParameter("@OriginTimeOffset", utilizationRecord.OriginTimeOffset),
                new SqlParameter("@ResourceId", utilizationRecord.ResourceId),
                new SqlParameter("@ResourceName", utilizationRecord.ResourceName),
                new SqlParameter("@ResourceCategory", utilizationRecord.ResourceCategory),
                new SqlParameter("@ResourceSubcategory", utilizationRecord.ResourceSubcategory),
                new SqlParameter("@Quantity", utilizationRecord.Quantity) { SqlDbType = SqlDbType.Float },
                new SqlParameter("@BillingTotal", utilizationRecord.BillingTotal) { SqlDbType = SqlDbType.Float },
                new SqlParameter("@Unit", utilizationRecord.Unit),
                new SqlParameter("@ResourceUri", utilizationRecord.ResourceUri),
                new SqlParameter("@Location", utilizationRecord.Location),
                new SqlParameter("@PartNumber", utilizationRecord.PartNumber),
                new SqlParameter("@OrderNumber", utilizationRecord.OrderNumber),
                new SqlParameter("@AttributesObjectType", utilizationRecord.AttributesObjectType),
                new SqlParameter("@SubscriptionCode", subscriptionCode),
                new SqlParameter("@Currency", utilizationRecord.Currency),
                new SqlParameter("@RateOfPartnerEarnedCredit", utilizationRecord.RateOfPartnerEarnedCredit),
                outParamId);
        }

        /// <summary>
        /// Calculate consumed organization microsoft services for specified billing period
        /// </summary>
        /// <param name="organizationItemId">Org space item id</param>
        /// <param name="minUsageStartTimeUtc">Ignore utilization records with usage start time earlier </param>
        /// <returns>Consumed report</returns>
        public ConsumedReport GetOrganizationAzureConsumedReport(int organizationItemId, int rateCardId, int billingYear, int billingMonth, int startDayOfBillingPeriod, int daysOffsetInsteadFullMonth = 0, double marginPercent = 0, UnitOfWork unitOfWork = null, DateTime? minUsageStartTimeUtc = null, bool? forAzurePlan = null)
        {
            // new DateTime throws ArgumentOutOfRangeException when startDayOfBillingPeriod is past
            // the month's last day, such as 31 in a 30-day month.
            var billingPeriodStartDate = new DateTime(billingYear, billingMonth, startDayOfBillingPeriod);
            // A zero offset means one calendar month; AddMonths clamps, so a start on day 31
            // followed by a 30-day month ends on day 30. Any other offset gives a period of that
            // many days, so 10 ends exactly ten days after the start.
            var billingPeriodEndDate = daysOffsetInsteadFullMonth == 0 ? billingPeriodStartDate.AddMonths(1) : billingPeriodStartDate.AddDays(daysOffsetInsteadFullMonth);
            var consumedReport = new ConsumedReport();
            // forAzurePlan chooses the reports: null builds both and merges them, false builds
            // only the non-plan report, true builds only the plan report. When true is passed the
            // non-plan query is skipped and the empty ConsumedReport above is never used.
            if (!forAzurePlan.HasValue || !forAzurePlan.Value)
            {
                consumedReport = GetOrganizationAzureConsumedReport(organizationItemId, rateCardId, billingPeriodStartDate, billingPeriodEndDate, marginPercent, unitOfWork, minUsageStartTimeUtc, false);
            }
            // false stops here with the non-plan report alone.
            if (forAzurePlan.HasValue && !forAzurePlan.Value)
            {
                return consumedReport;
            }

            // Reached for null and for true; the plan query uses the same period, margin,
            // transaction and minimum start time.
            var consumedReportForAzurePlan = GetOrganizationAzureConsumedReport(organizationItemId, rateCardId, billingPeriodStartDate, billingPeriodEndDate,
                    marginPercent, unitOfWork, minUsageStartTimeUtc, true);


            // true returns the plan report as built, with its own OrganizationItemId and period
            // fields.
            if (forAzurePlan.HasValue) return consumedReportForAzurePlan;
            // null: plan items are appended after the non-plan items and the non-plan report's
            // header fields are kept, so the result holds both sets in one list.
            consumedReport.ReportItems.AddRange(consumedReportForAzurePlan.ReportItems);
            return consumedReport;
        }

        /// <summary>
        /// Builds one consumed report from either GetAzurePlanConsumedData or GetAzureConsumedData.
        /// Each returned row is one price level of a meter within a usage interval; rows are
        /// grouped into one item per meter and interval, then items with price levels or included
        /// quantity are merged per resource across meters and intervals.
        /// </summary>
        private ConsumedReport GetOrganizationAzureConsumedReport(int organizationItemId, int rateCardId, DateTime billingPeriodStartDate, DateTime billingPeriodEndDate, double marginPercent, UnitOfWork unitOfWork, DateTime? minUsageStartTimeUtc, bool forAzurePlan)
        {
            // The query timeout comes from the active ReportsSettings, with "0" used when the key
            // is missing or its value is empty; int.Parse below throws FormatException if the
            // setting holds anything non-numeric.
            var azureQueryTimeoutStr = SystemController.GetSystemSettingsActive("ReportsSettings", false).GetValueOrDefault("ReportsSqlTimeout", "0");
            if(string.IsNullOrEmpty(azureQueryTimeoutStr))
                azureQueryTimeoutStr = "0";

            // The plan procedure gets the period bounds unchanged for both the date and the UTC
            // parameters and no rate card; the non-plan one also gets rateCardId as @RateCadrId
            // and UTC bounds from TimeHelper.ConvertToUtc. A null unitOfWork passes a null
            // transaction. Only Tables[0] is read. Rows group by interval, resource, MeterId, unit
            // and currency; each group gives one item with one RateWithMaxValue per row, while
            // Consumed and IncludedQuantity take the group maximum. For example, three rows for
            // one meter and interval at levels 0, 100 and 1000 give one item with three rates.
            var consumedReportItems1 = (forAzurePlan
                    ? SqlHelper.ExecuteDataset(ConnectionString, unitOfWork?.Transaction, CommandType.StoredProcedure, "GetAzurePlanConsumedData", int.Parse(azureQueryTimeoutStr),
                        new SqlParameter("@OrganizationItemId", organizationItemId),
                        new SqlParameter("@BillingPeriodStartDate", billingPeriodStartDate),
                        new SqlParameter("@BillingPeriodEndDate", billingPeriodEndDate),
                        new SqlParameter("@BillingPeriodStartTimeUtc", billingPeriodStartDate),
                        new SqlParameter("@BillingPeriodEndTimeUtc", billingPeriodEndDate),
                        new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc)
                    )
                    : SqlHelper.ExecuteDataset(ConnectionString, unitOfWork?.Transaction, CommandType.StoredProcedure, "GetAzureConsumedData", int.Parse(azureQueryTimeoutStr),
                        new SqlParameter("@OrganizationItemId", organizationItemId),
                        new SqlParameter("@RateCadrId", rateCardId),
                        new SqlParameter("@BillingPeriodStartDate", billingPeriodStartDate),
                        new SqlParameter("@BillingPeriodEndDate", billingPeriodEndDate),
                        new SqlParameter("@BillingPeriodStartTimeUtc", TimeHelper.ConvertToUtc(billingPeriodStartDate)),
                        new SqlParameter("@BillingPeriodEndTimeUtc", TimeHelper.ConvertToUtc(billingPeriodEndDate)),
                        new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc)
                        )
                ).Tables[0].AsEnumerable().Select(d => new
                    {
                        StartDateTimeUtc = d.Field<DateTime>("StartDateTimeUtc"),
                        EndDateTimeUtc = d.Field<DateTime>("EndDateTimeUtc"),
                        ResourceId = d.Field<string>("ResourceId"),
                        ResourceCategory = d.Field<string>("ResourceCategory"),
                        ResourceSubcategory = d.Field<string>("ResourceSubcategory"),
                        ResourceName = d.Field<string>("ResourceName"),
                        ResourceUri = d.Field<string>("ResourceUri"),
                        MeterId = d.Field<long>("MeterId"),
                        Unit = d.Field<string>("Unit"),
                        Consumed = d.Field<double>("Consumed"),
                        IncludedQuantity = d.Field<double>("IncludedQuantity"),
                        Currency = d.Field<string>("Currency"),
                        PriceLevelMinValue = d.Field<decimal>("PriceLevelMinValue"),
                        PriceLevelMaxValue = d.Field<decimal?>("PriceLevelMaxValue"),
                        Price = d.Field<double>("Price")
                    }).GroupBy(cd => new
                    {
                        StartDateTimeUtc = cd.StartDateTimeUtc,
                        EndDateTimeUtc = cd.EndDateTimeUtc,
                        cd.ResourceId,
                        cd.ResourceCategory,
                        cd.ResourceSubcategory,
                        cd.ResourceName,
                        cd.ResourceUri,
                        cd.MeterId,
                        cd.Unit,
                        cd.Currency
                    }).Select(cdg => new ConsumedReportItem
                    {
                        StartDateTimeUtc = cdg.Key.StartDateTimeUtc,
                        EndDateTimeUtc = cdg.Key.EndDateTimeUtc,
                        StartDateTime = forAzurePlan ? cdg.Key.StartDateTimeUtc : TimeHelper.ConvertToLocal(cdg.Key.StartDateTimeUtc),
                        EndDateTime = forAzurePlan ? cdg.Key.EndDateTimeUtc : TimeHelper.ConvertToLocal(cdg.Key.EndDateTimeUtc),
                        ResourceId = cdg.Key.ResourceId,
                        ResourceCategory = cdg.Key.ResourceCategory,
                        ResourceSubcategory = cdg.Key.ResourceSubcategory,
                        ResourceName = cdg.Key.ResourceName,
                        ResourceUri = cdg.Key.ResourceUri,
                        MeterId = cdg.Key.MeterId,
                        Unit = cdg.Key.Unit,
                        Consumed = cdg.Max(v => v.Consumed),
                        IncludedQuantity = cdg.Max(v => v.IncludedQuantity),
                        Currency = cdg.Key.Currency,
                        RatesWithMaxValue = cdg.Select(v => new RateWithMaxValue(
                            (double)v.PriceLevelMinValue,
                            v.PriceLevelMaxValue == null ? (double?) null : (double?) Convert.ToDouble(v.PriceLevelMaxValue),
                            v.Price)).ToList()
                    })
                    .ToList();

            // Items with exactly one rate and an IncludedQuantity within 1e-07 of zero are kept as
            // built above, one per meter and interval.
            var consumedReportItems = consumedReportItems1 //total in groups employing max
                    // block for resources with one rate and 0 included quantity
                    .Where(i => i.RatesWithMaxValue.Count == 1 && Math.Abs(i.IncludedQuantity) < 1e-07)
                .ToList();


            // Items with several price levels or a positive IncludedQuantity are merged per
            // resource, unit and currency across all meters and intervals: earliest start, latest
            // end, summed Consumed and MeterId set to 0. Sorting by MeterId first makes Last()
            // take IncludedQuantity from the highest MeterId; the rates come from the item whose
            // prices add up to the most, the last one on ties. For example, meters 7 and 9
            // consuming 40 and 60 merge into one item consuming 100 with meter 9's included
            // quantity.
            var consumedReportItemsWithMultipleRatesAndIncludedQuantity = consumedReportItems1
                    //block of resources having price levels or included quantity
                .Where(i => i.RatesWithMaxValue.Count > 1 || i.IncludedQuantity > 0d)
                .OrderBy(ri => ri.MeterId)
                .GroupBy(ri => new
                {
                    ri.ResourceId,
                    ri.ResourceCategory,
                    ri.ResourceSubcategory,
                    ri.ResourceName,
                    ri.ResourceUri,
                    ri.Unit,
                    ri.Currency
                })
                .Select(rig => new ConsumedReportItem
                {
                    StartDateTimeUtc = rig.Min(i => i.StartDateTimeUtc),
                    EndDateTimeUtc = rig.Max(i => i.EndDateTimeUtc),
                    StartDateTime = rig.Min(i => forAzurePlan ? i.StartDateTimeUtc : TimeHelper.ConvertToLocal(i.StartDateTimeUtc)),
                    EndDateTime = rig.Max(i => forAzurePlan ? i.EndDateTimeUtc : TimeHelper.ConvertToLocal(i.EndDateTimeUtc)),
                    ResourceId = rig.Key.ResourceId,
                    ResourceCategory = rig.Key.ResourceCategory,
                    ResourceSubcategory = rig.Key.ResourceSubcategory,
                    ResourceName = rig.Key.ResourceName,
                    ResourceUri = rig.Key.ResourceUri,
                    MeterId = 0,
                    Unit = rig.Key.Unit,
                    Consumed = rig.Sum(c => c.Consumed),
                    IncludedQuantity = rig.Last().IncludedQuantity,
                    Currency = rig.Key.Currency,
                    RatesWithMaxValue = rig.OrderBy(i => i.RatesWithMaxValue.Sum(p => p.Price)).Last().RatesWithMaxValue
                })
                .ToList();

            // Merged tiered items come first in ReportItems, followed by the single-rate items;
            // Union also drops any item equal to one already taken under ConsumedReportItem's
            // equality.
            var consumedReport = new ConsumedReport()
            {
                OrganizationItemId = organizationItemId,
                BillingPeriodStartDate = billingPeriodStartDate,
                BillingPeriodEndDate = billingPeriodEndDate,
                ReportItems = consumedReportItemsWithMultipleRatesAndIncludedQuantity.Union(consumedReportItems).ToList()
            };

            // marginPercent is written onto each rate object of every item in place, so the
            // default 0 leaves a zero margin on all rates of the report.
            foreach (var reportItem in consumedReport.ReportItems)
            {
                foreach (var rateWithMaxValue in reportItem.RatesWithMaxValue)
                {
                    rateWithMaxValue.MarginPercent = marginPercent;
                }
            }
            return consumedReport;
        }

        /// <summary>
        /// Reads cached summary rows for one user, organization and billing day from the table
        /// UpdateConsumedReportSummarizeCache writes, mapped onto ConsumedReportSummarize objects;
        /// no matching row gives an empty list.
        /// </summary>
        public List<ConsumedReportSummarize> GetConsumedReportSummarizeCache(int userId, int organizationItemId, int billingYear, int billingMonth, int day)
        {
            var result = new List<ConsumedReportSummarize>();
            // ResourceGroup is not filtered, so rows for every resource group of that day come
            // back.
            var ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, @"SELECT * 
                    FROM AzureConsumedReportCache 
                    WHERE UserId=@UserId AND OrganizationItemId=@OrganizationItemId AND BillingYear=@BillingYear AND BillingMonth=@BillingMonth AND Day=@Day",
                new SqlParameter("@UserId", userId),
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@BillingYear", billingYear),
                new SqlParameter("@BillingMonth", billingMonth),
                new SqlParameter("@Day", day));

            ObjectUtils.FillCollectionFromDataView(result, ds.Tables[0].DefaultView);
            return result;
        }

        /// <summary>
        /// Same lookup as GetConsumedReportSummarizeCache, but against
        /// AzureConsumedReportByResourcesCache, whose rows
        /// UpdateConsumedReportByResourcesSummarizeCache keys by ResourceCategory as well.
        /// </summary>
        public List<ConsumedReportSummarize> GetConsumedReportByResourcesSummarizeCache(int userId, int organizationItemId, int billingYear, int billingMonth, int day)
        {
            var result = new List<ConsumedReportSummarize>();
            var ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, @"SELECT * 
                    FROM AzureConsumedReportByResourcesCache 
                    WHERE UserId=@UserId AND OrganizationItemId=@OrganizationItemId AND BillingYear=@BillingYear AND BillingMonth=@BillingMonth AND Day=@Day",
                new SqlParameter("@UserId", userId),
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@BillingYear", billingYear),
                new SqlParameter("@BillingMonth", billingMonth),
                new SqlParameter("@Day", day));

            ObjectUtils.FillCollectionFromDataView(result, ds.Tables[0].DefaultView);
            return result;
        }

        #region Check DataAfterCollecting Cache Existing

        /// <summary>
        /// Tells whether any cached summary for this organization and day was saved with
        /// DataAfterCollecting set; UserId is not part of the filter, so a row of any user counts.
        /// unitOfWork must not be null, because its Transaction is read directly and the query runs
        /// inside it.
        /// </summary>
        public bool CheckConsumedReportSummarizeCacheExisting(int itemId, int year, int month, int day, UnitOfWork unitOfWork)
        {
            var result = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text, @"SELECT COUNT(*) 
                    FROM AzureConsumedReportCache 
                    WHERE OrganizationItemId=@OrganizationItemId AND BillingYear=@Year AND BillingMonth=@Month AND Day=@Day AND DataAfterCollecting=1
                ",
                new SqlParameter("@OrganizationItemId", itemId),
                new SqlParameter("@Year", year),
                new SqlParameter("@Month", month),
                new SqlParameter("@Day", day));
            // COUNT(*) comes back as a boxed int, so the unbox matches; the null and DBNull checks
            // make an empty result read as false.
            return result != null && !(result is System.DBNull) && (int)result > 0;

        }

        /// <summary>
        /// Upserts each summary row keyed by user, organization, year, month, day and resource
        /// group: an existing row gets its cost, price, margin, period start and flag overwritten,
        /// otherwise a new row is inserted. One statement runs per record on the caller's
        /// transaction, so a failure partway leaves earlier records written until that transaction
        /// is rolled back. The same dataAfterCollecting value is stored on every record of the
        /// call, and the default false clears the flag on rows it updates.
        /// </summary>
        public void UpdateConsumedReportSummarizeCache(List<ConsumedReportSummarize> reporstSummarize, UnitOfWork unitOfWork, bool dataAfterCollecting = false)
        {

            foreach (var record in reporstSummarize)
            {
                SqlHelper.ExecuteNonQuery(unitOfWork.Transaction, CommandType.Text, @"
                IF EXISTS (SELECT 1 FROM AzureConsumedReportCache 
                    WHERE UserId=@UserId AND OrganizationItemId=@OrganizationItemId AND BillingYear=@BillingYear AND BillingMonth=@BillingMonth AND Day=@Day
                         AND ResourceGroup=@ResourceGroup)

                    UPDATE AzureConsumedReportCache SET ExternalCost=@ExternalCost, ExternalPrice=@ExternalPrice, Margin=@Margin, BillingPeriodStartDate=@BillingPeriodStartDate,
                            DataAfterCollecting=@DataAfterCollecting
                    WHERE UserId=@UserId AND OrganizationItemId=@OrganizationItemId AND BillingYear=@BillingYear AND BillingMonth=@BillingMonth AND Day=@Day
                         AND ResourceGroup=@ResourceGroup
                ELSE    
                    INSERT INTO [dbo].[AzureConsumedReportCache]
                               ([UserId]
                               ,[OrganizationItemId]
                               ,[ResourceGroup]
                               ,[BillingYear]
                               ,[BillingMonth]
                               ,[Day]
                               ,[ExternalCost]
                               ,[ExternalPrice]
                               ,[Margin]
                               ,[BillingPeriodStartDate]
                               ,[DataAfterCollecting])
                         VALUES (@UserId
                               ,@OrganizationItemId
                               ,@ResourceGroup
                               ,@BillingYear
                               ,@BillingMonth
                               ,@Day
                               ,@ExternalCost
                               ,@ExternalPrice
                               ,@Margin
                               ,@BillingPeriodStartDate
                               ,@DataAfterCollecting)
                ",
                    new SqlParameter("@UserId", record.UserId),
                    new SqlParameter("@OrganizationItemId", record.OrganizationItemId),
                    new SqlParameter("@ResourceGroup", record.ResourceGroup),
                    new SqlParameter("@BillingYear", record.BillingYear),
                    new SqlParameter("@BillingMonth", record.BillingMonth),
                    new SqlParameter("@Day", record.Day),
                    new SqlParameter("@ExternalCost", record.ExternalCost),
                    new SqlParameter("@ExternalPrice", record.ExternalPrice),
                    new SqlParameter("@Margin", record.Margin),
                    new SqlParameter("@BillingPeriodStartDate", record.BillingPeriodStartDate),
                    new SqlParameter("@DataAfterCollecting", dataAfterCollecting));
            }
        }

        /// <summary>
        /// Same check as CheckConsumedReportSummarizeCacheExisting, against the by-resources cache
        /// table and with the same need for a non-null unitOfWork.
        /// </summary>
        public bool CheckConsumedReportByResourcesSummarizeCacheExisting(int itemId, int year, int month, int day, UnitOfWork unitOfWork)
        {
            var result = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text, @"SELECT COUNT(*) 
                    FROM AzureConsumedReportByResourcesCache 
                    WHERE OrganizationItemId=@OrganizationItemId AND BillingYear=@Year AND BillingMonth=@Month AND Day=@Day AND DataAfterCollecting=1
                ",
                new SqlParameter("@OrganizationItemId", itemId),
                new SqlParameter("@Year", year),
                new SqlParameter("@Month", month),
                new SqlParameter("@Day", day));
            return result != null && !(result is System.DBNull) && (int)result > 0;
        }

        /// <summary>
        /// Upsert like UpdateConsumedReportSummarizeCache with ResourceCategory added to the key,
        /// so one resource group under two categories is stored as two rows.
        /// </summary>
        public void UpdateConsumedReportByResourcesSummarizeCache(List<ConsumedReportSummarize> reportsSummarize, UnitOfWork unitOfWork, bool dataAfterCollecting = false)
        {
            foreach (var record in reportsSummarize)
            {
                SqlHelper.ExecuteNonQuery(unitOfWork.Transaction, CommandType.Text, @"
                IF EXISTS (SELECT 1 FROM AzureConsumedReportByResourcesCache 
                    WHERE UserId=@UserId AND OrganizationItemId=@OrganizationItemId AND BillingYear=@BillingYear AND BillingMonth=@BillingMonth AND Day=@Day
                            AND ResourceCategory=@ResourceCategory AND ResourceGroup=@ResourceGroup)

                    UPDATE AzureConsumedReportByResourcesCache SET ExternalCost=@ExternalCost, ExternalPrice=@ExternalPrice, Margin=@Margin, BillingPeriodStartDate=@BillingPeriodStartDate,
                            DataAfterCollecting=@DataAfterCollecting
                    WHERE UserId=@UserId AND OrganizationItemId=@OrganizationItemId AND BillingYear=@BillingYear AND BillingMonth=@BillingMonth AND Day=@Day
                            AND ResourceCategory=@ResourceCategory AND ResourceGroup=@ResourceGroup 
                ELSE    
                    INSERT INTO [dbo].[AzureConsumedReportByResourcesCache]
                               ([UserId]
                               ,[OrganizationItemId]
                               ,[ResourceCategory]
                               ,[ResourceGroup]
                               ,[BillingYear]
                               ,[BillingMonth]
                               ,[Day]
                               ,[ExternalCost]
                               ,[ExternalPrice]
                               ,[Margin]
                               ,[BillingPeriodStartDate]
                               ,[DataAfterCollecting])
                         VALUES (@UserId
                               ,@OrganizationItemId
                               ,@ResourceCategory
                               ,@ResourceGroup
                               ,@BillingYear
                               ,@BillingMonth
                               ,@Day
                               ,@ExternalCost
                               ,@ExternalPrice
                               ,@Margin
                               ,@BillingPeriodStartDate
                               ,@DataAfterCollecting)
                ",
                    new SqlParameter("@UserId", record.UserId),
                    new SqlParameter("@OrganizationItemId", record.OrganizationItemId),
                    new SqlParameter("@ResourceCategory", record.ResourceCategory),
                    new SqlParameter("@ResourceGroup", record.ResourceGroup),
                    new SqlParameter("@BillingYear", record.BillingYear),
                    new SqlParameter("@BillingMonth", record.BillingMonth),
                    new SqlParameter("@Day", record.Day),
                    new SqlParameter("@ExternalCost", record.ExternalCost),
                    new SqlParameter("@ExternalPrice", record.ExternalPrice),
                    new SqlParameter("@Margin", record.Margin),
                    new SqlParameter("@BillingPeriodStartDate", record.BillingPeriodStartDate),
                    new SqlParameter("@DataAfterCollecting", dataAfterCollecting));
            }
        }
        #endregion

        #endregion

        #region Invoicing

        /// <summary>
        /// Get consumed organization records for specified billing period
        /// </summary>
        /// <param name="organizationItemId">Org space item id</param>
        /// <param name="minUsageStartTimeUtc">Ignore utilization records with usage start time earlier </param>
        /// <returns>List of records</returns>
        public List<UtilizationRecord> GetAzureUtilizationRecordsNotInvoiced(int organizationItemId,UnitOfWork unitOfWork = null, DateTime? minUsageStartTimeUtc = null)
        {
            var result = new List<UtilizationRecord>();

            // With a unitOfWork the procedure runs on its transaction and sees rows written
            // earlier in it; without one the null transaction is passed through. Only the first
            // result table is mapped into UtilizationRecord objects.
            var ds = SqlHelper.ExecuteDataset(
                ConnectionString,
                unitOfWork?.Transaction,
                CommandType.StoredProcedure,
                "GetAzureUtilizationRecordsNotInvoiced",
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc)
            );

            ObjectUtils.FillCollectionFromDataView(result, ds.Tables[0].DefaultView);
            return result;
        }


        /// <summary>
        /// Get consumed organization records for specified billing period for AzurePlan resource
        /// </summary>
        /// <param name="organizationItemId">Org space item id</param>
        /// <param name="minUsageStartTimeUtc">Ignore utilization records with usage start time earlier </param>
        /// <returns>List of records</returns>
        public List<UtilizationRecordAzurePlan> GetAzurePlanUtilizationRecordsNotInvoiced(int organizationItemId, UnitOfWork unitOfWork = null, DateTime? minUsageStartTimeUtc = null)
        {
            var result = new List<UtilizationRecordAzurePlan>();

            // Same as GetAzureUtilizationRecordsNotInvoiced, but calls the plan procedure and maps
            // the rows onto UtilizationRecordAzurePlan.
            var ds = SqlHelper.ExecuteDataset(
                ConnectionString,
                unitOfWork?.Transaction,
                CommandType.StoredProcedure,
                "GetAzurePlanUtilizationRecordsNotInvoiced",
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc)
            );

            ObjectUtils.FillCollectionFromDataView(result, ds.Tables[0].DefaultView);
            return result;
        }

        /// <summary>
        /// Return invoice items for period
        /// </summary>
        /// <param name="organizationItemId">Org space item id</param>
        /// <param name="periodYear">Invoice period year</param>
        /// <param name="periodMonth">Invoice period month</param>
        /// <param name="billingPeriodStartDay">Day of month that start billing period</param>
        /// <param name="unitOfWork">Unit of work </param>
        /// <param name="minUsageStartTimeUtc">Ignore utilization records with usage start time earlier </param>
        /// <param name="forAzurePlan">Items of Azure plan resources</param>
        /// <returns>List of invoice items</returns>
        public List<AzureEcInvoiceItem> GetInvoiceItemsForPeriod(int organizationItemId, int periodYear, int periodMonth, int billingPeriodStartDay, UnitOfWork unitOfWork = null, DateTime? minUsageStartTimeUtc = null, bool forAzurePlan = false)
        {
            // As in the consumed report, a start day past the month's end throws; here the period
            // is always one calendar month, with no day-offset option.
            var billingPeriodStartDate = new DateTime(periodYear, periodMonth, billingPeriodStartDay);
            var billingPeriodEndDate = billingPeriodStartDate.AddMonths(1);
            // Both branches send identical parameters and differ only in running on the caller's
            // transaction or on a fresh connection. Here one procedure picks plan or non-plan
            // items through @ForAzurePlan, and the UTC bounds are converted with
            // TimeHelper.ConvertToUtc in both cases.
            var items = ((unitOfWork != null)
                    ? SqlHelper.ExecuteDataset(unitOfWork.Transaction, CommandType.StoredProcedure, "GetAzureInvoicesTotalItemsForPeriod",
                        new SqlParameter("@OrganizationItemId", organizationItemId),
                        new SqlParameter("@BillingPeriodStartDate", billingPeriodStartDate),
                        new SqlParameter("@BillingPeriodEndDate", billingPeriodEndDate),
                        new SqlParameter("@BillingPeriodStartTimeUtc", TimeHelper.ConvertToUtc(billingPeriodStartDate)),
                        new SqlParameter("@BillingPeriodEndTimeUtc", TimeHelper.ConvertToUtc(billingPeriodEndDate)),
                        new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc),
                        new SqlParameter("@ForAzurePlan", forAzurePlan)
                    )
                    : SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureInvoicesTotalItemsForPeriod",
                        new SqlParameter("@OrganizationItemId", organizationItemId),
                        new SqlParameter("@BillingPeriodStartDate", billingPeriodStartDate),
                        new SqlParameter("@BillingPeriodEndDate", billingPeriodEndDate),
                        new SqlParameter("@BillingPeriodStartTimeUtc", TimeHelper.ConvertToUtc(billingPeriodStartDate)),
                        new SqlParameter("@BillingPeriodEndTimeUtc", TimeHelper.ConvertToUtc(billingPeriodEndDate)),
                        new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc),
                        new SqlParameter("@ForAzurePlan", forAzurePlan)
                    )
                )
                .Tables[0];

            // The first result table is mapped into AzureEcInvoiceItem objects; an empty table
            // gives an empty list.
            var result = new List<AzureEcInvoiceItem>();
            ObjectUtils.FillCollectionFromDataView(result, items.DefaultView);

            return result;

        }


        /// <summary>
        /// Create customer invoice
        /// </summary>
        /// <param name="userId">Holder</param>
        /// <param name="organizationItemId">Org space item id</param>
        /// <param name="invoiceAmount">Invoice amount</param>
        /// <param name="invoiceItems">Invoice items</param>
        /// <param name="currency">Currency</param>
        /// <param name="comment">Invoice comment</param>
        /// <param name="utilizationRecords">Utilization records</param>
        /// <param name="unitOfWork">Unit of work</param>
        /// <param name="azureAddonSubscriptionId">Addon subscription id, 0 for none</param>
        /// <param name="forAzurePlan">Invoice for Azure plan resources</param>
        /// <returns>Invoice identifier</returns>
        public decimal CreateEcInvoice(int userId, int organizationItemId, decimal invoiceAmount, IEnumerable<AzureEcInvoiceItem> invoiceItems, string currency, string comment, List<UtilizationRecord> utilizationRecords, UnitOfWork unitOfWork, int azureAddonSubscriptionId = 0, bool forAzurePlan = false)
        {
            // unitOfWork must not be null, since every statement here runs on its Transaction. The
            // general invoice row is written first: IsAzure is 1, taxes 0, and the unpaid amount
            // starts equal to invoiceAmount; a zero azureAddonSubscriptionId is stored as NULL.
            // SELECT @@IDENTITY in the same batch returns the identity of the row just inserted.
            var ecInvoiceId = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text, @"INSERT INTO [dbo].[EcInvoices]
                           ([UserId]
                           ,[SubscriptionId]
                           ,[IsAzure]
                           ,[Amount]
                           ,[Comment]
                            ,[UnpaidAmount]
                            ,[TaxesAmount])
                     VALUES
                           (@UserId
                           ,@SubscriptionId
                           ,1
                           ,@Amount
                           ,@Comment
                            ,@UnpaidAmount
                            ,0);
                SELECT @@IDENTITY
                ",
                new SqlParameter("@UserId", userId),
                new SqlParameter("@SubscriptionId", azureAddonSubscriptionId == 0 ? (int?)null : azureAddonSubscriptionId),
                new SqlParameter("@Amount", invoiceAmount),
                new SqlParameter("@Comment", comment + (forAzurePlan ? " (AP)" : "")),
                new SqlParameter("@UnpaidAmount", invoiceAmount)
            );

            // The Azure invoice row points to the general one through EcInvoiceId; its own
            // identity, azureInvoiceId, is what utilization records and invoice items reference
            // below and what the method returns. Both rows get the same comment, with " (AP)"
            // appended for plan invoices.
            var azureInvoiceId = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text, @"INSERT INTO [dbo].[AzureEcInvoices]
                           ([UserId]
                           ,[OrganizationItemId]
                           ,[Amount]
                           ,[Currency]
                           ,[Comment]
                           ,[EcInvoiceId])
                     VALUES
                           (@UserId
                           ,@OrganizationItemId
                           ,@Amount
                           ,@Currency
                           ,@Comment
                           ,@EcInvoiceId);
                SELECT @@IDENTITY
                ",
                new SqlParameter("@UserId", userId),
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@Amount", invoiceAmount),
                new SqlParameter("@Currency", currency),
                new SqlParameter("@Comment", comment + (forAzurePlan ? " (AP)" : "")),
                new SqlParameter("@EcInvoiceId", ecInvoiceId)
            );


            //Update account info records
            foreach (var record in utilizationRecords)
            {
                // Each record is marked IsAccounted and tied to the Azure invoice in the
                // accounts-data table, by updating an existing link row or inserting a new one. If
                // the record already has an EcInvoiceId there, RAISERROR at severity 16 makes
                // SqlClient throw a SqlException, which ends the loop before any invoice items are
                // saved; the caller's transaction then decides what is kept.
                if (!forAzurePlan)
                {
                    SqlHelper.ExecuteNonQuery(unitOfWork.Transaction, CommandType.Text, @"
                    UPDATE AzureUtilizationRecords SET IsAccounted = 1 WHERE Id = @UtilizationRecordId;
                    IF EXISTS (SELECT 1 from AzureUtilizationRecordAccountsData WHERE UtilizationRecordId = @UtilizationRecordId)
                    BEGIN
                        IF EXISTS (SELECT 1 from AzureUtilizationRecordAccountsData WHERE UtilizationRecordId = @UtilizationRecordId AND EcInvoiceId IS NOT NULL)
                            RAISERROR ('Utilization Record is contained in Invoice already.', 16, 1);
                        ELSE
                            UPDATE AzureUtilizationRecordAccountsData SET EcInvoiceId = @EcInvoiceId WHERE UtilizationRecordId = @UtilizationRecordId;
                    END ELSE
                        INSERT INTO AzureUtilizationRecordAccountsData (UtilizationRecordId, EcInvoiceId) VALUES (@UtilizationRecordId, @EcInvoiceId);
                    ",
                        new SqlParameter("@UtilizationRecordId", record.Id),
                        new SqlParameter("@EcInvoiceId", azureInvoiceId));
                }
                else
                {
                    // Plan invoices follow the same rules on the AzurePlan tables; each record's
                    // Id is looked up in AzurePlanUtilizationRecords, so for plan invoices the
                    // list must hold plan record ids even though it is typed as UtilizationRecord.
                    SqlHelper.ExecuteNonQuery(unitOfWork.Transaction, CommandType.Text, @"
                    UPDATE AzurePlanUtilizationRecords SET IsAccounted = 1 WHERE Id = @UtilizationRecordId;
                    IF EXISTS (SELECT 1 from AzurePlanUtilizationRecordAccountsData WHERE UtilizationRecordId = @UtilizationRecordId)
                    BEGIN
                        IF EXISTS (SELECT 1 from AzurePlanUtilizationRecordAccountsData WHERE UtilizationRecordId = @UtilizationRecordId AND EcInvoiceId IS NOT NULL)
                            RAISERROR ('Utilization Record is contained in Invoice already.', 16, 1);
                        ELSE
                            UPDATE AzurePlanUtilizationRecordAccountsData SET EcInvoiceId = @EcInvoiceId WHERE UtilizationRecordId = @UtilizationRecordId;
                    END ELSE
                        INSERT INTO AzurePlanUtilizationRecordAccountsData (UtilizationRecordId, EcInvoiceId) VALUES (@UtilizationRecordId, @EcInvoiceId);
                    ",
                        new SqlParameter("@UtilizationRecordId", record.Id),
                        new SqlParameter("@EcInvoiceId", azureInvoiceId));
                }
            }

            //Save invoice records
            foreach (var record in invoiceItems)
            {
                // One insert per invoice item under azureInvoiceId; null ResourceName,
                // ResourceCategory and ResourceSubcategory are stored as empty strings, other
                // fields as given.
                SqlHelper.ExecuteNonQuery(unitOfWork.Transaction, CommandType.Text, @"
                    INSERT INTO [dbo].[AzureEcInvoiceItems]
                               ([InvoiceId]
                               ,[ResourceId]
                               ,[ResourceUri]
                               ,[ResourceName]
                               ,[ResourceCategory]
                               ,[ResourceSubcategory]
                               ,[Unit]
                               ,[ConsumedBillable]
                               ,[Currency]
                               ,[CostRounded]
                               ,[StartDateTime]
                               ,[EndDateTime]
                                )
                         VALUES
                               (@InvoiceId
                               ,@ResourceId
                               ,@ResourceUri
                               ,@ResourceName
                               ,@ResourceCategory
                               ,@ResourceSubcategory
                               ,@Unit
                               ,@ConsumedBillable
                               ,@Currency
                               ,@CostRounded
                               ,@StartDateTime
                               ,@EndDateTime
                                )
                    ",
                    new SqlParameter("@InvoiceId", azureInvoiceId),
                    new SqlParameter("@ResourceId", record.ResourceId),
                    new SqlParameter("@ResourceUri", record.ResourceUri),
                    new SqlParameter("@ResourceName", record.ResourceName ?? ""),
                    new SqlParameter("@ResourceCategory", record.ResourceCategory ?? ""),
                    new SqlParameter("@ResourceSubcategory", record.ResourceSubcategory ?? ""),
                    new SqlParameter("@Unit", record.Unit),
                    new SqlParameter("@ConsumedBillable", record.ConsumedBillable),
                    new SqlParameter("@Currency", record.Currency),
                    new SqlParameter("@CostRounded", record.CostRounded),
                    new SqlParameter("@StartDateTime", record.StartDateTime),
                    new SqlParameter("@EndDateTime", record.EndDateTime)
                );
            }

            // @@IDENTITY is numeric in SQL Server and arrives as a boxed decimal, hence the
            // decimal cast; 0 is returned only when the query yielded null or DBNull.
            return (azureInvoiceId != null && !(azureInvoiceId is System.DBNull)) ? (decimal)azureInvoiceId : 0;
        }


        #endregion

        #region Invoice Management

        /// <summary>
        /// Loads an Azure invoice and, if found, fills its Items from AzureEcInvoiceItems rows
        /// whose InvoiceId equals the same id, which matches the id CreateEcInvoice returns because
        /// items are stored under it. Returns null when the procedure finds no invoice.
        /// </summary>
        public AzureEcInvoice GetAzureEcInvoice(int id)
        {
            var result = new List<AzureEcInvoice>();
            var ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureEcInvoice", new SqlParameter("@Id", id));
            ObjectUtils.FillCollectionFromDataView(result, ds.Tables[0].DefaultView);

            // Only the first mapped row is used if the procedure returns several.
            var info = result.FirstOrDefault();
            if(info != null)
            {
                ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, 
                    @"
                    SELECT [InvoiceId]
                          ,[ResourceId]
                          ,[ResourceUri]
                          ,[ResourceName]
                          ,[ResourceCategory]
                          ,[ResourceSubcategory]
                          ,[Unit]
                          ,[ConsumedBillable]
                          ,[Currency]
                          ,[CostRounded]
                          ,[StartDateTime]
                          ,[EndDateTime]
                      FROM [dbo].[AzureEcInvoiceItems]
                      WHERE InvoiceId = @Id
                    ",
                new SqlParameter("@Id", id));
                ObjectUtils.FillCollectionFromDataView(info.Items, ds.Tables[0].DefaultView);
            }
            return info;
        }

        /// <summary>
        /// Maps a general EcInvoices id to the matching AzureEcInvoices id, returning 0 when none
        /// exists; if several Azure rows link to the same invoice, ExecuteScalar yields the first
        /// row's Id.
        /// </summary>
        public int GetAzureEcInvoiceIdForInvoiceId(int invoiceId)
        {
            var result = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, @"SELECT Id FROM AzureEcInvoices WHERE  EcInvoiceId=@InvoiceId",
                new SqlParameter("@InvoiceId", invoiceId));
            return (result != null && !(result is System.DBNull)) ? (int)result : 0;
        }

        #endregion

        #region Remove MS Online Services Link

        /// <summary>
        /// Counts service properties of services whose provider is named MicrosoftOnlineServices;
        /// the default serviceId 0 counts across all such services, while any other value restricts
        /// the count to that one service.
        /// </summary>
        public bool IsExistsMsolServicesProperties(int serviceId = 0)
        {
            var result = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, @"
                SELECT count(*) AS PropertiesCounter
                FROM ServiceProperties sp 
	                JOIN Services s ON sp.ServiceID = s.ServiceID
	                JOIN Providers p ON s.ProviderID = p.ProviderID
                WHERE p.ProviderName = 'MicrosoftOnlineServices'
                    AND (@ServiceId=0 OR sp.ServiceID = @ServiceId)
                ",
                new SqlParameter("@ServiceId", serviceId));
            // COUNT(*) is a boxed int, and any count above zero reads as true.
            return result != null && !(result is System.DBNull) && (int)result > 0;
        }

        /// <summary>
        /// Deletes every service property of every service under the MicrosoftOnlineServices
        /// provider in one statement on its own connection; it takes no service id, so it cannot be
        /// narrowed the way IsExistsMsolServicesProperties can.
        /// </summary>
        public void DeleteMsolServicesProperties()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
                DELETE FROM ServiceProperties
	                WHERE ServiceID in (
		                SELECT ServiceID FROM
			                Services s JOIN Providers p ON s.ProviderID = p.ProviderID
		                WHERE p.ProviderName = 'MicrosoftOnlineServices')
                ");
        }

        #endregion

    }
}
