/*
 * Stores and reads Azure billing data in SQL Server: rate cards with their meters, rates and tags;
 * imported utilization records; consumption reports built from that data; per-day report caches;
 * and invoices that mark utilization records as billed. Writes generally insert a parent row, read
 * its new id from a return value or @@IDENTITY, and then insert child rows under that id.
 * Consumption data flows from stored procedures through a LINQ grouping step into ConsumedReport
 * objects, with a separate path for Azure plan records. Cache and invoice writers take a
 * UnitOfWork and run every statement on its transaction, so their rows are written together with
 * the caller's other work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using Microsoft.ApplicationBlocks.Data;

using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Common;




namespace TalleRex.EnterpriseServer.Data
{
    /// <summary>
    /// Data access for Azure billing, built on DataProviderBase, which supplies ConnectionString
    /// and, going by the generic argument, a shared instance.
    /// </summary>
    public class AzureDataProvider: DataProviderBase<AzureDataProvider>
    {
        /// <summary>
        /// Creates a rate card for a currency and region and returns the int the stored procedure
        /// passes to RETURN, taken as the new rate card id.
        /// </summary>
        public int AddAzureRateCard(string currency, string region)
        {
            // A ReturnValue parameter receives the procedure's RETURN status; the cast below
            // assumes the procedure always returns a value.
            SqlParameter returnIdParam = new SqlParameter("@ReturnValue", SqlDbType.Int);
            returnIdParam.Direction = ParameterDirection.ReturnValue;

            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                "AddAzureRateCard",
                new SqlParameter("@Currency", currency),
                new SqlParameter("@Region", region),
                returnIdParam);

            return (int)returnIdParam.Value;

        }

        /// <summary>
        /// Saves one meter under a rate card, then its price tiers and tags under the new meter id.
        /// Each call is a separate command on the connection string, not on a shared transaction.
        /// </summary>
        public void AddAzureRateCardMeter(int rateCardId, Meter meter)
        {
            // BigInt return value; Convert.ToInt64 below reads it as the new meter id.
            SqlParameter returnIdParam = new SqlParameter("@ReturnValue", SqlDbType.BigInt);
            returnIdParam.Direction = ParameterDirection.ReturnValue;

            // A default DateTime is earlier than the earliest value a SQL datetime can hold and
            // would be rejected by the parameter. Such dates are raised to SqlDateTime.MinValue.
            // This changes the caller's Meter object.
            if (meter.EffectiveDate < SqlDateTime.MinValue.Value)
                meter.EffectiveDate = SqlDateTime.MinValue.Value;

            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                "AddAzureRateCardMeter",
                new SqlParameter("@RateCardId", rateCardId),
                new SqlParameter("@ResourceId", meter.ResourceId),
                new SqlParameter("@EffectiveDate", meter.EffectiveDate),
                new SqlParameter("@Name", meter.Name),
                new SqlParameter("@Category", meter.Category),
                new SqlParameter("@Subcategory", meter.Subcategory),
                new SqlParameter("@Region", meter.Region),
                new SqlParameter("@Unit", meter.Unit),
                new SqlParameter("@IncludedQuantity", meter.IncludedQuantity),
                returnIdParam);

            // Any id of zero or less skips the rate and tag inserts, so the meter is saved without
            // its children.
            long meterId = Convert.ToInt64(returnIdParam.Value);

            if (meterId > 0)
            {
                // One procedure call per tier; MinimumValue is the consumption level at which
                // Price starts to apply.
                foreach(Rate rate in meter.Rates)
                {
                    SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                    "AddAzureRateCardMeterRate",
                    new SqlParameter("@MeterId", meterId),
                    new SqlParameter("@MinimumValue", rate.MinimumValue),
                    new SqlParameter("@Price", rate.Price));

                }

                // Tags are plain strings and are each sent as a separate row.
                foreach (string tag in meter.Tags)
                {
                    SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                    "AddAzureRateCardMeterTag",
                    new SqlParameter("@MeterId", meterId),
                    new SqlParameter("@Tag", tag));

                }

            }
            
        }

        /// <summary>
        /// Passes the filter, sort and paging values straight to the stored procedure, which does
        /// the filtering and paging; startRowIndex and maximumRows select the page window.
        /// </summary>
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
        /// Returns the price tiers stored for one meter by AddAzureRateCardMeter.
        /// </summary>
        public DataSet GetAzureRateCardMeterRates(long meterId)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureRateCardMeterRates",
                    new SqlParameter("@MeterId", meterId)
                    );
        }

        public DataSet GetAzureRateCards()
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureRateCards");
        }

        /// <summary>
        /// Saves one utilization record for an organization item, then its info fields and tags
        /// under the id the procedure returns.
        /// </summary>
        public void AddOrUpdateAzureUtilizationRecord(int organizationItemId, int subscriptionCode, UtilizationRecord utilizationRecord)
        {
            // Receives the procedure's RETURN value, read below as the new record id.
            SqlParameter returnIdParam = new SqlParameter("@ReturnValue", SqlDbType.BigInt);
            returnIdParam.Direction = ParameterDirection.ReturnValue;

            // Quantity is forced to SqlDbType.Float so the parameter type does not depend on the
            // inferred CLR type.
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                "AddAzureUtilizationRecord",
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
                returnIdParam);

            // A zero or negative id leaves the info fields and tags unwritten.
            long utilizationRecordId = Convert.ToInt64(returnIdParam.Value);

            if (utilizationRecordId > 0)
            {
                // Info fields are sent as the record holds them, one call per name/value pair.
                foreach (NameAndValue infoField in utilizationRecord.InfoFields)
                {
                    SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                        "AddAzureUtilizationRecordInfoFields",
                        new SqlParameter("@UtilizationRecordId", utilizationRecordId),
                        new SqlParameter("@Name", infoField.Name),
                        new SqlParameter("@Value", infoField.Value));

                }

                // A tag with a null value is stored as an empty string.
                foreach (NameAndValue tag in utilizationRecord.Tags)
                {
                    SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                        "AddAzureUtilizationRecordTags",
                        new SqlParameter("@UtilizationRecordId", utilizationRecordId),
                        new SqlParameter("@Name", tag.Name),
                        new SqlParameter("@Value", tag.Value ?? ""));

                }

            }

        }



        /// <summary>
        /// Azure plan counterpart of AddOrUpdateAzureUtilizationRecord. It also sends the billing
        /// total, currency and partner earned credit rate. It writes no info fields or tags.
        /// </summary>
        public void AddOrUpdateAzurePlanUtilizationRecord(int organizationItemId, int subscriptionCode, UtilizationRecordAzurePlan utilizationRecord)
        {
            SqlParameter returnIdParam = new SqlParameter("@ReturnValue", SqlDbType.BigInt);
            returnIdParam.Direction = ParameterDirection.ReturnValue;

            // Quantity and BillingTotal are both forced to Float.
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                "AddAzurePlanUtilizationRecord",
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
                
                returnIdParam);
           

        }


        /// <summary>
        /// Builds the consumption report for a billing period. forAzurePlan picks the data: null
        /// merges regular and Azure plan items into one report, false returns only regular items,
        /// true returns only plan items. systemController is Lazy, and its Value is read only when
        /// a sub-report is built.
        /// </summary>
        public ConsumedReport GetOrganizationAzureConsumedReport(Lazy<ISystemController> systemController, int organizationItemId, int rateCardId,
            int billingYear, int billingMonth, int startDayOfBillingPeriod,
            int daysOffsetInsteadFullMonth = 0, double marginPercent = 0.0, UnitOfWork unitOfWork = null, DateTime? minUsageStartTimeUtc = null, bool? forAzurePlan = null)
        {
            // Throws ArgumentOutOfRangeException if startDayOfBillingPeriod does not exist in that
            // month, for example day 31 in a 30-day month.
            DateTime startDate= new DateTime(billingYear, billingMonth, startDayOfBillingPeriod);
            // A zero offset gives a full month: start day 15 of month 3 ends on day 15 of month 4.
            // An offset of 10 ends on day 25 of month 3 instead.
            DateTime endDate= daysOffsetInsteadFullMonth == 0 ? startDate.AddMonths(1) : startDate.AddDays(daysOffsetInsteadFullMonth);
            // Starts as an empty report so that the forAzurePlan == true path, which skips the
            // regular query, never holds null here.
            ConsumedReport report1 = new ConsumedReport();

            // Runs for null and false; true skips the regular query.
            if (forAzurePlan == null || !forAzurePlan.Value)
            {
                report1 = GetOrganizationAzureConsumedReport(organizationItemId, rateCardId, startDate, endDate, marginPercent, unitOfWork, minUsageStartTimeUtc, false, systemController.Value);
            }

            // Only false returns here, with the regular items alone.
            if (forAzurePlan != null && !forAzurePlan.Value)
            {
                return report1;
            }

            // Reached for null and true; the same period and margin are used for the plan query.
            ConsumedReport report2 = GetOrganizationAzureConsumedReport(organizationItemId, rateCardId, startDate, endDate, marginPercent, unitOfWork, minUsageStartTimeUtc, true, systemController.Value);

            // true returns the plan report alone; null falls through to the merge.
            if (forAzurePlan != null)
            {
                return report2;
            }

            // The merged report keeps report1's organization and period fields; only report2's
            // items are appended.
            report1.ReportItems.AddRange(report2.ReportItems);

            return report1;
        }

        /// <summary>
        /// Runs one consumption query and turns its rows into report items. Rows are grouped per
        /// meter and period, and multi-tier meters are then folded per resource. systemController
        /// must not be null, because the timeout setting is read from it first.
        /// </summary>
        private ConsumedReport GetOrganizationAzureConsumedReport(int organizationItemId, int rateCardId,
            DateTime billingPeriodStartDate, DateTime billingPeriodEndDate, double marginPercent,
            UnitOfWork unitOfWork=null, DateTime? minUsageStartTimeUtc=null, bool forAzurePlan = false, ISystemController systemController = null)
        {

            // The query timeout comes from the ReportsSettings system settings, with "0" when the
            // key is absent.
            var reportsSqlTimeout = systemController.GetSystemSettingsActive("ReportsSettings", false).GetValueOrDefault("ReportsSqlTimeout", "0");
            
            // An empty stored value is also treated as "0". Any other non-numeric text makes
            // int.Parse below throw FormatException before a query runs.
            if (String.IsNullOrEmpty(reportsSqlTimeout))
                reportsSqlTimeout = "0";

            // Plan data passes the period bounds to the UTC parameters unchanged. Regular data
            // converts them with TimeHelper.ConvertToUtc. Both queries run on the unit of work's
            // transaction when one is given.
            var reportData = (forAzurePlan ?
                SqlHelper.ExecuteDataset(ConnectionString, unitOfWork?.Transaction, System.Data.CommandType.StoredProcedure,
                "GetAzurePlanConsumedData",
                int.Parse(reportsSqlTimeout),
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@BillingPeriodStartDate", billingPeriodStartDate),
                new SqlParameter("@BillingPeriodEndDate", billingPeriodEndDate),
                new SqlParameter("@BillingPeriodStartTimeUtc", billingPeriodStartDate),
                new SqlParameter("@BillingPeriodEndTimeUtc", billingPeriodEndDate),
                new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc)
                ) :
                SqlHelper.ExecuteDataset(ConnectionString, unitOfWork?.Transaction, System.Data.CommandType.StoredProcedure,
                "GetAzureConsumedData",
                int.Parse(reportsSqlTimeout),
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@RateCadrId", rateCardId),
                new SqlParameter("@BillingPeriodStartDate", billingPeriodStartDate),
                new SqlParameter("@BillingPeriodEndDate", billingPeriodEndDate),
                new SqlParameter("@BillingPeriodStartTimeUtc", TimeHelper.ConvertToUtc(billingPeriodStartDate)),
                new SqlParameter("@BillingPeriodEndTimeUtc", TimeHelper.ConvertToUtc(billingPeriodEndDate)),
                new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc)
                )).Tables[0];


            // Each row is one price tier of one meter in one usage period. Rows with the same
            // period, resource, meter, unit and currency become one item, with one
            // RateWithMaxValue per row. Consumed and IncludedQuantity take the group maximum, so
            // three tier rows with Consumed 40 give 40, not 120. Field<T> throws on a DBNull in a
            // non-nullable column. PriceLevelMaxValue is nullable, so a tier may have no upper
            // bound.
            List<ConsumedReportItem> report1 = reportData.AsEnumerable()
                .Cast<System.Data.DataRow>()
                .Select(t =>
                    new
                    {
                        StartDateTimeUtc = t.Field<DateTime>("StartDateTimeUtc"),
                        EndDateTimeUtc = t.Field<DateTime>("EndDateTimeUtc"),
                        ResourceId = t.Field<string>("ResourceId"),
                        ResourceCategory = t.Field<string>("ResourceCategory"),
                        ResourceSubcategory = t.Field<string>("ResourceSubcategory"),
                        ResourceName = t.Field<string>("ResourceName"),
                        ResourceUri = t.Field<string>("ResourceUri"),
                        MeterId = t.Field<long>("MeterId"),
                        Unit = t.Field<string>("Unit"),
                        Consumed = t.Field<double>("Consumed"),
                        IncludedQuantity = t.Field<double>("IncludedQuantity"),
                        Currency = t.Field<string>("Currency"),
                        PriceLevelMinValue = t.Field<decimal>("PriceLevelMinValue"),
                        PriceLevelMaxValue = t.Field<decimal?>("PriceLevelMaxValue"),
                        Price = t.Field<double>("Price")
                    })
                .ToList().GroupBy(cd => new { cd.StartDateTimeUtc, cd.EndDateTimeUtc, cd.ResourceId, cd.ResourceCategory, cd.ResourceSubcategory, cd.ResourceName, cd.ResourceUri, cd.MeterId, cd.Unit, cd.Currency })
                .Select(cdg => new ConsumedReportItem()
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
                    RatesWithMaxValue = cdg.Select(v => new RateWithMaxValue((double)v.PriceLevelMinValue, (double?)v.PriceLevelMaxValue, v.Price)).ToList()
                })
                .ToList();

            // Items with a single price and no included quantity go to the report as they are. The
            // 1.0E-7 tolerance treats tiny floating point residues as zero.
            List<ConsumedReportItem> singleLevelItemsWithDefinedPrice = report1.Where(i => i.RatesWithMaxValue.Count == 1 && Math.Abs(i.IncludedQuantity)<1.0E-7).ToList();

            // Items with several tiers or a positive included quantity are merged per resource
            // across periods and meters. Items are ordered by MeterId first, so Last() takes the
            // IncludedQuantity of the highest meter id. Consumed is summed. Rates come from the
            // item whose tier prices add up highest: tiers summing to 5 and 7 keep the 7 list. The
            // merged item has MeterId 0 and spans the earliest start to the latest end.
            List<ConsumedReportItem> report2 = report1.Where(i => i.RatesWithMaxValue.Count > 1 || i.IncludedQuantity>0).OrderBy(ri => ri.MeterId)
                    .GroupBy(ri => new { ri.ResourceId, ri.ResourceCategory, ri.ResourceSubcategory, ri.ResourceName, ri.ResourceUri, ri.Unit, ri.Currency })
                    .Select(rig => new ConsumedReportItem() {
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
                        RatesWithMaxValue = rig.OrderBy(i=>i.RatesWithMaxValue.Sum(p=>p.Price)).Last().RatesWithMaxValue
                    })
                .ToList();

            // The report combines the merged tiered items and the single-price items in one list.
            ConsumedReport result = new ConsumedReport()
            {
                OrganizationItemId = organizationItemId,
                BillingPeriodStartDate = billingPeriodStartDate,
                BillingPeriodEndDate = billingPeriodEndDate,
                ReportItems = report2.Union(singleLevelItemsWithDefinedPrice).ToList()
            };

            // The margin is set on every rate after the lists are built, so items from both groups
            // carry the same marginPercent.
            foreach (ConsumedReportItem result_reportItem in result.ReportItems)
            {
                foreach (RateWithMaxValue result_reportItem_rateWithMaxValue in result_reportItem.RatesWithMaxValue)
                {
                    result_reportItem_rateWithMaxValue.MarginPercent = marginPercent;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the cached per-resource-group summary rows for one user, organization item and
        /// day; an empty list means nothing is cached for that key.
        /// </summary>
        public List<ConsumedReportSummarize> GetConsumedReportSummarizeCache(int userId, int organizationItemId, int billingYear, int billingMonth, int day)
        {
            List<ConsumedReportSummarize> result = new List<ConsumedReportSummarize>();

            // FillCollectionFromDataView maps the selected columns onto ConsumedReportSummarize
            // properties.
            DataTable dt = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text,
                @"SELECT * 
                    FROM AzureConsumedReportCache 
                    WHERE UserId=@UserId AND OrganizationItemId=@OrganizationItemId AND BillingYear=@BillingYear AND BillingMonth=@BillingMonth AND Day=@Day", 
                new SqlParameter("@UserId", userId),
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@BillingYear", billingYear),
                new SqlParameter("@BillingMonth", billingMonth),
                new SqlParameter("@Day", day)
                ).Tables[0];

            ObjectUtils.FillCollectionFromDataView<ConsumedReportSummarize>(result, dt.DefaultView);

            return result;
        }

        /// <summary>
        /// Same read as GetConsumedReportSummarizeCache, but from the cache table that is also
        /// keyed by resource category.
        /// </summary>
        public List<ConsumedReportSummarize> GetConsumedReportByResourcesSummarizeCache(int userId, int organizationItemId, int billingYear, int billingMonth, int day)
        {
            List<ConsumedReportSummarize> result = new List<ConsumedReportSummarize>();

            DataTable dt = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text,
                @"SELECT * 
                    FROM AzureConsumedReportByResourcesCache 
                    WHERE UserId=@UserId AND OrganizationItemId=@OrganizationItemId AND BillingYear=@BillingYear AND BillingMonth=@BillingMonth AND Day=@Day",
                new SqlParameter("@UserId", userId),
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@BillingYear", billingYear),
                new SqlParameter("@BillingMonth", billingMonth),
                new SqlParameter("@Day", day)
                ).Tables[0];

            ObjectUtils.FillCollectionFromDataView<ConsumedReportSummarize>(result, dt.DefaultView);

            return result;
        }

        /// <summary>
        /// True when any cached summary row for that organization item and day has
        /// DataAfterCollecting = 1, whatever its user. unitOfWork must not be null, because the
        /// query runs on its transaction.
        /// </summary>
        public bool CheckConsumedReportSummarizeCacheExisting(int itemId, int year, int month, int day, UnitOfWork unitOfWork)
        {
            object ores = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text,
                @"SELECT COUNT(*) 
                    FROM AzureConsumedReportCache 
                    WHERE OrganizationItemId=@OrganizationItemId AND BillingYear=@Year AND BillingMonth=@Month AND Day=@Day AND DataAfterCollecting=1
                ",
                new SqlParameter("@OrganizationItemId", itemId),
                new SqlParameter("@Year", year),
                new SqlParameter("@Month", month),
                new SqlParameter("@Day", day)
                );

            // COUNT(*) comes back as an int, so the cast holds; a null or DBNull result counts as
            // no cache.
            return ores != null && !(ores is DBNull) && (int)ores > 0;
        }

        /// <summary>
        /// Upserts each summary row on the unit of work's transaction, keyed by user, organization
        /// item, year, month, day and resource group. Every row gets the same DataAfterCollecting
        /// flag. An empty list writes nothing.
        /// </summary>
        public void UpdateConsumedReportSummarizeCache(List<ConsumedReportSummarize> reporstSummarize, UnitOfWork unitOfWork, bool dataAfterCollecting=false)
        {
            foreach (ConsumedReportSummarize reportSummarize in reporstSummarize)
            {
                // The IF EXISTS check and the write are one batch per row: an existing key has its
                // amounts, period start and flag overwritten, and a new key is inserted.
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
                new SqlParameter("@UserId", reportSummarize.UserId),
                new SqlParameter("@OrganizationItemId", reportSummarize.OrganizationItemId),
                new SqlParameter("@ResourceGroup", reportSummarize.ResourceGroup),
                new SqlParameter("@BillingYear", reportSummarize.BillingYear),
                new SqlParameter("@BillingMonth", reportSummarize.BillingMonth),
                new SqlParameter("@Day", reportSummarize.Day),
                new SqlParameter("@ExternalCost", reportSummarize.ExternalCost),
                new SqlParameter("@ExternalPrice", reportSummarize.ExternalPrice),
                new SqlParameter("@Margin", reportSummarize.Margin),
                new SqlParameter("@BillingPeriodStartDate", reportSummarize.BillingPeriodStartDate),
                new SqlParameter("@DataAfterCollecting", dataAfterCollecting)
                );

            }
        }


        /// <summary>
        /// Same check as CheckConsumedReportSummarizeCacheExisting, against the cache table keyed
        /// by resource category.
        /// </summary>
        public bool CheckConsumedReportByResourcesSummarizeCacheExisting(int itemId, int year, int month, int day, UnitOfWork unitOfWork)
        {
            object ores = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text,
                @"SELECT COUNT(*) 
                    FROM AzureConsumedReportByResourcesCache 
                    WHERE OrganizationItemId=@OrganizationItemId AND BillingYear=@Year AND BillingMonth=@Month AND Day=@Day AND DataAfterCollecting=1
                ",
                new SqlParameter("@OrganizationItemId", itemId),
                new SqlParameter("@Year", year),
                new SqlParameter("@Month", month),
                new SqlParameter("@Day", day)
                );

            return ores != null && !(ores is DBNull) && (int)ores > 0;
        }

        /// <summary>
        /// Upserts per resource category as well as resource group. Two rows that differ only in
        /// category are kept as separate cache entries.
        /// </summary>
        public void UpdateConsumedReportByResourcesSummarizeCache(List<ConsumedReportSummarize> reportsSummarize, UnitOfWork unitOfWork, bool dataAfterCollecting = false)
        {
            foreach (ConsumedReportSummarize reportSummarize in reportsSummarize)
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
                new SqlParameter("@UserId", reportSummarize.UserId),
                new SqlParameter("@OrganizationItemId", reportSummarize.OrganizationItemId),
                new SqlParameter("@ResourceCategory", reportSummarize.ResourceCategory),
                new SqlParameter("@ResourceGroup", reportSummarize.ResourceGroup),
                new SqlParameter("@BillingYear", reportSummarize.BillingYear),
                new SqlParameter("@BillingMonth", reportSummarize.BillingMonth),
                new SqlParameter("@Day", reportSummarize.Day),
                new SqlParameter("@ExternalCost", reportSummarize.ExternalCost),
                new SqlParameter("@ExternalPrice", reportSummarize.ExternalPrice),
                new SqlParameter("@Margin", reportSummarize.Margin),
                new SqlParameter("@BillingPeriodStartDate", reportSummarize.BillingPeriodStartDate),
                new SqlParameter("@DataAfterCollecting", dataAfterCollecting)
                );

            }
        }



        /// <summary>
        /// Returns the utilization records the stored procedure reports as not yet invoiced.
        /// minUsageStartTimeUtc is passed through unchanged, including null. The unit of work's
        /// transaction is used when one is given.
        /// </summary>
        public List<UtilizationRecord> GetAzureUtilizationRecordsNotInvoiced(int organizationItemId, UnitOfWork unitOfWork = null, DateTime? minUsageStartTimeUtc = null)
        {
            List<UtilizationRecord> result = new List<UtilizationRecord>();

            DataTable dt = SqlHelper.ExecuteDataset(ConnectionString, unitOfWork?.Transaction, CommandType.StoredProcedure,
                "GetAzureUtilizationRecordsNotInvoiced",
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc)
                ).Tables[0];

            ObjectUtils.FillCollectionFromDataView<UtilizationRecord>(result, dt.DefaultView);

            return result;
        }

        /// <summary>
        /// Azure plan counterpart of GetAzureUtilizationRecordsNotInvoiced, returning
        /// UtilizationRecordAzurePlan items.
        /// </summary>
        public List<UtilizationRecordAzurePlan> GetAzurePlanUtilizationRecordsNotInvoiced(int organizationItemId, UnitOfWork unitOfWork = null, DateTime? minUsageStartTimeUtc = null)
        {
            List<UtilizationRecordAzurePlan> result = new List<UtilizationRecordAzurePlan>();

            DataTable dt = SqlHelper.ExecuteDataset(ConnectionString, unitOfWork?.Transaction, CommandType.StoredProcedure,
                "GetAzurePlanUtilizationRecordsNotInvoiced",
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc)
                ).Tables[0];

            ObjectUtils.FillCollectionFromDataView<UtilizationRecordAzurePlan>(result, dt.DefaultView);

            return result;
        }

        /// <summary>
        /// Loads invoice total items for one billing period. The period is always one month from
        /// the start day, unlike the report method, which accepts a day offset.
        /// </summary>
        public List<AzureEcInvoiceItem> GetInvoiceItemsForPeriod(int organizationItemId, int periodYear, int periodMonth, int billingPeriodStartDay, UnitOfWork unitOfWork = null, DateTime? minUsageStartTimeUtc = null, bool forAzurePlan = false)
        {
            // Throws if the start day does not exist in periodMonth.
            DateTime startDate = new DateTime(periodYear, periodMonth, billingPeriodStartDay);
            DateTime endDate = startDate.AddMonths(1);

            // With a unit of work the query joins its transaction; without one it opens its own
            // connection. Both branches send identical parameters, so a change to one must be
            // copied to the other.
            DataSet ds = unitOfWork != null
                ? SqlHelper.ExecuteDataset(unitOfWork.Transaction, CommandType.StoredProcedure,
                    "GetAzureInvoicesTotalItemsForPeriod",
                    new SqlParameter("@OrganizationItemId", organizationItemId),
                    new SqlParameter("@BillingPeriodStartDate", startDate),
                    new SqlParameter("@BillingPeriodEndDate", endDate),
                    new SqlParameter("@BillingPeriodStartTimeUtc", TimeHelper.ConvertToUtc(startDate)),
                    new SqlParameter("@BillingPeriodEndTimeUtc", TimeHelper.ConvertToUtc(endDate)),
                    new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc),
                    new SqlParameter("@ForAzurePlan", forAzurePlan)
                )
                : SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure,
                    "GetAzureInvoicesTotalItemsForPeriod",
                    new SqlParameter("@OrganizationItemId", organizationItemId),
                    new SqlParameter("@BillingPeriodStartDate", startDate),
                    new SqlParameter("@BillingPeriodEndDate", endDate),
                    new SqlParameter("@BillingPeriodStartTimeUtc", TimeHelper.ConvertToUtc(startDate)),
                    new SqlParameter("@BillingPeriodEndTimeUtc", TimeHelper.ConvertToUtc(endDate)),
                    new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc),
                    new SqlParameter("@ForAzurePlan", forAzurePlan)
                );

            // Only the first result table is mapped to items.
            List<AzureEcInvoiceItem> result = new List<AzureEcInvoiceItem>();
            ObjectUtils.FillCollectionFromDataView<AzureEcInvoiceItem>(result, ds.Tables[0].DefaultView);

            return result;
        }


        /// <summary>
        /// Creates an invoice in two tables, links the given utilization records to it and stores
        /// its items, all on the unit of work's transaction. Returns the AzureEcInvoices id, or 0
        /// when none came back. For Azure plan invoices only each record's Id is used, against the
        /// plan tables.
        /// </summary>
        public decimal CreateEcInvoice(int userId, int organizationItemId, decimal invoiceAmount, IEnumerable<AzureEcInvoiceItem> invoiceItems, string currency, string comment, List<UtilizationRecord> utilizationRecords, UnitOfWork unitOfWork, int azureAddonSubscriptionId = 0, bool forAzurePlan = false)
        {
            // Writes the general invoice row first, marked IsAzure = 1, with the full amount
            // unpaid and no tax. An azureAddonSubscriptionId of 0 is sent as null. The (object)
            // cast lets the conditional combine null with an int.
            object oresEcInvoiceId = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text, @"INSERT INTO [dbo].[EcInvoices]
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
                new SqlParameter("@SubscriptionId", azureAddonSubscriptionId == 0 ? null : (object)azureAddonSubscriptionId),
                new SqlParameter("@Amount", invoiceAmount),
                new SqlParameter("@Comment", comment + (forAzurePlan ? " (AP)" : "")),
                new SqlParameter("@UnpaidAmount", invoiceAmount)
                );
            
            // The Azure invoice row points at the general invoice through EcInvoiceId. Its own
            // identity, in ores, is the id used for the accounting data and for the item rows
            // below. Both rows get the same comment, with " (AP)" appended for plan invoices.
            object ores = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text, @"INSERT INTO [dbo].[AzureEcInvoices]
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
                new SqlParameter("@EcInvoiceId", oresEcInvoiceId)
                );

            // Each record is marked accounted and then linked to this invoice. A record already
            // linked to an invoice hits RAISERROR with severity 16, which SqlClient raises as a
            // SqlException, so the invoice is not finished.
            foreach(UtilizationRecord utilizationRecord in utilizationRecords)
            {
                // Regular records use AzureUtilizationRecords and their accounts data table.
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
                    new SqlParameter("@UtilizationRecordId", utilizationRecord.Id),
                    new SqlParameter("@EcInvoiceId", ores)
                    );
                }
                else
                {
                    // Plan records use the AzurePlan tables, with the same checks and link logic.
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
                    new SqlParameter("@UtilizationRecordId", utilizationRecord.Id),
                    new SqlParameter("@EcInvoiceId", ores)
                    );
                }
            }

            // One AzureEcInvoiceItems row per item under the new Azure invoice id. Null name,
            // category and subcategory are stored as empty strings.
            foreach (AzureEcInvoiceItem item in invoiceItems)
            {
                SqlHelper.ExecuteNonQuery(unitOfWork.Transaction, CommandType.Text,
                    @"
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
                    new SqlParameter("@InvoiceId", ores),
                    new SqlParameter("@ResourceId", item.ResourceId),
                    new SqlParameter("@ResourceUri", item.ResourceUri),
                    new SqlParameter("@ResourceName", item.ResourceName ?? ""),
                    new SqlParameter("@ResourceCategory", item.ResourceCategory ?? ""),
                    new SqlParameter("@ResourceSubcategory", item.ResourceSubcategory ?? ""),
                    new SqlParameter("@Unit", item.Unit),
                    new SqlParameter("@ConsumedBillable", item.ConsumedBillable),
                    new SqlParameter("@Currency", item.Currency),
                    new SqlParameter("@CostRounded", item.CostRounded),
                    new SqlParameter("@StartDateTime", item.StartDateTime),
                    new SqlParameter("@EndDateTime", item.EndDateTime)
                    );
            }

            // SELECT @@IDENTITY yields a SQL numeric, which SqlClient returns as decimal; hence
            // the decimal cast and return type.
            if (ores != null && !(ores is DBNull))
                return (decimal)ores;
            else
                return 0;
        }

        /// <summary>
        /// Loads one Azure invoice by its AzureEcInvoices id together with its items. Returns null
        /// when the procedure returns no row.
        /// </summary>
        public AzureEcInvoice GetAzureEcInvoice(int id)
        {
            List<AzureEcInvoice> invoices = new List<AzureEcInvoice>();

            // Only the first row of the procedure's first table is used.
            DataSet ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure,
                "GetAzureEcInvoice",
                new SqlParameter("@Id", id)
                );

            ObjectUtils.FillCollectionFromDataView<AzureEcInvoice>(invoices, ds.Tables[0].DefaultView);

            AzureEcInvoice invoice = invoices.FirstOrDefault();

            // Items are loaded only for a found invoice, matching InvoiceId to the AzureEcInvoices
            // id, as CreateEcInvoice stores them.
            if (invoice != null)
            {
                ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, @"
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
                    ", new SqlParameter("@Id", id));

                // Rows are appended to the invoice's own Items collection, so the AzureEcInvoice
                // object must supply a non-null collection.
                ObjectUtils.FillCollectionFromDataView<AzureEcInvoiceItem>(invoice.Items, ds.Tables[0].DefaultView);
            }

            return invoice;
        }


        /// <summary>
        /// Maps a general invoice id to the id of the Azure invoice row that points at it, or 0
        /// when none does.
        /// </summary>
        public int GetAzureEcInvoiceIdForInvoiceId(int invoiceId)
        {
            object ores = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
                @"SELECT Id FROM AzureEcInvoices WHERE  EcInvoiceId=@InvoiceId",
                new SqlParameter("@InvoiceId", invoiceId)
                );

            if (ores != null && !(ores is DBNull))
                return (int)ores;

            return 0;
        }

        /// <summary>
        /// Counts service properties of services whose provider is named MicrosoftOnlineServices. A
        /// serviceId of 0 matches every such service; any other value limits the count to that
        /// service.
        /// </summary>
        public bool IsExistsMsolServicesProperties(int serviceId = 0)
        {
            object result = SqlHelper.ExecuteScalar(
                ConnectionString,
                CommandType.Text,
                @"
                SELECT count(*) AS PropertiesCounter
                FROM ServiceProperties sp 
	                JOIN Services s ON sp.ServiceID = s.ServiceID
	                JOIN Providers p ON s.ProviderID = p.ProviderID
                WHERE p.ProviderName = 'MicrosoftOnlineServices'
                    AND (@ServiceId=0 OR sp.ServiceID = @ServiceId)
                ",
                new SqlParameter("@ServiceId", serviceId)
                );

            return result != null && !(result is DBNull) &&  (int)result > 0;
        }

        /// <summary>
        /// Deletes the service properties of every service whose provider is named
        /// MicrosoftOnlineServices, in one statement outside any unit of work. The services
        /// themselves are kept.
        /// </summary>
        public void DeleteMsolServicesProperties()
        {
            SqlHelper.ExecuteNonQuery(
                ConnectionString,
                CommandType.Text,
                @"
                DELETE FROM ServiceProperties
	                WHERE ServiceID in (
		                SELECT ServiceID FROM
			                Services s JOIN Providers p ON s.ProviderID = p.ProviderID
		                WHERE p.ProviderName = 'MicrosoftOnlineServices')
                "
                );
        }
    }
}
