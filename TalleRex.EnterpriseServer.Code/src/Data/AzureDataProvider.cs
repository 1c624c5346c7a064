/*
 * Reads and writes the Azure billing data and the Azure backup report data in SQL Server, mostly
 * through SqlHelper and SqlCommandBuilder, and uses an Entity Framework context for partner
 * invoices. On the billing side, utilization records are stored first.
 * GetOrganizationAzureConsumedReport then turns them into priced report items and adds partner
 * invoice items. CreateEcInvoice writes the invoice, links the records and partner items to it and
 * marks them accounted, which is what MarkBilledPartnerInvoices later checks. On the backup side,
 * SaveBackupPackage grades each protected item with GetProtectedItemResult and stores a parent row
 * plus one detail row per payload. The read methods and PrepareObjectDataTable turn those rows
 * back into report events and display text.
 */
using System;
using System.Collections;using System.Collections.Generic;using System.Data;using System.Linq;using System.Text;using Microsoft.Data.SqlClient;using System.Transactions;using TalleRex.EnterpriseServer.Base;using TalleRex.EnterpriseServer.Base.Azure;using TalleRex.EnterpriseServer.Base.Common;using TalleRex.EnterpriseServer.Code.Common;using TalleRex.EnterpriseServer.Code.Data.Helpers;using TalleRex.EnterpriseServer.Code.Data.Entity;using TalleRex.EnterpriseServer.Code.Mapper;using TalleRex.EnterpriseServer.Code.Tasks;using TalleRex.EnterpriseServer.Code.System;using TalleRex.EnterpriseServer.Code.Users;using TalleRex.EnterpriseServer.Base.Users;using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;using TalleRex.EnterpriseServer.Code.Packages;using TalleRex.EnterpriseServer.Base.WindowsAgent;
using Microsoft.EntityFrameworkCore;
using DocumentFormat.OpenXml.Wordprocessing;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using TalleRex.Providers.Base.HostedSolution;using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;using TalleRex.Base.Defer;
using System.Text.RegularExpressions;using System.Linq.Expressions;
namespace TalleRex.EnterpriseServer.Code.Data;

/// <summary>
/// Data provider for Azure billing and backup reporting; most queries run against ConnectionString
/// from DataProviderBase, and the partner invoice queries go through an EF context instead.
/// </summary>
public class AzureDataProvider : DataProviderBase{
    /// <summary>
    /// Factory for the EF context used by the partner invoice methods; each of those methods
    /// creates its own context and disposes it before returning.
    /// </summary>
    IDbContextFactory _dbContextFactory;
    /// <summary>
    /// Passes the configuration to DataProviderBase, which supplies ConnectionString, and keeps the
    /// context factory for the EF-based partner invoice queries.
    /// </summary>
    public AzureDataProvider(Microsoft.Extensions.Configuration.IConfiguration configuration, IDbContextFactory dbContextFactory)
        : base(configuration){
        this._dbContextFactory = dbContextFactory;
    }
    /// <summary>
    /// Returns one page of rate card meters from GetAzureRateCardMetersPaged. filterColumn and
    /// sortColumn go through DataHelper.VerifyColumnName and DataHelper.VerifySorting before they
    /// reach the procedure. startRowIndex and maximumRows choose the page.
    /// </summary>
    public DataSet GetAzureRateCadrMetersPaged(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn){
        return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureRateCardMetersPaged", new SqlParameter[]{
			new SqlParameter("@FilterAdditionalExpression", string.Empty),
			new SqlParameter("@FilterColumn", DataHelper.VerifyColumnName(filterColumn)),
			new SqlParameter("@FilterValue", filterValue),
			new SqlParameter("@SortColumn", DataHelper.VerifySorting(sortColumn)),
			new SqlParameter("@StartRow", startRowIndex),
			new SqlParameter("@MaximumRows", maximumRows)
		});
    }
    /// <summary>
    /// Returns the rate rows of one meter, as a DataSet, from the GetAzureRateCardMeterRates
    /// procedure.
    /// </summary>
    public DataSet GetAzureRateCardMeterRates(long meterId){
        return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureRateCardMeterRates", new SqlParameter("@MeterId", meterId));
    }
    /// <summary>
    /// Returns every rate card from the GetAzureRateCards procedure; it takes no parameters.
    /// </summary>
    public DataSet GetAzureRateCards(){
        return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureRateCards");
    }
    /// <summary>
    /// Stores one Azure plan utilization record for an organization item through the
    /// AddAzurePlanUtilizationRecord procedure. The subscription code is passed separately from the
    /// record's own fields.
    /// </summary>
    public void AddOrUpdateAzurePlanUtilizationRecord(int organizationItemId, int subscriptionCode, UtilizationRecordAzurePlan utilizationRecord){
        // Return-value parameter of type BigInt; after the call it holds the procedure's return
        // value.
        var utilizationRecordId = new SqlParameter("@ReturnValue", SqlDbType.BigInt) { Direction = ParameterDirection.ReturnValue };
        // Quantity and BillingTotal are forced to SqlDbType.Float instead of being inferred from
        // their CLR types. Every other field of the record is passed as it is.
        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "AddAzurePlanUtilizationRecord", new SqlParameter[]{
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
			utilizationRecordId
        });
    }
    /// <summary>
    /// Full-month overload: passes 0 as daysOffsetInsteadFullMonth, so the period is exactly one
    /// month. The int marginPercent widens to double, and no unit of work or minimum usage start
    /// time is used.
    /// </summary>
    public ConsumedReport GetOrganizationAzureConsumedReport(Defer<ISystemController> systemController, int organizationItemId, int rateCardId, int billingYear, int billingMonth, int startDayOfBillingPeriod, OrganizationO365Settings o365Settings,
        int marginPercent)
    {
        // Null unitOfWork means the query runs without a caller transaction; a null
        // minUsageStartTimeUtc is passed to the procedure as a null parameter.
        return GetOrganizationAzureConsumedReport(systemController, organizationItemId, rateCardId, billingYear, billingMonth, startDayOfBillingPeriod, 0, marginPercent, null, null, o365Settings);
    }
    /// <summary>
    /// Same as the full-month overload, except that a nonzero daysOffsetInsteadFullMonth shortens
    /// or lengthens the period to that many days from the start day.
    /// </summary>
    public ConsumedReport GetOrganizationAzureConsumedReport(Defer<ISystemController> systemController, int organizationItemId, int rateCardId, int billingYear, int billingMonth, int startDayOfBillingPeriod,
        int daysOffsetInsteadFullMonth, double marginPercent, OrganizationO365Settings o365Settings)
    {
        return GetOrganizationAzureConsumedReport(systemController, organizationItemId, rateCardId, billingYear, billingMonth, startDayOfBillingPeriod, daysOffsetInsteadFullMonth, marginPercent, null, null, o365Settings);
    }

    /// <summary>
    /// Builds the billing period from year, month and start day, then hands off to the private
    /// overload. new DateTime throws ArgumentOutOfRangeException when the start day does not exist
    /// in that month.
    /// </summary>
    public ConsumedReport GetOrganizationAzureConsumedReport(Defer<ISystemController> systemController, int organizationItemId, int rateCardId, int billingYear, int billingMonth, int startDayOfBillingPeriod,
        int daysOffsetInsteadFullMonth, double marginPercent, UnitOfWork unitOfWork,
        DateTime? minUsageStartTimeUtc, OrganizationO365Settings o365Settings)
    {
        // Checked before the period is built, so a missing controller fails before any database
        // work starts.
        ArgumentNullException.ThrowIfNull(systemController);

        var billingPeriodStartDate = new DateTime(billingYear, billingMonth, startDayOfBillingPeriod);
        // The end date is exclusive. Start day 15 of month 3 with offset 0 ends on day 15 of month
        // 4; offset 10 ends on day 25 of month 3. AddMonths clamps the day, so day 31 plus one
        // month lands on the last day of a shorter month.
        var billingPeriodEndDate = daysOffsetInsteadFullMonth == 0
            ? billingPeriodStartDate.AddMonths(1)
            : billingPeriodStartDate.AddDays(daysOffsetInsteadFullMonth);

        // The system controller is taken from the Defer wrapper's Value here and passed on as a
        // plain ISystemController.
        return GetOrganizationAzureConsumedReport(organizationItemId, billingPeriodStartDate, billingPeriodEndDate, marginPercent, unitOfWork, minUsageStartTimeUtc, systemController.Value, o365Settings);
    }

    /// <summary>
    /// Reads the consumed rows for the period, merges rows that differ only in their numeric
    /// columns, appends the partner invoice items for the same period, and sets the margin on every
    /// item.
    /// </summary>
    private ConsumedReport GetOrganizationAzureConsumedReport(int organizationItemId, DateTime billingPeriodStartDate, DateTime billingPeriodEndDate, double marginPercent, UnitOfWork unitOfWork,
        DateTime? minUsageStartTimeUtc, ISystemController systemController, OrganizationO365Settings o365Settings)
    {
        // The SQL timeout comes from the ReportsSqlTimeout key of the active ReportsSettings; when
        // the key is missing, GetValueOrDefault supplies "0".
        var sqlCommandTimeoutSettingStr = systemController.GetSystemSettingsActive("ReportsSettings", false)
            .GetValueOrDefault("ReportsSqlTimeout", "0");

        // A stored empty string is also turned into "0", because int.Parse would throw
        // FormatException on it. A value that is not a number still throws at the parse below.
        if (string.IsNullOrEmpty(sqlCommandTimeoutSettingStr))
        {
            sqlCommandTimeoutSettingStr = "0";
        }

        // When unitOfWork is null, a null transaction is passed. The same period bounds are sent
        // both as the date parameters and as the UTC parameters, without any conversion between
        // them. Only the first table of the result is used.
        var rawReportItems = (from t in SqlHelper.ExecuteDataset(
                    ConnectionString,
                    unitOfWork?.Transaction,
                    CommandType.StoredProcedure,
                    "GetAzurePlanConsumedData",
                    int.Parse(sqlCommandTimeoutSettingStr, global::System.Globalization.CultureInfo.InvariantCulture),
                    new SqlParameter("@OrganizationItemId", organizationItemId),
                    new SqlParameter("@BillingPeriodStartDate", billingPeriodStartDate),
                    new SqlParameter("@BillingPeriodEndDate", billingPeriodEndDate),
                    new SqlParameter("@BillingPeriodStartTimeUtc", billingPeriodStartDate),
                    new SqlParameter("@BillingPeriodEndTimeUtc", billingPeriodEndDate),
                    new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc))
                .Tables[0].AsEnumerable().Cast<DataRow>()
                select new
                {
                    // Field<T> with a non-nullable T throws on DBNull, so every column here except
                    // PriceLevelMaxValue must be non-null in the procedure's output. The
                    // subscription Guid becomes its hyphenated "D" text form.
                    StartDateTimeUtc = t.Field<DateTime>("StartDateTimeUtc"),
                    EndDateTimeUtc = t.Field<DateTime>("EndDateTimeUtc"),
                    SubscriptionId = t.Field<Guid>("SubscriptionId").ToString("D", global::System.Globalization.CultureInfo.InvariantCulture),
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
                    Price = t.Field<double>("Price"),
                    IsAccounted = t.Field<bool>("IsAccounted")
                }
                into cd
                group cd by new
                {
                    // The group key leaves out Consumed, IncludedQuantity, the price level columns
                    // and Price. Rows that repeat the same usage at several price levels therefore
                    // collapse into one report item.
                    cd.StartDateTimeUtc,
                    cd.EndDateTimeUtc,
                    cd.SubscriptionId,
                    cd.ResourceId,
                    cd.ResourceCategory,
                    cd.ResourceSubcategory,
                    cd.ResourceName,
                    cd.ResourceUri,
                    cd.MeterId,
                    cd.Unit,
                    cd.Currency,
                    cd.IsAccounted
                }
            into cdg
                select new ConsumedReportItem
                {
                    // Within a group, Consumed and Price each take their maximum. Rows with
                    // Consumed 5 and 5 and Prices 0.10 and 0.08 give Consumed 5 and Price 0.10.
                    // IncludedQuantity and the price levels are read but not carried into the
                    // item.
                    StartDateTimeUtc = cdg.Key.StartDateTimeUtc,
                    EndDateTimeUtc = cdg.Key.EndDateTimeUtc,

                    StartDateTime = cdg.Key.StartDateTimeUtc,
                    EndDateTime = cdg.Key.EndDateTimeUtc,

                    SubscriptionId = cdg.Key.SubscriptionId,
                    ResourceId = cdg.Key.ResourceId,
                    ResourceCategory = cdg.Key.ResourceCategory,
                    ResourceSubcategory = cdg.Key.ResourceSubcategory,
                    ResourceUri = cdg.Key.ResourceUri,
                    ResourceName = cdg.Key.ResourceName,
                    MeterId = cdg.Key.MeterId,
                    Unit = cdg.Key.Unit,
                    Consumed = cdg.Max(v => v.Consumed),
                    Currency = cdg.Key.Currency,
                    IsAccounted = cdg.Key.IsAccounted,
                    BillableItem = new BillableItem
                    {
                        Price = cdg.Max(v => v.Price),
                        Quantity = cdg.Max(v => v.Consumed),
                    }
                }).ToList();

        // ReportItems is the list built above, so the AddRange below appends to that same list.
        var report = new ConsumedReport
        {
            OrganizationItemId = organizationItemId,
            BillingPeriodStartDate = billingPeriodStartDate,
            BillingPeriodEndDate = billingPeriodEndDate,
            ReportItems = rawReportItems
        };

        // Partner invoice items are added after the consumed items, so they come last in the
        // report.
        report.ReportItems.AddRange(GetPartnerInvoiceItems(o365Settings, billingPeriodStartDate, billingPeriodEndDate));

        // Runs after the partner items are added, so that every item, including the partner ones,
        // gets its margin set here.
        foreach (var reportItem in report.ReportItems)
        {
            // Partner invoice items get a margin of 0; every other item gets the caller's
            // marginPercent.
            reportItem.BillableItem.MarginPercent = reportItem.IsFromPartnerInvoice ? 0 : marginPercent;
        }

        // The report's billing period dates are the local start and exclusive end computed by the
        // public overload.
        return report;
    }

    /// <summary>
    /// Returns the partner invoice items for the organization whose invoice date lies in the
    /// half-open range from start to end, ordered by invoice date and mapped to report items.
    /// </summary>
    public ConsumedReportItem[] GetPartnerInvoiceItems(OrganizationO365Settings settings, DateTime billingPeriodStartDate, DateTime billingPeriodEndDate)
    {
        // The context is disposed when the method returns, so the query must be fully read before
        // that; the first ToArray below does this.
        using var ctx = _dbContextFactory.Create();

        // Billed invoices are included (true). The DateTime bounds are converted to DateTimeOffset
        // to compare with InvoiceDate; the start is cast explicitly and the end implicitly.
        // AsNoTracking keeps the read-only entities out of the change tracker.
        return GetAllPartnerInvoiceItems(settings, true, ctx)
            .Where(p =>
                p.InvoiceNumberNavigation.InvoiceDate >= (DateTimeOffset)billingPeriodStartDate &&
                p.InvoiceNumberNavigation.InvoiceDate < billingPeriodEndDate
            )
            .OrderBy(p => p.InvoiceNumberNavigation.InvoiceDate)
            .AsNoTracking()
            .ToArray()
            .ToArray(EsMapper.ToConsumedReportItem);
    }

    /// <summary>
    /// Builds an unexecuted query over the partner invoice items of the organization's tenant. The
    /// caller owns db and must enumerate the query before disposing it. Azure items count unless
    /// they belong to the organization's Azure plan subscription, and MarketplaceSaas items always
    /// count.
    /// </summary>
    public IQueryable<PartnerInvoiceItemsEntity> GetAllPartnerInvoiceItems(OrganizationO365Settings settings, bool includeBilledInvoices, EnterpriseServerContext db)
    {
        // Only settings is checked for null; TenantId.Value throws InvalidOperationException when
        // the tenant id is not set.
        ArgumentNullException.ThrowIfNull(settings);
        var tenantId = settings.TenantId.Value.ToString("D");
        // With no Azure plan id, the empty string is compared instead, so every Azure item of the
        // tenant passes the subscription test unless its SubscriptionId is itself empty.
        var azurePlanId = settings.OrganizationAzureSettings.AzurePlanId ?? string.Empty;

        // The invoice is included so that the Billed flag and InvoiceDate can be used in filters
        // and by the mapper.
        return db.PartnerInvoiceItems
            .Include(i => i.InvoiceNumberNavigation)
            .Where(p => includeBilledInvoices || !p.InvoiceNumberNavigation.Billed)
            .Where(p => p.CustomerId == tenantId)
            .Where(p => (p.ProductCategory == "Azure" && p.SubscriptionId != azurePlanId) || p.ProductCategory == "MarketplaceSaas");
    }

    /// <summary>
    /// Marks partner invoices as billed once every billable item in them has been put on an Azure
    /// invoice. settingsByTenantIdFunc is called once per item to find that item's organization
    /// settings.
    /// </summary>
    public void MarkBilledPartnerInvoices(Func<string, OrganizationO365Settings> settingsByTenantIdFunc)
    {
        // One context covers the load, the updates and the single SaveChanges, so all chosen
        // invoices are saved together.
        using var ctx = _dbContextFactory.Create();

        // Unbilled invoices are loaded with their items and then filtered in memory, because
        // IsBillableInvoiceItem calls a delegate that cannot be turned into SQL. An invoice with
        // no billable items passes, because All on an empty sequence is true.
        var partnerInvoices = ctx.PartnerInvoices
            .Include(i => i.PartnerInvoiceItems)
            .Where(invoice => !invoice.Billed)
            .ToArray()
            .Where(invoice => invoice.PartnerInvoiceItems
                .Where(invoiceItem => IsBillableInvoiceItem(invoiceItem, settingsByTenantIdFunc))
                .All(invoiceItem => invoiceItem.AzureEcInvoiceId.HasValue))
            .ToArray();

        // Each chosen invoice is flagged and registered for update; nothing is written until
        // SaveChanges.
        foreach (var partnerInvoice in partnerInvoices)
        {
            partnerInvoice.Billed = true;
            ctx.PartnerInvoices.Update(partnerInvoice);
        }

        // Writes all billed flags in one call; when no invoice qualified, there is nothing to
        // save.
        ctx.SaveChanges();
    }

    /// <summary>
    /// Decides whether an invoice item must be on an Azure invoice before its partner invoice can
    /// be marked billed. Items without usable settings count as billable, so their invoice waits
    /// until they are invoiced too.
    /// </summary>
    private static bool IsBillableInvoiceItem(PartnerInvoiceItemsEntity invoiceItem, Func<string, OrganizationO365Settings> settingsByTenantIdFunc)
    {
        var settings = settingsByTenantIdFunc(invoiceItem.CustomerId);
        // A null settings object, missing Azure settings or a null AzurePlanId all make the item
        // billable.
        if (settings?.OrganizationAzureSettings?.AzurePlanId is null)
        {
            return true;
        }

        // A missing tenant id also makes the item billable, before TenantId.Value would be read
        // below.
        if (!settings.TenantId.HasValue)
        {
            return true;
        }

        var azurePlanId = settings.OrganizationAzureSettings.AzurePlanId;
        var tenantId = settings.TenantId.Value.ToString("D");
        // Otherwise the same rule as GetAllPartnerInvoiceItems applies: the tenant must match, and
        // the item must be an Azure item outside the Azure plan subscription or a MarketplaceSaas
        // item.
        return invoiceItem.CustomerId == tenantId &&
            ((invoiceItem.ProductCategory == "Azure" && invoiceItem.SubscriptionId != azurePlanId) || invoiceItem.ProductCategory == "MarketplaceSaas");
    }


    /// <summary>
    /// Reads the cached per-resource-group summaries for one user, organization item, year, month
    /// and day. FillCollectionFromDataView copies each row of the first table into a new list
    /// entry.
    /// </summary>
    public List<ConsumedReportSummarize> GetConsumedReportSummarizeCache(int userId, int organizationItemId, int billingYear, int billingMonth, int day)
    {
        var result = new List<ConsumedReportSummarize>();
        // The query is parameterized text SQL against AzureConsumedReportCache; when nothing
        // matches, the list comes back empty.
        var reports = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, @"SELECT * 
                    FROM AzureConsumedReportCache 
                    WHERE UserId=@UserId AND OrganizationItemId=@OrganizationItemId AND BillingYear=@BillingYear AND BillingMonth=@BillingMonth AND Day=@Day",
            new SqlParameter("@UserId", userId),
            new SqlParameter("@OrganizationItemId", organizationItemId),
            new SqlParameter("@BillingYear", billingYear),
            new SqlParameter("@BillingMonth", billingMonth),
            new SqlParameter("@Day", day));
        ObjectUtils.FillCollectionFromDataView(result, reports.Tables[0].DefaultView);

        return result;
    }

    /// <summary>
    /// Same as GetConsumedReportSummarizeCache, but reads AzureConsumedReportByResourcesCache,
    /// where each row also carries a ResourceCategory.
    /// </summary>
    public List<ConsumedReportSummarize> GetConsumedReportByResourcesSummarizeCache(int userId, int organizationItemId, int billingYear, int billingMonth, int day)
    {
        var result = new List<ConsumedReportSummarize>();
        var reports = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, @"SELECT * 
                    FROM AzureConsumedReportByResourcesCache 
                    WHERE UserId=@UserId AND OrganizationItemId=@OrganizationItemId AND BillingYear=@BillingYear AND BillingMonth=@BillingMonth AND Day=@Day",
            new SqlParameter("@UserId", userId),
            new SqlParameter("@OrganizationItemId", organizationItemId),
            new SqlParameter("@BillingYear", billingYear),
            new SqlParameter("@BillingMonth", billingMonth),
            new SqlParameter("@Day", day));
        ObjectUtils.FillCollectionFromDataView(result, reports.Tables[0].DefaultView);

        return result;
    }

    /// <summary>
    /// Tells whether the cache holds rows for the organization item and day that were written with
    /// DataAfterCollecting set. This check does not filter on user. unitOfWork must not be null
    /// because its Transaction is read directly.
    /// </summary>
    public bool CheckConsumedReportSummarizeCacheExisting(int itemId, int year, int month, int day, UnitOfWork unitOfWork)
    {
        var exists = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text, @"SELECT COUNT(*) 
                    FROM AzureConsumedReportCache 
                    WHERE OrganizationItemId=@OrganizationItemId AND BillingYear=@Year AND BillingMonth=@Month AND Day=@Day AND DataAfterCollecting=1
                ", new SqlParameter("@OrganizationItemId", itemId),
            new SqlParameter("@Year", year),
                new SqlParameter("@Month", month),
                new SqlParameter("@Day", day));

        // COUNT(*) comes back as a boxed int; the null and DBNull tests guard the cast before it
        // is compared with zero.
        return exists != null && exists is not DBNull && (int)exists > 0;
    }

    /// <summary>
    /// Upserts each summary into AzureConsumedReportCache inside the caller's transaction. The row
    /// key is user, organization item, year, month, day and resource group. An empty list writes
    /// nothing.
    /// </summary>
    public void UpdateConsumedReportSummarizeCache(List<ConsumedReportSummarize> reporstSummarize, UnitOfWork unitOfWork, bool dataAfterCollecting = false)
    {
        foreach(var rep in reporstSummarize)
        {
            // When the keyed row exists, only its cost, price, margin, period start and
            // DataAfterCollecting flag are overwritten; otherwise a full row is inserted. Rows
            // written with the default false do not count for
            // CheckConsumedReportSummarizeCacheExisting.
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
                    new SqlParameter("@UserId", rep.UserId),
                    new SqlParameter("@OrganizationItemId", rep.OrganizationItemId),
                    new SqlParameter("@ResourceGroup", rep.ResourceGroup),
                    new SqlParameter("@BillingYear", rep.BillingYear),
                    new SqlParameter("@BillingMonth", rep.BillingMonth),
                    new SqlParameter("@Day", rep.Day),
                    new SqlParameter("@ExternalCost", rep.ExternalCost),
                    new SqlParameter("@ExternalPrice", rep.ExternalPrice),
                    new SqlParameter("@Margin", rep.Margin),
                    new SqlParameter("@BillingPeriodStartDate", rep.BillingPeriodStartDate),
                    new SqlParameter("@DataAfterCollecting", dataAfterCollecting)
                    );
        }
    }

    /// <summary>
    /// Counterpart of CheckConsumedReportSummarizeCacheExisting for the by-resources cache, with
    /// the same DataAfterCollecting rule and the same need for a non-null unitOfWork.
    /// </summary>
    public bool CheckConsumedReportByResourcesSummarizeCacheExisting(int itemId, int year, int month, int day, UnitOfWork unitOfWork)
    {
        var exists = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text, @"SELECT COUNT(*) 
                    FROM AzureConsumedReportByResourcesCache 
                    WHERE OrganizationItemId=@OrganizationItemId AND BillingYear=@Year AND BillingMonth=@Month AND Day=@Day AND DataAfterCollecting=1
                ", new SqlParameter("@OrganizationItemId", itemId),
            new SqlParameter("@Year", year),
                new SqlParameter("@Month", month),
                new SqlParameter("@Day", day));

        // The same boxed-int COUNT handling as the other cache check.
        return exists != null && exists is not DBNull && (int)exists > 0;
    }

    /// <summary>
    /// Upserts into AzureConsumedReportByResourcesCache. It works like
    /// UpdateConsumedReportSummarizeCache, but ResourceCategory is part of both the lookup key and
    /// the inserted row.
    /// </summary>
    public void UpdateConsumedReportByResourcesSummarizeCache(List<ConsumedReportSummarize> reportsSummarize, UnitOfWork unitOfWork, bool dataAfterCollecting = false)
    {
        foreach (var rep in reportsSummarize)
        {
            // The IF EXISTS test and the UPDATE use the same seven-column key, so an existing row
            // is only ever updated in place and never duplicated.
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
                    new SqlParameter("@UserId", rep.UserId),
                    new SqlParameter("@OrganizationItemId", rep.OrganizationItemId),
                    new SqlParameter("@ResourceCategory", rep.ResourceCategory),
                    new SqlParameter("@ResourceGroup", rep.ResourceGroup),
                    new SqlParameter("@BillingYear", rep.BillingYear),
                    new SqlParameter("@BillingMonth", rep.BillingMonth),
                    new SqlParameter("@Day", rep.Day),
                    new SqlParameter("@ExternalCost", rep.ExternalCost),
                    new SqlParameter("@ExternalPrice", rep.ExternalPrice),
                    new SqlParameter("@Margin", rep.Margin),
                    new SqlParameter("@BillingPeriodStartDate", rep.BillingPeriodStartDate),
                    new SqlParameter("@DataAfterCollecting", dataAfterCollecting)
                    );
        }
    }

    /// <summary>
    /// Lists the utilization records that the GetAzurePlanUtilizationRecordsNotInvoiced procedure
    /// returns for the organization item. The optional minimum usage start time is passed through,
    /// and the query runs in the caller's transaction when one is given.
    /// </summary>
    public List<UtilizationRecordAzurePlan> GetAzurePlanUtilizationRecordsNotInvoiced(int organizationItemId, UnitOfWork unitOfWork = null,
        DateTime? minUsageStartTimeUtc = null)
    {
        var result = new List<UtilizationRecordAzurePlan>();
        var reports = SqlHelper.ExecuteDataset(ConnectionString, unitOfWork?.Transaction, CommandType.StoredProcedure, "GetAzurePlanUtilizationRecordsNotInvoiced",
            new SqlParameter("@OrganizationItemId", organizationItemId),
            new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc));

        ObjectUtils.FillCollectionFromDataView(result, reports.Tables[0].DefaultView);
        return result;
    }
    /// <summary>
    /// Returns the invoice line totals for the month-long period starting on the given day from
    /// GetAzureInvoicesTotalItemsForPeriod, mapped onto AzureEcInvoiceItem objects.
    /// </summary>
    public List<AzureEcInvoiceItem> GetInvoiceItemsForPeriod(int organizationItemId, int periodYear, int periodMonth, int billingPeriodStartDay, UnitOfWork unitOfWork = null, 
        DateTime? minUsageStartTimeUtc = null)
    {
        // new DateTime throws ArgumentOutOfRangeException for a day that does not exist in the
        // month; the end is exactly one calendar month later and exclusive.
        var startDate = new DateTime(periodYear, periodMonth, billingPeriodStartDay);
        var endDate = startDate.AddMonths(1);
        DataSet reports;
        // With a unit of work, the procedure runs on its transaction; without one, it opens its
        // own connection from ConnectionString. The parameters are the same in both branches.
        if (unitOfWork != null)
        {
            reports = SqlHelper.ExecuteDataset(unitOfWork.Transaction, CommandType.StoredProcedure, "GetAzureInvoicesTotalItemsForPeriod",
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@BillingPeriodStartDate", startDate),
                new SqlParameter("@BillingPeriodEndDate", endDate),
                new SqlParameter("@BillingPeriodStartTimeUtc", TimeHelper.ConvertToUtc(startDate)),
                new SqlParameter("@BillingPeriodEndTimeUtc", TimeHelper.ConvertToUtc(endDate)),
                new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc));
        }
        else
        {
            reports = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetAzureInvoicesTotalItemsForPeriod",
                new SqlParameter("@OrganizationItemId", organizationItemId),
                new SqlParameter("@BillingPeriodStartDate", startDate),
                new SqlParameter("@BillingPeriodEndDate", endDate),
                new SqlParameter("@BillingPeriodStartTimeUtc", TimeHelper.ConvertToUtc(startDate)),
                new SqlParameter("@BillingPeriodEndTimeUtc", TimeHelper.ConvertToUtc(endDate)),
                new SqlParameter("@MinUsageStartTimeUtc", minUsageStartTimeUtc));
        }
        var result = new List<AzureEcInvoiceItem>();
        ObjectUtils.FillCollectionFromDataView(result, reports.Tables[0].DefaultView);
        return result;
    }
    /// <summary>
    /// Creates an Azure invoice inside the caller's transaction and returns the new AzureEcInvoices
    /// id, or 0. Steps in order: an EcInvoices row, then an AzureEcInvoices row pointing to it,
    /// then each utilization record is marked accounted and linked, then each item is inserted and
    /// any partner invoice item is linked to the new invoice.
    /// </summary>
    public decimal CreateEcInvoice(int userId, int organizationItemId, decimal invoiceAmount, IEnumerable<AzureEcInvoiceItem> invoiceItems, string currency, string comment,
        List<long> notInvoicedUtilizationRecordsIds, UnitOfWork unitOfWork, int azureAddonSubscriptionId = 0)
    {
        // All three are checked up front, because each is used later without a null test.
        ArgumentNullException.ThrowIfNull(notInvoicedUtilizationRecordsIds);
        ArgumentNullException.ThrowIfNull(invoiceItems);
        ArgumentNullException.ThrowIfNull(unitOfWork);

        // The EcInvoices row is always flagged IsAzure with zero taxes. The unpaid amount starts
        // equal to the full amount, and " (AP)" is appended to the comment. SELECT @@IDENTITY
        // returns the new id as a numeric value.
        var invoiceId = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text, @"INSERT INTO [dbo].[EcInvoices]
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
            new SqlParameter("@SubscriptionId", azureAddonSubscriptionId == 0 ? null : azureAddonSubscriptionId),
            new SqlParameter("@Amount", invoiceAmount),
            new SqlParameter("@Comment", comment + " (AP)"),
            new SqlParameter("@UnpaidAmount", invoiceAmount));
        
        // The EcInvoices identity is stored as EcInvoiceId; the new AzureEcInvoices identity
        // becomes the invoice id used by every following statement.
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
            new SqlParameter("@Comment", comment + " (AP)"),
            new SqlParameter("@EcInvoiceId", invoiceId));

        // Each record gets IsAccounted = 1, and its accounts-data row is created or pointed to the
        // new invoice. If that row already names an invoice, RAISERROR with severity 16 fails the
        // batch, and the SqlException stops the method with the earlier statements still in the
        // caller's transaction.
        foreach (var utRId in notInvoicedUtilizationRecordsIds)
        {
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
                new SqlParameter("@UtilizationRecordId", utRId),
                new SqlParameter("@EcInvoiceId", azureInvoiceId));
        }

        // Null resource name, category and subcategory are stored as empty strings; the other
        // fields are passed as they are.
        foreach (var invoiceItem in invoiceItems)
        {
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
                new SqlParameter("@ResourceId", invoiceItem.ResourceId),
                new SqlParameter("@ResourceUri", invoiceItem.ResourceUri),
                new SqlParameter("@ResourceName", invoiceItem.ResourceName ?? ""),
                new SqlParameter("@ResourceCategory", invoiceItem.ResourceCategory ?? ""),
                new SqlParameter("@ResourceSubcategory", invoiceItem.ResourceSubcategory ?? ""),
                new SqlParameter("@Unit", invoiceItem.Unit),
                new SqlParameter("@ConsumedBillable", invoiceItem.ConsumedBillable),
                new SqlParameter("@Currency", invoiceItem.Currency),
                new SqlParameter("@CostRounded", invoiceItem.CostRounded),
                new SqlParameter("@StartDateTime", invoiceItem.StartDateTime),
                new SqlParameter("@EndDateTime", invoiceItem.EndDateTime));

            // Items that came from a partner invoice carry a positive PartnerInvoiceItemId.
            // Writing AzureEcInvoiceId here is what lets MarkBilledPartnerInvoices treat that item
            // as invoiced.
            if (invoiceItem.PartnerInvoiceItemId > 0)
            {
                SqlHelper.ExecuteNonQuery(unitOfWork.Transaction, CommandType.Text, @"
                    UPDATE PartnerInvoiceItems SET AzureEcInvoiceId = @AzureEcInvoiceId WHERE Id = @PartnerInvoiceItemId
                    ",
                    new SqlParameter("@AzureEcInvoiceId", azureInvoiceId),
                    new SqlParameter("@PartnerInvoiceItemId", invoiceItem.PartnerInvoiceItemId));
            }
        }

        // @@IDENTITY arrives as a boxed decimal, so the cast is to decimal. A null or DBNull id
        // gives 0.
        if (azureInvoiceId != null && azureInvoiceId is not DBNull)
        {
            return (decimal) azureInvoiceId;
        }

        return 0;
    }

    /// <summary>
    /// Loads one Azure invoice through the GetAzureEcInvoice procedure and fills in its items.
    /// Returns null when the procedure returns no row.
    /// </summary>
    public AzureEcInvoice GetAzureEcInvoice(int id)
    {
        var invoices = new List<AzureEcInvoice>();
        var ecInvoice = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure,
            "GetAzureEcInvoice",
            new SqlParameter("@Id", id));

        ObjectUtils.FillCollectionFromDataView(invoices, ecInvoice.Tables[0].DefaultView);

        // Only the first row is used, in case the procedure returns more than one.
        var invoice = invoices.FirstOrDefault();

        if (invoice != null)
        {
            // Items are matched on InvoiceId, which holds the AzureEcInvoices id, so this lookup
            // uses the same id as the procedure call. The items are appended to the invoice's
            // existing Items collection.
            var invoiceItemsDt = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, @"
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

            ObjectUtils.FillCollectionFromDataView(invoice.Items, invoiceItemsDt.Tables[0].DefaultView);
        }

        return invoice;
    }

    /// <summary>
    /// Tells whether any Azure invoice exists for the organization item. The CASE makes the query
    /// return 1 or 0 as an int, never a row count.
    /// </summary>
    public bool HasAzureEcInvoices(int organizationItemId)
    {
        var exists = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, @"SELECT CASE WHEN EXISTS (SELECT 1 FROM AzureEcInvoices WHERE OrganizationItemId = @OrganizationItemId)
                    THEN 1 ELSE 0 END",
            new SqlParameter("@OrganizationItemId", organizationItemId));

        return exists is int value && value == 1;
    }

    /// <summary>
    /// Maps an EcInvoices id to its AzureEcInvoices id. ExecuteScalar gives null when no row
    /// matches, and the method then returns 0.
    /// </summary>
    public int GetAzureEcInvoiceIdForInvoiceId(int invoiceId)
    {
        var azureInvoiceId = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT Id FROM AzureEcInvoices WHERE  EcInvoiceId=@InvoiceId",
            new SqlParameter("@InvoiceId", invoiceId));

        if (azureInvoiceId != null && azureInvoiceId is not DBNull)
        {
            return (int)azureInvoiceId;
        }

        return 0;
    }

    /// <summary>
    /// Grades one protected item against the backup policy. It returns Success, Warning or Error
    /// and ORs the matching category flags into category, starting from Unknown. Within a type, the
    /// checks run in a fixed order and the first failure returns, except for Dpm, where cloud and
    /// disk are both checked. Both counts are assigned on every path, as out parameters require.
    /// </summary>
    internal static TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult GetProtectedItemResult(ITaskManager taskManager, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItem item, TalleRex.EnterpriseServer.Base.Azure.AzureBackupPolicy policy, out TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory category, out int restorePointCount, out int diskRestorePointCount)
    {
        // item and policy are checked before any branch reads them; taskManager is not checked.
        if (item is null) throw new ArgumentNullException("item");
        if (policy is null) throw new ArgumentNullException("policy");
        category = TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Unknown;
        // VM: a missing payload or a None last backup status is a misconfiguration, a backup older
        // than MaxLastSeenDaysCount is an error, and too few recovery points only gives a warning.
        if (item.Type == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItemType.Vm)
        {
            diskRestorePointCount = 0;
            // Counts are taken before the null check so the out values are set on the early return
            // too; a missing payload counts as 0.
            restorePointCount = item.Vm?.RecoveryPoints?.Length ?? 0;
            if (item.Vm is null)
            {
                taskManager.WriteWarning("item.Vm is null");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            if (item.Vm.LastBackupStatus == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureBackupStatus.None)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // Stale test: last backup time in UTC plus MaxLastSeenDaysCount days, compared with
            // now. With a limit of 2 days, a backup 3 days old fails and one 1 day old passes. A
            // missing time also fails.
            if (item.Vm.LastBackupTime is null || item.Vm.LastBackupTime.Value.ToUniversalTime().AddDays(policy.MaxLastSeenDaysCount) < DateTime.UtcNow)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.NotSeenInXDays;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // A null RecoveryPoints array skips this check, so only a known count below
            // MinRestorePointsCount gives the warning.
            if (item.Vm.RecoveryPoints?.Length < policy.MinRestorePointsCount && item.Vm.RecoveryPoints?.Length is not null)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.MinRestorePointsP;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Warning;
            }
            category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Compliant;
            return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success;
        }
        // Backup agent: the same order as VM, but the count comes from RecoveryPointStats.Total,
        // and missing stats count as 0, so they give a warning.
        if (item.Type == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItemType.BackupAgent)
        {
            diskRestorePointCount = 0;
            restorePointCount = item.BackupAgent?.RecoveryPointStats?.Total ?? 0;
            if (item.BackupAgent is null)
            {
                taskManager.WriteWarning("item.BackupAgent is null");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            if (item.BackupAgent.LastBackupStatus == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureBackupStatus.None)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            if (item.BackupAgent.LastBackupTime is null || item.BackupAgent.LastBackupTime.Value.ToUniversalTime().AddDays(policy.MaxLastSeenDaysCount) < DateTime.UtcNow)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.NotSeenInXDays;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // Unlike the VM branch, null stats are treated as a count of 0 here, so they are below
            // any positive minimum.
            if ((item.BackupAgent.RecoveryPointStats?.Total ?? 0) < policy.MinRestorePointsCount)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.MinRestorePointsP;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Warning;
            }
            category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Compliant;
            return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success;
        }
        // Replication item: no restore point counts are reported. Critical health is checked
        // before the heartbeat, so a critical item is reported as misconfigured even when its
        // heartbeat is stale.
        if (item.Type == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItemType.ReplicationItem)
        {
            diskRestorePointCount = 0;
            restorePointCount = 0;
            if (item.ReplicationItem is null)
            {
                taskManager.WriteWarning("item.ReplicationItem is null");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            if (item.ReplicationItem.ReplicationHealth == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureBackupReplicationHealth.Critical)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // A heartbeat older than MaxLastSeenDaysCount days, or no heartbeat at all, is an
            // error.
            if (item.ReplicationItem.LastHeartbeat is null || item.ReplicationItem.LastHeartbeat.Value.ToUniversalTime().AddDays(policy.MaxLastSeenDaysCount) < DateTime.UtcNow)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.NotSeenInXDays;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // Warning health lowers an otherwise healthy item to Warning and sets the general
            // Warning flag.
            if (item.ReplicationItem.ReplicationHealth == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureBackupReplicationHealth.Warning)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Warning;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Warning;
            }
            category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Compliant;
            return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success;
        }
        // DPM: the cloud point count is reported as restorePointCount and the disk point count as
        // diskRestorePointCount. The cloud and disk checks both run and may each add flags. The
        // minimum-count checks run only while the result is still Success.
        if (item.Type == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItemType.Dpm)
        {
            diskRestorePointCount = item.Dpm?.DiskRecoveryPointStats?.Total ?? 0;
            restorePointCount = item.Dpm?.CloudRecoveryPointStats?.Total ?? 0;
            if (item.Dpm is null)
            {
                taskManager.WriteWarning("item.Dpm is null");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            var cloudLatest = item.Dpm.CloudRecoveryPointStats?.Latest;
            var diskLatest = item.Dpm.DiskRecoveryPointStats?.Latest;
            var result = TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success;
            // No latest cloud point is a misconfiguration; a cloud point older than
            // MaxLastSeenDaysCount days is NotSeenInXDays.
            if (cloudLatest is null)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                result = TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            else if (cloudLatest.Value.ToUniversalTime().AddDays(policy.MaxLastSeenDaysCount) < DateTime.UtcNow)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.NotSeenInXDays;
                result = TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // Disk uses its own flags and its own age limit, MaxDiskLastSeenDaysCount. A stale
            // cloud point and a missing disk point together set both flags and still give Error.
            if (diskLatest is null)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.DpmMisconfiguration;
                result = TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            else if (diskLatest.Value.ToUniversalTime().AddDays(policy.MaxDiskLastSeenDaysCount) < DateTime.UtcNow)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.DpmNotSeenInXDays;
                result = TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // Both minimum checks can fire together, adding both flags, with Warning as the
            // result.
            if (result == TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success)
            {
                if ((item.Dpm.DiskRecoveryPointStats?.Total ?? 0) < policy.MinDiskRestorePointsCount)
                {
                    category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.MinOnPremiseRestorePointsP;
                    result = TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Warning;
                }
                if ((item.Dpm.CloudRecoveryPointStats?.Total ?? 0) < policy.MinRestorePointsCount)
                {
                    category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.MinRestorePointsP;
                    result = TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Warning;
                }
            }
            // Compliant is added only when no check lowered the result.
            if (result == TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Compliant;
            }
            return result;
        }
        // SQL: no restore point counts are reported. A replica returns Success flagged
        // SqlIsReplica without Compliant. A database that is not Online, or has no earliest
        // restore date, is misconfigured.
        if (item.Type == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItemType.Sql)
        {
            diskRestorePointCount = 0;
            restorePointCount = 0;
            if (item.Sql is null)
            {
                taskManager.WriteWarning("item.Sql is null");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            if (item.Sql.IsReplica)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.SqlIsReplica;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success;
            }
            if (item.Sql.Status != TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.SqlBackupStatus.Online || item.Sql.EarliestRestoreDate is null)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // Configured retention shorter than MinSqlRetentionDaysCount is an error. A null
            // RetentionDays skips this check.
            if (item.Sql.RetentionDays < policy.MinSqlRetentionDaysCount && item.Sql.RetentionDays is not null)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.SqlRetentionDays;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // Warns when the available history is shorter than the minimum. With a minimum of 7
            // and the earliest restore point 3 days old, earliest plus 7 days lies 4 days in the
            // future, so the check fires.
            if (item.Sql.EarliestRestoreDate.Value.ToUniversalTime().AddDays(policy.MinSqlRetentionDaysCount) > DateTime.UtcNow)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.MinSqlRetentionDays7;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Warning;
            }
            category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Compliant;
            return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success;
        }
        // Blob storage: the protection and provisioning state is checked first, then the most
        // recent restorable range, then that range's length.
        if (item.Type == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItemType.AzureStorage)
        {
            diskRestorePointCount = 0;
            restorePointCount = 0;
            if (item.Storage is null)
            {
                taskManager.WriteWarning("item.Storage is null");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // && binds tighter than ||, so the condition reads (status is neither configured nor
            // configuring) or (provisioning failed).
            if (item.Storage.ProtectionStatus != TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.StorageProtectionStatus.ProtectionConfigured && item.Storage.ProtectionStatus != TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.StorageProtectionStatus.ConfiguringProtection || item.Storage.ProvisioningStatus == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.StorageProvisioningStatus.Failed)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // The range with the latest start time counts as the current one; a null list gives
            // null.
            var restorableTimeRange = item.Storage.RestorableTimeRanges?.OrderBy(x => x.StartTimeUtc).LastOrDefault();
            // The current range must reach to within one hour of now; a range that ended 2 hours
            // ago, or no range at all, is an error.
            if (restorableTimeRange is null || restorableTimeRange.EndTimeUtc < DateTime.UtcNow - TimeSpan.FromHours(1))
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.NoRecentRestorablePoint;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // The range's length is compared with MinStorageRestorableDaysCount days; a 5-day
            // range against a minimum of 7 gives a warning.
            if (restorableTimeRange.EndTimeUtc - restorableTimeRange.StartTimeUtc < TimeSpan.FromDays(policy.MinStorageRestorableDaysCount))
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.StorageRestorableDaysCount;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Warning;
            }
            category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Compliant;
            return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success;
        }
        // Azure file share: the same misconfiguration and staleness checks as VM, with no minimum
        // count check and no counts reported.
        if (item.Type == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItemType.AzureFileShare)
        {
            diskRestorePointCount = 0;
            restorePointCount = 0;
            if (item.AzureFileShare is null)
            {
                taskManager.WriteWarning("item.AzureFileShare is null");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            if (item.AzureFileShare.LastBackupStatus == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureBackupStatus.None)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            if (item.AzureFileShare.LastBackupTime is null || item.AzureFileShare.LastBackupTime.Value.ToUniversalTime().AddDays(policy.MaxLastSeenDaysCount) < DateTime.UtcNow)
            {
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.NotSeenInXDays;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Compliant;
            return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success;
        }
        // Microsoft 365 backup: the protection status text decides the first outcomes, then any
        // unit error, then whether a restore point exists and how old it is. Every outcome,
        // including Success, is logged through WriteWarning.
        if (item.Type == TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItemType.Microsoft365Backup)
        {
            diskRestorePointCount = 0;
            restorePointCount = item.Microsoft365Backup?.RestorePointCount ?? 0;
            if (item.Microsoft365Backup is null)
            {
                taskManager.WriteWarning($"M365Backup item {item.Id} ({item.Name}): Microsoft365Backup payload is null -> Error");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // A null status becomes empty, which matches neither "protected" nor
            // "protectRequested" and so ends as an error. The comparison ignores case.
            var status = item.Microsoft365Backup.ProtectionStatus ?? string.Empty;
            var unitType = item.Microsoft365Backup.UnitType;
            var lastRestorePoint = item.Microsoft365Backup.LastRestorePointDateTime;
            var restorePointCountValue = item.Microsoft365Backup.RestorePointCount ?? 0;
            var isProtected = string.Equals(status, "protected", StringComparison.OrdinalIgnoreCase);
            var isEnrolling = string.Equals(status, "protectRequested", StringComparison.OrdinalIgnoreCase);
            if (!isProtected && !isEnrolling)
            {
                taskManager.WriteWarning($"M365Backup item {item.Id} ({item.Name}, {unitType}): ProtectionStatus='{(status == string.Empty ? "<null>" : status)}' is not protected, UnitError='{item.Microsoft365Backup.Error ?? string.Empty}' -> Error");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // protectRequested means the unit is still enrolling; that is a Warning with the
            // general Warning flag.
            if (isEnrolling)
            {
                taskManager.WriteWarning($"M365Backup item {item.Id} ({item.Name}, {unitType}): ProtectionStatus='{status}' (enrolling) -> Warning");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Warning;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Warning;
            }
            // A protected unit that carries error text is still an error.
            if (!string.IsNullOrEmpty(item.Microsoft365Backup.Error))
            {
                taskManager.WriteWarning($"M365Backup item {item.Id} ({item.Name}, {unitType}): ProtectionStatus='{status}', UnitError='{item.Microsoft365Backup.Error}' -> Error");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Misconfiguration;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // A missing last restore point or a count of 0 means no backup exists yet. A unit
            // created within the last 24 hours gets a warning; one created 5 hours ago passes the
            // test below, and one with no creation time falls through to the error.
            if (lastRestorePoint is null || restorePointCountValue == 0)
            {
                var createdAt = item.Microsoft365Backup.CreatedDateTime;
                if (createdAt is not null && createdAt.Value.ToUniversalTime() > DateTime.UtcNow.AddHours(-24))
                {
                    taskManager.WriteWarning($"M365Backup item {item.Id} ({item.Name}, {unitType}): ProtectionStatus='{status}', protected {createdAt:u}, no restore point yet -> Warning");
                    category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.MinRestorePointsP;
                    return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Warning;
                }
                taskManager.WriteWarning($"M365Backup item {item.Id} ({item.Name}, {unitType}): ProtectionStatus='{status}' but no restore point (LastRestorePointDateTime={(lastRestorePoint?.ToString("o") ?? "<null>")}, RestorePointCount={restorePointCountValue}) -> Error (not backed up)");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.NotSeenInXDays;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            // The same MaxLastSeenDaysCount age rule as the other types, applied to the last
            // restore point.
            if (lastRestorePoint.Value.ToUniversalTime().AddDays(policy.MaxLastSeenDaysCount) < DateTime.UtcNow)
            {
                taskManager.WriteWarning($"M365Backup item {item.Id} ({item.Name}, {unitType}): LastRestorePointDateTime={lastRestorePoint.Value:o}, MaxLastSeenDaysCount={policy.MaxLastSeenDaysCount} -> Error (stale)");
                category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.NotSeenInXDays;
                return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Error;
            }
            taskManager.WriteWarning($"M365Backup item {item.Id} ({item.Name}, {unitType}): ProtectionStatus='{status}', HasRestorePoint={restorePointCountValue > 0}, LastRestorePointDateTime={lastRestorePoint.Value:o} -> Success");
            category |= TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResultCategory.Compliant;
            return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success;
        }
        // Any other item type is reported as Success with category left at Unknown and both counts
        // 0.
        diskRestorePointCount = 0;
        restorePointCount = 0;
        return TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success;
    }

    /// <summary>
    /// Returns at most maxLength characters from the start of value; null and empty strings are
    /// returned unchanged.
    /// </summary>
    private static string TruncateString(string value, int maxLength)
    {
        if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
        {
            return value;
        }
        return value.Substring(0, maxLength);
    }

    /// <summary>
    /// Lists each user who owns at least one protected backup item, once. A null actorId lists all
    /// of them; otherwise only users in UsersTree(actorId, 1) are included. The query stays between
    /// OpenCYNEDEXKey and CloseCYNEDEXKey in the same batch.
    /// </summary>
    public List<UserInfo> GetAzureBackupUsers(int? actorId = null)
    {
        // Owners are found through the protected item's service item and its package; the DISTINCT
        // subquery collapses users who own several items. When actorId is null, UsersTree is not
        // consulted.
        return new SqlCommandBuilder().AddParameters(new { actorId })
            .GetCommand(@"exec dbo.OpenCYNEDEXKey;
SELECT u.* 
FROM UsersDecrypted u 
JOIN (SELECT DISTINCT p.UserId
FROM AzureBackupsProtectedItems abpi
JOIN ServiceItems si ON si.ItemID = abpi.ItemId
JOIN Packages p ON p.PackageID = si.PackageID) t
ON u.UserID = t.UserID
WHERE (@actorId IS NULL OR u.UserID IN (SELECT UserID FROM dbo.UsersTree(@actorId, 1)))
exec dbo.CloseCYNEDEXKey;"
            ).All<UserInfo>(ConnectionString);
    }

    /// <summary>
    /// Returns the newest CreatedAt among the protected items visible for the optional user and
    /// actor filters. MAX over no rows gives NULL, so the method then returns null.
    /// </summary>
    public DateTime? GetLatestAzureBackupReportDate(int? userId, int? actorId = null)
    {
        return new SqlCommandBuilder().AddParameters(new { userId, actorId })
            .GetCommand(@"
SELECT MAX(obj.CreatedAt)
FROM AzureBackupsProtectedItems obj
JOIN ServiceItems items ON items.ItemID = obj.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
WHERE (@userId IS NULL OR p.UserID = @userId)
  AND (@actorId IS NULL OR p.UserID IN (SELECT UserID FROM dbo.UsersTree(@actorId, 1)))
"
            ).ExecuteScalar<DateTime?>(ConnectionString);
    }

    /// <summary>
    /// Returns one calendar event per day and result, counting the protected item rows created
    /// between start and end (both ends included) that pass the optional filters.
    /// </summary>
    public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, in DateTime start, in DateTime end, int? orgItemId = null, int? onlyType = null, int? excludeType = null, int? actorId = null)
    {
        // Id joins the day and the result with '|', so each day-and-result pair has a distinct id.
        // Name is the row count as text, Start and End are the same day, and EventOrder repeats
        // Result.
        return new SqlCommandBuilder()
            .AddParameters(new { userId, start, end, orgItemId, onlyType, excludeType, actorId })
            .GetCommand(@"
SELECT 
	cast(t.CreationTime as varchar) + '|' + CAST(t.Result as varchar) as Id,
	CAST(t.Cnt as nvarchar) as Name,
	t.CreationTime as [Start],
	t.CreationTime as [End],
	t.Result,
	CAST(1 as bit) as AllDay,
    t.Result as EventOrder
FROM 
(
    SELECT 
        CONVERT(date, CreatedAt) as CreationTime,
        obj.Result,
        COUNT(*) as Cnt
    FROM AzureBackupsProtectedItems obj
    JOIN ServiceItems items ON items.ItemID = obj.ItemID
    JOIN Packages p ON p.PackageID = items.PackageID
    JOIN Users u ON u.UserID = p.UserID
    WHERE 
        (@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
        AND (@actorId IS NULL OR p.UserID IN (SELECT UserID FROM dbo.UsersTree(@actorId, 1)))
        AND (@orgItemId IS NULL OR obj.ItemID = @orgItemId)
        AND (@onlyType IS NULL OR obj.[Type] = @onlyType)
        AND (@excludeType IS NULL OR obj.[Type] <> @excludeType)
        AND obj.CreatedAt >= @start AND obj.CreatedAt <= @end
    GROUP BY
        CONVERT(date, CreatedAt),
        Result
    HAVING
        COUNT(*)>0
) t
").All<BackupReportEvent>(ConnectionString).ToArray();
    }

    /// <summary>
    /// Reads a user's backup report notification settings. The stored email overrides the account
    /// email. When Enabled was never set, it defaults to on only for the user whose id equals
    /// adminId, which is 1.
    /// </summary>
    public BackupReportNotificationSettings GetBackupNotificationSettings(int userId)
    {
        // The account email is passed through CYNEDEXDecryptString; when that returns null, the
        // raw Email value is used. First throws when the user does not exist.
        return new SqlCommandBuilder().AddParameters(new { userId, adminId = 1 })
            .GetCommand(@"
exec dbo.OpenCYNEDEXKey;
SELECT 
    ISNULL(AzureBackupReportNotificationEmail, ISNULL(dbo.CYNEDEXDecryptString(Email), Email)) as Email, 
    ISNULL(AzureBackupReportNotificationEnabled, CASE WHEN UserId=@adminId THEN 1 ELSE 0 END) as Enabled,
    AzureBackupReportResultFlag as ResultFlag
FROM Users WHERE UserId=@userId
exec dbo.CloseCYNEDEXKey;"
            ).First<BackupReportNotificationSettings>(ConnectionString);
    }

    public DataTable GetAzureBackupMetrics(int? userId)
    {
        return new DataTable();
    }

    /// <summary>
    /// Writes the notification email, enabled flag and result flag for the user, with the flag
    /// stored as its int value. The anonymous property names match the Users columns, and userId is
    /// passed along with "UserId" to GetUpdateCommand.
    /// </summary>
    public void SetBackupNotificationSettings(int userId, BackupReportNotificationSettings settings)
    {
        new SqlCommandBuilder().AddParameters(new { userId, AzureBackupReportNotificationEmail = settings.Email, AzureBackupReportNotificationEnabled = settings.Enabled, AzureBackupReportResultFlag = (int)settings.ResultFlag })
            .GetUpdateCommand("Users", "UserId")
            .ExecuteNonQuery(ConnectionString);
    }

    /// <summary>
    /// Returns the protected item rows of one calendar day, joined with every type's detail table
    /// and the owner's username, after the optional filters. PrepareObjectDataTable then adds
    /// display text.
    /// </summary>
    public DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result, int? category, BackupReportMetric metric, int? orgItemId = null, int? onlyType = null, int? excludeType = null, int? actorId = null)
    {
        // LEFT JOINs keep each item, leaving the detail columns of other types null. The category
        // filter needs every requested bit: @category 18 (2 and 16) matches 18 or 19, but not 2
        // alone. The day runs from @date up to, but not including, the next midnight.
        var sql = @"
exec dbo.OpenCYNEDEXKey;
SELECT
    obj.Id,
    obj.ItemId,
    items.PackageID as PackageId,
    obj.AzureId,
    u.Username as UserName,
    obj.Name,
    obj.Result,
    obj.Category,
    obj.CreatedAt,
    obj.[Type], 
    obj.StatusCode,
    obj.MaxLastSeenDaysCount,
    obj.MinRestorePointsCount,
    obj.MinDiskRestorePointsCount,
    obj.MinSqlRetentionDaysCount,
    obj.RestorePointsCount,
    obj.DiskRestorePointsCount,
    obj.MinStorageRestorableDaysCount,
    dpm.CloudRecoveryPointLatest as DpmCloudRecoveryPointLatest,
    dpm.CloudRecoveryPointOldest as DpmCloudRecoveryPointOldest,
    dpm.CloudRecoveryPointTotal as DpmCloudRecoveryPointTotal,
    dpm.DiskRecoveryPointLatest as DpmDiskRecoveryPointLatest,
    dpm.DiskRecoveryPointOldest as DpmDiskRecoveryPointOldest,
    dpm.DiskRecoveryPointTotal as DpmDiskRecoveryPointTotal,
    dpm.DiskStorageUsedInBytes as DpmDiskStorageUsedInBytes,
    dpm.TotalDiskStorageSizeInBytes as DpmTotalDiskStorageSizeInBytes,
    vm.LastBackupStatus as VmLastBackupStatus,
    vm.LastBackupTime as VmLastBackupTime,
    backupAgent.LastBackupStatus as BackupAgentLastBackupStatus,
    backupAgent.LastBackupTime as BackupAgentLastBackupTime,
    backupAgent.RecoveryPointLatest as BackupAgentRecoveryPointLatest,
    backupAgent.RecoveryPointOldest as BackupAgentRecoveryPointOldest,
    backupAgent.RecoveryPointTotal as BackupAgentRecoveryPointTotal,
    replicationItem.LastHeartbeat as ReplicationItemLastHeartbeat,
    replicationItem.ReplicationHealth as ReplicationItemReplicationHealth,
    replicationItem.RpoInSeconds as ReplicationItemRpoInSeconds,
    replicationItem.LastRpoCalculatedTime as ReplicationItemLastRpoCalculatedTime,
    replicationItem.ErrorMessage as ReplicationItemErrorMessage,
    replicationItem.PossibleCauses as ReplicationItemPossibleCauses,
    replicationItem.RecommendedAction as ReplicationItemRecommendedAction,
    sql.Location as SqlLocation,
    sql.LastBackupTime as SqlLastBackupTime,
    sql.RetentionDays as SqlRetentionDays,
    sql.EarliestRestoreDate as SqlEarliestRestoreDate,
    sql.Status as SqlStatus,
    storage.ProvisioningStatus as StorageProvisioningStatus,
    storage.ProtectionStatus as StorageProtectionStatus,
    storage.RestorableTimeRanges as StorageRestorableTimeRanges,
    storage.RestorableDaysCount as StorageRestorableDaysCount,
    azureFileShares.LastBackupStatus as AzureFileShareLastBackupStatus,
    azureFileShares.LastBackupTime as AzureFileShareLastBackupTime,
    azureFileShares.IsArchiveEnabled as AzureFileShareIsArchiveEnabled,
    azureFileShares.RecoveryPointOldest as AzureFileShareRecoveryPointOldest,
    azureFileShares.RecoveryPointTotal as AzureFileShareRecoveryPointTotal,
    m365.UnitType as M365UnitType,
    m365.ProtectionStatus as M365ProtectionStatus,
    m365.CreatedDateTime as M365CreatedDateTime,
    m365.LastModifiedDateTime as M365LastModifiedDateTime,
    m365.Email as M365Email,
    m365.Error as M365Error,
    m365.LastRestorePointDateTime as M365LastRestorePointDateTime,
    m365.OldestRestorePointDateTime as M365OldestRestorePointDateTime,
    m365.RestorePointCount as M365RestorePointCount
FROM AzureBackupsProtectedItems obj
JOIN ServiceItems items ON items.ItemID = obj.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
LEFT JOIN AzureBackupsProtectedItemDpms dpm ON dpm.ProtectedItemId=obj.Id
LEFT JOIN AzureBackupsProtectedItemVms vm ON vm.ProtectedItemId=obj.Id
LEFT JOIN AzureBackupsProtectedItemBackupAgents backupAgent ON backupAgent.ProtectedItemId=obj.Id
LEFT JOIN AzureBackupsProtectedItemReplicationItems replicationItem ON replicationItem.ProtectedItemId=obj.Id
LEFT JOIN AzureBackupsProtectedItemSqls sql ON sql.ProtectedItemId=obj.Id
LEFT JOIN AzureBackupsProtectedItemStorage storage ON storage.ProtectedItemId=obj.Id
LEFT JOIN AzureBackupsProtectedItemAzureFileShares azureFileShares ON azureFileShares.ProtectedItemId=obj.Id
LEFT JOIN AzureBackupsProtectedItemMicrosoft365Backups m365 ON m365.ProtectedItemId=obj.Id
WHERE
    (@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
    AND (@actorId IS NULL OR p.UserID IN (SELECT UserID FROM dbo.UsersTree(@actorId, 1)))
    AND (@orgItemId IS NULL OR obj.ItemID = @orgItemId)
    AND (@onlyType IS NULL OR obj.[Type] = @onlyType)
    AND (@excludeType IS NULL OR obj.[Type] <> @excludeType)
    AND (@result IS NULL OR  @result IS NOT NULL AND obj.Result =@result)
    AND (@category IS NULL OR  @category IS NOT NULL AND (obj.Category&@category = @category))
    AND obj.CreatedAt >= @date AND obj.CreatedAt < DATEADD(day, 1, @date)
ORDER BY u.Username, obj.Name;
exec dbo.CloseCYNEDEXKey;";
        // date.Date drops the time of day, so any time within the day selects the whole day.
        return PrepareObjectDataTable(new SqlCommandBuilder().AddParameters(new { userId, date = date.Date, result, category, orgItemId, onlyType, excludeType, actorId }).GetCommand(sql).FillDataTable(ConnectionString));
    }

    /// <summary>
    /// Adds text columns to the detail table and fills them for each row from the lookup table
    /// below, enum names and formatted numbers. A raw value with no matching key makes the indexer
    /// throw KeyNotFoundException.
    /// </summary>
    static DataTable PrepareObjectDataTable(DataTable dt)
    {
        // Keys are a prefix plus the raw number. Category keys are single flag values.
        // Placeholders {0} to {8} take MaxLastSeenDaysCount, MinRestorePointsCount,
        // RestorePointsCount, MinDiskRestorePointsCount, DiskRestorePointsCount,
        // MinSqlRetentionDaysCount, SqlRetentionDays, MinStorageRestorableDaysCount and
        // StorageRestorableDaysCount, in that order.
        Dictionary<string, string> dic = new()
        {
            ["BackupReport.CategoryNameFormat.1"] = "Compliant",
            ["BackupReport.CategoryNameFormat.2"] = "Not complaint \"Not Seen in {0} Days\"",
            ["BackupReport.CategoryNameFormat.4"] = "Last result is Error",
            ["BackupReport.CategoryNameFormat.8"] = "Last result is Warning",
            ["BackupReport.CategoryNameFormat.16"] = "Not compliant \"Min Restore Points Less than {1}\" - {2}",
            ["BackupReport.CategoryNameFormat.32"] = "Not complaint \"On-Premise Not Seen in {0} Days\"",
            ["BackupReport.CategoryNameFormat.64"] = "Last On-Premise result is Error",
            ["BackupReport.CategoryNameFormat.128"] = "Last On-Premise result is Warning",
            ["BackupReport.CategoryNameFormat.256"] = "Not compliant \"Min On-Premise Restore Points Less than {3}\" - {4}",
            ["BackupReport.CategoryNameFormat.512"] = "Not compliant \"Min SQL Retention Days Count Greater than {5}\" - {6}",
            ["BackupReport.CategoryNameFormat.1024"] = "Not compliant \"Earliest SQL Restore Date is older than {5} days\"",
            ["BackupReport.CategoryNameFormat.2048"] = "Not compliant \"Restorable days count is less than {7} days\" - {8}",
            ["BackupReport.CategoryNameFormat.4096"] = "SQL database is a standby/secondary replica",
            ["BackupReport.CategoryNameFormat.8192"] = "No restorable point in the last hour",
            ["BackupReport.Result.0"] = "Success",
            ["BackupReport.Result.1"] = "Warning",
            ["BackupReport.Result.2"] = "Error",
            ["BackupReport.Status.0"] = "Optimal",
            ["BackupReport.SqlStatus.1"] = "Offline",
            ["BackupReport.SqlStatus.0"] = "Online",
            ["BackupReport.Status.1"] = "Failed",
            ["BackupReport.Type.0"] = "DPM",
            ["BackupReport.Type.1"] = "VM",
            ["BackupReport.Type.2"] = "Backup Agent",
            ["BackupReport.Type.3"] = "Replicated Items",
            ["BackupReport.Type.4"] = "SQL",
            ["BackupReport.Type.5"] = "Blob Storage",
            ["BackupReport.Type.6"] = "Azure File Share",
            ["BackupReport.Type.7"] = "Microsoft 365 Backup",
            ["BackupReport.Type.7.0"] = "Exchange Online",
            ["BackupReport.Type.7.1"] = "OneDrive for Business",
            ["BackupReport.Type.7.2"] = "SharePoint Online",
            ["BackupReport.RestorePointsCountStrFormat"] = "{0} of {1}",
            ["BackupReport.StorageProvisioningStatus.0"] = "",
            ["BackupReport.StorageProvisioningStatus.1"] = "Succeeded",
            ["BackupReport.StorageProvisioningStatus.2"] = "Failed",
            ["BackupReport.StorageProvisioningStatus.3"] = "Provisioning",
            ["BackupReport.StorageProvisioningStatus.4"] = "Updating",
            ["BackupReport.StorageProtectionStatus.0"] = "",
            ["BackupReport.StorageProtectionStatus.1"] = "Protection Configured",
            ["BackupReport.StorageProtectionStatus.2"] = "Protection Stopped",
            ["BackupReport.StorageProtectionStatus.3"] = "Configuring Protection",
            ["BackupReport.StorageProtectionStatus.4"] = "Configuring Protection Failed",
            ["BackupReport.StorageProtectionStatus.5"] = "Soft Deleted",
            ["BackupReport.StorageProtectionStatus.6"] = "Soft Deleting",
        };
        // The columns are added without a type, so they are string columns; DBNull is still
        // allowed, as the GB columns use.
        dt.Columns.Add("ResultStr");
        dt.Columns.Add("TypeStr");
        dt.Columns.Add("CategoryStr");
        dt.Columns.Add("StatusStr");
        dt.Columns.Add("RestorePointsCountStr");
        dt.Columns.Add("DiskRestorePointsCountStr");
        dt.Columns.Add("SqlStatusStr");
        dt.Columns.Add("DpmDiskStorageUsedStr");
        dt.Columns.Add("DpmTotalDiskStorageSizeStr");
        dt.Columns.Add("VmLastBackupStatusStr");
        dt.Columns.Add("BackupAgentLastBackupStatusStr");
        dt.Columns.Add("ReplicationItemReplicationHealthStr");
        dt.Columns.Add("StorageProvisioningStatusStr");
        dt.Columns.Add("StorageProtectionStatusStr");
        dt.Columns.Add("AzureFileShareLastBackupStatusStr");
        dt.Columns.Add("M365UnitTypeStr");
        dt.Columns.Add("StorageRestorableFromStr");
        dt.Columns.Add("StorageRestorableToStr");
        foreach (DataRow row in dt.Rows)
        {
            // Result must be 0, 1 or 2, the only keys with this prefix.
            row["ResultStr"] = dic["BackupReport.Result." + row["Result"]?.ToString()];
            // A null Type gives empty text. Type 7 with a unit type gives the unit's text, so unit
            // 1 shows as "OneDrive for Business". Any other type uses its own entry.
            if (row["Type"] == DBNull.Value)
            {
                row["TypeStr"] = "";
            }
            else if ((int)row["Type"] == 7 && row["M365UnitType"] != DBNull.Value)
            {
                row["TypeStr"] = dic["BackupReport.Type.7." + row["M365UnitType"]?.ToString()];
            }
            else
            {
                row["TypeStr"] = dic["BackupReport.Type." + row["Type"]?.ToString()];
            }
            // Every category flag except Unknown whose bits are all set in Category adds one
            // formatted text, joined with ", ". Category 18 with MaxLastSeenDaysCount 3,
            // MinRestorePointsCount 5 and RestorePointsCount 2 gives the "Not Seen in 3 Days"
            // text, then "Min Restore Points Less than 5 - 2".
            row["CategoryStr"] = string.Join(", ", ((AzureBackupReportResultCategory[])
                (Enum.GetValues(typeof(AzureBackupReportResultCategory))))
                .Where(o => o != AzureBackupReportResultCategory.Unknown)
                .Where(o => (o & (AzureBackupReportResultCategory)row["Category"]) == o)
                .Select(o =>
                {
                    var fmt = dic["BackupReport.CategoryNameFormat." + ((int)o).ToString()];
                    return string.Format(fmt, row["MaxLastSeenDaysCount"], row["MinRestorePointsCount"],
                        row["RestorePointsCount"], row["MinDiskRestorePointsCount"], row["DiskRestorePointsCount"],
                        row["MinSqlRetentionDaysCount"], row["SqlRetentionDays"],
                        row["MinStorageRestorableDaysCount"], row["StorageRestorableDaysCount"]);
                })
            );
            // StatusCode and SqlStatus show empty text when null; otherwise they go through their
            // lookup keys.
            row["StatusStr"] = row["StatusCode"] == DBNull.Value ? "" : dic["BackupReport.Status." + row["StatusCode"]?.ToString()];
            row["SqlStatusStr"] = row["SqlStatus"] == DBNull.Value ? "" : dic["BackupReport.SqlStatus." + row["SqlStatus"]?.ToString()];
            // Restore point text only for types 0, 1 and 2, as "count of minimum": 3 points
            // against a minimum of 5 shows "3 of 5". Other types get null.
            row["RestorePointsCountStr"] =(int)row["Type"] == 0 || (int)row["Type"] == 1 || (int)row["Type"] == 2 ? String.Format(dic["BackupReport.RestorePointsCountStrFormat"], row["RestorePointsCount"], row["MinRestorePointsCount"]) : null;
            // Disk restore point text exists only for type 0, using the disk count and the disk
            // minimum.
            row["DiskRestorePointsCountStr"] = (int)row["Type"] == 0 ? String.Format(dic["BackupReport.RestorePointsCountStrFormat"], row["DiskRestorePointsCount"], row["MinDiskRestorePointsCount"]) : null;
            // Bytes are divided by 2^30 and shown with two decimals: 5368709120 bytes shows as
            // "5.00 GB" in the current culture's number format. A null value stays DBNull.
            row["DpmDiskStorageUsedStr"] = row["DpmDiskStorageUsedInBytes"] != DBNull.Value ? (((long)row["DpmDiskStorageUsedInBytes"]) / 1073741824d).ToString("n2") + " GB" : DBNull.Value;
            row["DpmTotalDiskStorageSizeStr"] = row["DpmTotalDiskStorageSizeInBytes"] != DBNull.Value ? (((long)row["DpmTotalDiskStorageSizeInBytes"]) / 1073741824d).ToString("n2") + " GB" : DBNull.Value;
            // Status and health codes are shown as their enum member names; a number with no enum
            // member shows as digits.
            row["VmLastBackupStatusStr"] = row["VmLastBackupStatus"] == DBNull.Value ? "" : ((AzureBackupStatus)(int)row["VmLastBackupStatus"]).ToString();
            row["BackupAgentLastBackupStatusStr"] = row["BackupAgentLastBackupStatus"] == DBNull.Value ? "" : ((AzureBackupStatus)(int)row["BackupAgentLastBackupStatus"]).ToString();
            row["ReplicationItemReplicationHealthStr"] = row["ReplicationItemReplicationHealth"] == DBNull.Value ? "" : ((AzureBackupReplicationHealth)(int)row["ReplicationItemReplicationHealth"]).ToString();
            row["StorageProvisioningStatusStr"] = row["StorageProvisioningStatus"] == DBNull.Value ? "" : dic["BackupReport.StorageProvisioningStatus." + row["StorageProvisioningStatus"]];
            row["StorageProtectionStatusStr"] = row["StorageProtectionStatus"] == DBNull.Value ? "" : dic["BackupReport.StorageProtectionStatus." + row["StorageProtectionStatus"]];
            row["AzureFileShareLastBackupStatusStr"] = row["AzureFileShareLastBackupStatus"] == DBNull.Value ? "" : ((AzureBackupStatus)(int)row["AzureFileShareLastBackupStatus"]).ToString();
            row["M365UnitTypeStr"] = row["M365UnitType"] == DBNull.Value ? "" : ((Microsoft365BackupUnitType)(int)row["M365UnitType"]).ToString();
            // The stored JSON list of ranges is parsed, and the one with the latest start is
            // shown; with no list, no range or a null result, both range columns stay unset.
            var timeRange = row["StorageRestorableTimeRanges"] != DBNull.Value ? JsonConvert.DeserializeObject<StorageRestorableTimeRange[]>((string)row["StorageRestorableTimeRanges"]!)?.OrderBy(x => x.StartTimeUtc).LastOrDefault() : null;
            if (timeRange is not null)
            {
                row["StorageRestorableFromStr"] = timeRange.StartTimeUtc.ToString();
                row["StorageRestorableToStr"] = timeRange.EndTimeUtc.ToString();
            }
        }
        return dt;
    }

    /// <summary>
    /// Loads one protected item with only the detail row that matches its Type. A negative id gives
    /// null. First is used for both the base row and the detail row.
    /// </summary>
    public AzureProtectedItem GetAzureBackupProtectedItem(int id)
    {
        if (id < 0) return null;
        var item = new SqlCommandBuilder().AddParameters(new { Id = id }).GetSelectCommand("AzureBackupsProtectedItems", "Id").First<AzureProtectedItem>(ConnectionString);
        // Types with no case here, or whose detail row is absent, come back with every payload
        // left as loaded from the base row.
        switch (item.Type)
        {
            case AzureProtectedItemType.Dpm:
                // DPM stats are kept as flat columns, so the row callback rebuilds the disk and
                // cloud stats objects, turning DBNull into null.
                item.Dpm = new SqlCommandBuilder().AddParameters(new { ProtectedItemId = id }).GetSelectCommand("AzureBackupsProtectedItemDpms", "ProtectedItemId").First<DpmProperties>(ConnectionString, null, (cmd, rdr, obj) =>
                {
                    obj.DiskRecoveryPointStats = new AzureRecoveryPointStats
                    {
                        Total = rdr["DiskRecoveryPointTotal"] != DBNull.Value ? (int?)rdr["DiskRecoveryPointTotal"] : null,
                        Latest = rdr["DiskRecoveryPointLatest"] != DBNull.Value ? (DateTime?)rdr["DiskRecoveryPointLatest"] : null,
                        Oldest = rdr["DiskRecoveryPointOldest"] != DBNull.Value ? (DateTime?)rdr["DiskRecoveryPointOldest"] : null,
                    };
                    obj.CloudRecoveryPointStats = new AzureRecoveryPointStats
                    {
                        Total = rdr["CloudRecoveryPointTotal"] != DBNull.Value ? (int?)rdr["CloudRecoveryPointTotal"] : null,
                        Latest = rdr["CloudRecoveryPointLatest"] != DBNull.Value ? (DateTime?)rdr["CloudRecoveryPointLatest"] : null,
                        Oldest = rdr["CloudRecoveryPointOldest"] != DBNull.Value ? (DateTime?)rdr["CloudRecoveryPointOldest"] : null,
                    };
                });
                break;
            case AzureProtectedItemType.Vm:
                item.Vm = new SqlCommandBuilder().AddParameters(new { ProtectedItemId = id }).GetSelectCommand("AzureBackupsProtectedItemVms", "ProtectedItemId").First<VmProperties>(ConnectionString, null, (cmd, rdr, obj) =>
                {
                    // The VM recovery points are stored as JSON, the same form SaveBackupPackage
                    // writes.
                    obj.RecoveryPoints = JsonConvert.DeserializeObject<AzureRecoveryPoint[]>(rdr["RecoveryPoints"].ToString()!);
                });
                break;
            case AzureProtectedItemType.BackupAgent:
                item.BackupAgent = new SqlCommandBuilder().AddParameters(new { ProtectedItemId = id }).GetSelectCommand("AzureBackupsProtectedItemBackupAgents", "ProtectedItemId").First<BackupAgentProperties>(ConnectionString, null, (cmd, rdr, obj) =>
                {
                    obj.RecoveryPointStats = new AzureRecoveryPointStats
                    {
                        Total = rdr["RecoveryPointTotal"] != DBNull.Value ? (int?)rdr["RecoveryPointTotal"] : null,
                        Latest = rdr["RecoveryPointLatest"] != DBNull.Value ? (DateTime?)rdr["RecoveryPointLatest"] : null,
                        Oldest = rdr["RecoveryPointOldest"] != DBNull.Value ? (DateTime?)rdr["RecoveryPointOldest"] : null,
                    };
                });
                break;
            case AzureProtectedItemType.ReplicationItem:
                item.ReplicationItem = new SqlCommandBuilder().AddParameters(new { ProtectedItemId = id }).GetSelectCommand("AzureBackupsProtectedItemReplicationItems", "ProtectedItemId").First<ReplicationItemProperties>(ConnectionString);
                break;
            case AzureProtectedItemType.Sql:
                item.Sql = new SqlCommandBuilder().AddParameters(new { ProtectedItemId = id }).GetSelectCommand("AzureBackupsProtectedItemSqls", "ProtectedItemId").First<SqlProperties>(ConnectionString, null, (cmd, rdr, obj) =>
                {
                    // SQL backups and storage ranges are also stored as JSON and parsed again
                    // here.
                    obj.Backups = JsonConvert.DeserializeObject<SqlBackup[]>(rdr["Backups"].ToString()!);
                });
                break;
            case AzureProtectedItemType.AzureStorage:
                item.Storage = new SqlCommandBuilder().AddParameters(new { ProtectedItemId = id }).GetSelectCommand("AzureBackupsProtectedItemStorage", "ProtectedItemId").First<StorageProperties>(ConnectionString, null, (cmd, rdr, obj) =>
                {
                    obj.RestorableTimeRanges = JsonConvert.DeserializeObject<StorageRestorableTimeRange[]>(rdr["RestorableTimeRanges"].ToString()!);
                });
                break;
            case AzureProtectedItemType.AzureFileShare:
                item.AzureFileShare = new SqlCommandBuilder().AddParameters(new { ProtectedItemId = id }).GetSelectCommand("AzureBackupsProtectedItemAzureFileShares", "ProtectedItemId").First<AzureFileShareProperties>(ConnectionString);
                break;
            case AzureProtectedItemType.Microsoft365Backup:
                item.Microsoft365Backup = new SqlCommandBuilder().AddParameters(new { ProtectedItemId = id }).GetSelectCommand("AzureBackupsProtectedItemMicrosoft365Backups", "ProtectedItemId").First<Microsoft365BackupProperties>(ConnectionString);
                break;
        }
        return item;
    }

    /// <summary>
    /// Deletes every stored protected item of the organization item whose CreatedAt falls on the
    /// same calendar day as date. CAST to float, FLOOR and CAST back cuts a datetime to midnight.
    /// </summary>
    public void ClearAzureBackupItemsByDate(int itemId, DateTime date)
    {
        new SqlCommandBuilder().AddParameters(new { itemId, CreatedAt = date }).GetCommand(@"
DELETE FROM AzureBackupsProtectedItems WHERE ItemId=@itemId AND CAST(FLOOR(CAST(CreatedAt as float)) as datetime)=CAST(FLOOR(CAST(@CreatedAt as float)) as datetime);
"
        ).ExecuteNonQuery(ConnectionString);
    }

    /// <summary>
    /// Grades and stores each protected item of the package for the given report date. Each item is
    /// handled in its own try block, so a failure is logged and the loop goes on to the next item.
    /// For each stored item, the method replaces that day's parent row for the same Azure id and
    /// then adds one detail row per non-null payload.
    /// </summary>
    public void SaveBackupPackage(ITaskManager taskManager, int itemId, AzureBackupPackage package, AzureBackupPolicy policy, DateTime date)
    {
        foreach (var protectedItem in package.ProtectedItems)
        {
            try
            {
                // The per-item settings are looked up by organization item and Azure id. When no
                // settings row exists, protectedItemSettings is null and the shared policy is used
                // as it is.
                var protectedItemSettings = new SqlCommandBuilder().AddParameters(new { ItemId = itemId, ProtectedItemId = protectedItem.Id }).GetSelectCommand("AzureBackupsProtectedItemsSettings").First<AzureBackupsProtectedItemsSettings>(ConnectionString);
                // Archived items are skipped before grading, so nothing new is written for them.
                if (protectedItemSettings?.Archived == true)
                {
                    taskManager.Write($"Protected item {protectedItem.Id} is archived and will not be saved.");
                    continue;
                }

                // The policy is cloned so that one item's SQL retention override does not carry
                // into the items after it.
                var localPolicy = policy.Clone();
                if (protectedItemSettings is not null && protectedItemSettings.MinSqlRetentionDaysCount is not null)
                {
                    localPolicy.MinSqlRetentionDaysCount = protectedItemSettings?.MinSqlRetentionDaysCount ?? 0;
                }
                // Items without a name are skipped with a warning before any row is written.
                if (string.IsNullOrEmpty(protectedItem.Name))
                {
                    taskManager.WriteWarning($"Name of {protectedItem.Type} protected item {protectedItem.Id} is null or empty.");
                    continue;
                }
                // The grade, flags and counts computed here are stored in the parent row along
                // with the policy limits in force, so the report can later show the limits each
                // item was judged against.
                var result = GetProtectedItemResult(taskManager, protectedItem, localPolicy, out var category, out var restorePointCount, out var diskRestorePointCount);
                // The DELETE first removes any row for the same Azure id, organization item and
                // calendar day, so running twice on one day keeps one parent row. SCOPE_IDENTITY
                // comes back as decimal and is cast to int.
                var protectedItemId = (int)new SqlCommandBuilder().AddParameters(new
                {
                    ItemId = itemId,
                    AzureId = protectedItem.Id,
                    AzureVaultId = protectedItem.VaultId,
                    protectedItem.Name,
                    protectedItem.Type,
                    CreatedAt = date,
                    Result = result,
                    Category = category,
                    localPolicy.MaxLastSeenDaysCount,
                    localPolicy.MaxDiskLastSeenDaysCount,
                    localPolicy.MinRestorePointsCount,
                    localPolicy.MinDiskRestorePointsCount,
                    localPolicy.MinSqlRetentionDaysCount,
                    localPolicy.MinStorageRestorableDaysCount,
                    RestorePointsCount = restorePointCount,
                    DiskRestorePointsCount = diskRestorePointCount,
                    StatusCode = result == TalleRex.EnterpriseServer.Base.Azure.AzureBackupReportResult.Success ? TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportObjectStatusCode.Success : TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportObjectStatusCode.Failed
                }).GetCommand(@"
DELETE FROM AzureBackupsProtectedItems WHERE AzureId=@AzureId AND ItemId=@itemId AND CAST(FLOOR(CAST(CreatedAt as float)) as datetime)=CAST(FLOOR(CAST(@CreatedAt as float)) as datetime);
INSERT INTO AzureBackupsProtectedItems (ItemId, AzureId, AzureVaultId, Name, Type, CreatedAt, Result, Category, StatusCode, MaxLastSeenDaysCount, MaxDiskLastSeenDaysCount, MinRestorePointsCount, MinDiskRestorePointsCount, MinSqlRetentionDaysCount, RestorePointsCount, DiskRestorePointsCount, MinStorageRestorableDaysCount)
VALUES (@ItemId, @AzureId, @AzureVaultId, @Name, @Type, @CreatedAt, @Result, @Category, @StatusCode, @MaxLastSeenDaysCount, @MaxDiskLastSeenDaysCount, @MinRestorePointsCount, @MinDiskRestorePointsCount, @MinSqlRetentionDaysCount, @RestorePointsCount, @DiskRestorePointsCount, @MinStorageRestorableDaysCount)
SELECT SCOPE_IDENTITY()
").ExecuteScalar<decimal>(ConnectionString);
                // Without a positive id the detail rows cannot point to a parent, so they are
                // skipped and an error is logged for the item.
                if (protectedItemId <= 0)
                {
                    taskManager.WriteError($"Protected item {protectedItem.Id} ({protectedItem.Name}, type {protectedItem.Type}) for ItemId={itemId} " +
                        $"did not return a row identity when saved, so its detail rows were skipped. The item is missing from this report run.");
                    continue;
                }

                // The DPM stats are flattened into columns; GetAzureBackupProtectedItem rebuilds
                // them from the same column names.
                if (protectedItem.Dpm is not null)
                {
                    new SqlCommandBuilder().AddParameters(new
                    {
                        ProtectedItemId = protectedItemId,
                        protectedItem.Dpm.TotalDiskStorageSizeInBytes,
                        protectedItem.Dpm.DiskStorageUsedInBytes,
                        DiskRecoveryPointTotal = protectedItem.Dpm.DiskRecoveryPointStats.Total,
                        DiskRecoveryPointOldest = protectedItem.Dpm.DiskRecoveryPointStats.Oldest,
                        DiskRecoveryPointLatest = protectedItem.Dpm.DiskRecoveryPointStats.Latest,
                        CloudRecoveryPointTotal = protectedItem.Dpm.CloudRecoveryPointStats.Total,
                        CloudRecoveryPointOldest = protectedItem.Dpm.CloudRecoveryPointStats.Oldest,
                        CloudRecoveryPointLatest = protectedItem.Dpm.CloudRecoveryPointStats.Latest,
                    }).GetCommand(@"INSERT INTO AzureBackupsProtectedItemDpms (ProtectedItemId, TotalDiskStorageSizeInBytes, DiskStorageUsedInBytes, DiskRecoveryPointTotal, DiskRecoveryPointOldest, DiskRecoveryPointLatest, CloudRecoveryPointTotal, CloudRecoveryPointOldest, CloudRecoveryPointLatest)
VALUES (@ProtectedItemId, @TotalDiskStorageSizeInBytes, @DiskStorageUsedInBytes, @DiskRecoveryPointTotal, @DiskRecoveryPointOldest, @DiskRecoveryPointLatest, @CloudRecoveryPointTotal, @CloudRecoveryPointOldest, @CloudRecoveryPointLatest)").ExecuteNonQuery(ConnectionString);
                }
                if (protectedItem.BackupAgent is not null)
                {
                    new SqlCommandBuilder().AddParameters(new
                    {
                        ProtectedItemId = protectedItemId,
                        protectedItem.BackupAgent.LastBackupStatus,
                        protectedItem.BackupAgent.LastBackupTime,
                        RecoveryPointTotal = protectedItem.BackupAgent.RecoveryPointStats.Total,
                        RecoveryPointOldest = protectedItem.BackupAgent.RecoveryPointStats.Oldest,
                        RecoveryPointLatest = protectedItem.BackupAgent.RecoveryPointStats.Latest,
                    }).GetCommand(@"INSERT INTO AzureBackupsProtectedItemBackupAgents (ProtectedItemId, LastBackupStatus, LastBackupTime, RecoveryPointTotal, RecoveryPointOldest, RecoveryPointLatest)
VALUES (@ProtectedItemId, @LastBackupStatus, @LastBackupTime, @RecoveryPointTotal, @RecoveryPointOldest, @RecoveryPointLatest)").ExecuteNonQuery(ConnectionString);
                }
                if (protectedItem.ReplicationItem is not null)
                {
                    // The three replication texts are limited to 1024 characters each by
                    // TruncateString before they are inserted.
                    new SqlCommandBuilder().AddParameters(new
                    {
                        ProtectedItemId = protectedItemId,
                        protectedItem.ReplicationItem.ReplicationHealth,
                        protectedItem.ReplicationItem.RpoInSeconds,
                        protectedItem.ReplicationItem.LastRpoCalculatedTime,
                        ErrorMessage = TruncateString(protectedItem.ReplicationItem.ErrorMessage, 1024),
                        PossibleCauses = TruncateString(protectedItem.ReplicationItem.PossibleCauses, 1024),
                        RecommendedAction = TruncateString(protectedItem.ReplicationItem.RecommendedAction, 1024),
                        protectedItem.ReplicationItem.LastHeartbeat,
                    }).GetCommand(@"INSERT INTO AzureBackupsProtectedItemReplicationItems (ProtectedItemId, ReplicationHealth, RpoInSeconds, LastRpoCalculatedTime, ErrorMessage, PossibleCauses, RecommendedAction, LastHeartbeat)
VALUES (@ProtectedItemId, @ReplicationHealth, @RpoInSeconds, @LastRpoCalculatedTime, @ErrorMessage, @PossibleCauses, @RecommendedAction, @LastHeartbeat)").ExecuteNonQuery(ConnectionString);
                }
                // Recovery points are stored as JSON text; a null array is serialized as the JSON
                // null.
                if (protectedItem.Vm is not null)
                {
                    new SqlCommandBuilder().AddParameters(new
                    {
                        ProtectedItemId = protectedItemId,
                        protectedItem.Vm.LastBackupStatus,
                        protectedItem.Vm.LastBackupTime,
                        RecoveryPoints = JsonConvert.SerializeObject(protectedItem.Vm.RecoveryPoints),
                    }).GetCommand(@"INSERT INTO AzureBackupsProtectedItemVms (ProtectedItemId, LastBackupStatus, LastBackupTime, RecoveryPoints)
VALUES (@ProtectedItemId, @LastBackupStatus, @LastBackupTime, @RecoveryPoints)").ExecuteNonQuery(ConnectionString);
                }
                if (protectedItem.Sql is not null)
                {
                    new SqlCommandBuilder().AddParameters(new
                    {
                        ProtectedItemId = protectedItemId,
                        protectedItem.Sql.Location,
                        protectedItem.Sql.LastBackupTime,
                        protectedItem.Sql.RetentionDays,
                        protectedItem.Sql.EarliestRestoreDate,
                        protectedItem.Sql.Status,
                        protectedItem.Sql.IsReplica,
                        Backups = JsonConvert.SerializeObject(protectedItem.Sql.Backups),
                    }).GetCommand(@"INSERT INTO AzureBackupsProtectedItemSqls (ProtectedItemId, Location, LastBackupTime, RetentionDays, EarliestRestoreDate, Status, IsReplica, Backups)
VALUES (@ProtectedItemId, @Location, @LastBackupTime, @RetentionDays, @EarliestRestoreDate, @Status, @IsReplica, @Backups)").ExecuteNonQuery(ConnectionString);
                }
                if (protectedItem.Storage is not null)
                {
                    // RestorableDaysCount is the whole days of the range with the latest start; a
                    // span of 6.9 days stores 6, and no range stores 0.
                    var restorableTimeRange = protectedItem.Storage?.RestorableTimeRanges?.OrderBy(x => x.StartTimeUtc).LastOrDefault();
                    new SqlCommandBuilder().AddParameters(new
                    {
                        ProtectedItemId = protectedItemId,
                        ProvisioningStatus = protectedItem.Storage.ProvisioningStatus,
                        ProtectionStatus = protectedItem.Storage.ProtectionStatus,
                        RestorableDaysCount = restorableTimeRange is null ? 0 : (int)(restorableTimeRange.EndTimeUtc - restorableTimeRange.StartTimeUtc).TotalDays,
                        RestorableTimeRanges = JsonConvert.SerializeObject(protectedItem.Storage.RestorableTimeRanges),
                    }).GetCommand(@"INSERT INTO AzureBackupsProtectedItemStorage (ProtectedItemId, ProvisioningStatus, ProtectionStatus, RestorableDaysCount, RestorableTimeRanges)
VALUES (@ProtectedItemId, @ProvisioningStatus, @ProtectionStatus, @RestorableDaysCount, @RestorableTimeRanges)").ExecuteNonQuery(ConnectionString);
                }
                if (protectedItem.AzureFileShare is not null)
                {
                    new SqlCommandBuilder().AddParameters(new
                    {
                        ProtectedItemId = protectedItemId,
                        protectedItem.AzureFileShare.LastBackupStatus,
                        protectedItem.AzureFileShare.LastBackupTime,
                        protectedItem.AzureFileShare.IsArchiveEnabled,
                        protectedItem.AzureFileShare.RecoveryPointOldest,
                        protectedItem.AzureFileShare.RecoveryPointTotal,
                    }).GetCommand(@"INSERT INTO AzureBackupsProtectedItemAzureFileShares (ProtectedItemId, LastBackupStatus, LastBackupTime, IsArchiveEnabled, RecoveryPointOldest, RecoveryPointTotal)
VALUES (@ProtectedItemId, @LastBackupStatus, @LastBackupTime, @IsArchiveEnabled, @RecoveryPointOldest, @RecoveryPointTotal)").ExecuteNonQuery(ConnectionString);
                }
                if (protectedItem.Microsoft365Backup is not null)
                {
                    new SqlCommandBuilder().AddParameters(new
                    {
                        ProtectedItemId = protectedItemId,
                        protectedItem.Microsoft365Backup.UnitType,
                        protectedItem.Microsoft365Backup.ProtectionStatus,
                        protectedItem.Microsoft365Backup.CreatedDateTime,
                        protectedItem.Microsoft365Backup.LastModifiedDateTime,
                        protectedItem.Microsoft365Backup.DirectoryObjectId,
                        protectedItem.Microsoft365Backup.Email,
                        protectedItem.Microsoft365Backup.Error,
                        protectedItem.Microsoft365Backup.LastRestorePointDateTime,
                        protectedItem.Microsoft365Backup.OldestRestorePointDateTime,
                        protectedItem.Microsoft365Backup.RestorePointCount,
                    }).GetCommand(@"INSERT INTO AzureBackupsProtectedItemMicrosoft365Backups (ProtectedItemId, UnitType, ProtectionStatus, CreatedDateTime, LastModifiedDateTime, DirectoryObjectId, Email, Error, LastRestorePointDateTime, OldestRestorePointDateTime, RestorePointCount)
VALUES (@ProtectedItemId, @UnitType, @ProtectionStatus, @CreatedDateTime, @LastModifiedDateTime, @DirectoryObjectId, @Email, @Error, @LastRestorePointDateTime, @OldestRestorePointDateTime, @RestorePointCount)").ExecuteNonQuery(ConnectionString);
                }
            }
            catch (Exception ex)
            {
                // The whole protected item is written as JSON to the log with the exception, so
                // the failing item can be identified.
                taskManager.WriteError($"Error saving protected item: {JsonConvert.SerializeObject(protectedItem)}");
                taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Removes stored protected item rows created more than two years before date; a date one year
    /// after a row's CreatedAt keeps that row. The detail tables are not touched by this statement.
    /// </summary>
    public void ClearAzureBackupReports(DateTime date)
    {
        var minDate = date.AddYears(-2);
        // A timeout of 1000 is set on the builder for this delete, which may cover many rows.
        new SqlCommandBuilder()
            .AddParameters(new { date = minDate })
            .SetTimeout(1000)
            .GetCommand(@"

delete from AzureBackupsProtectedItems where CreatedAt<@date;
"
            ).ExecuteNonQuery(ConnectionString);
    }
}
