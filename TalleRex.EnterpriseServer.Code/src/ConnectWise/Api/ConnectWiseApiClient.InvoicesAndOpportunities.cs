/*
 * Reads and writes ConnectWise finance invoices and sales opportunities, and computes
 * business-hour times from a schedule calendar, through the generated API proxy held in
 * _connectwiseApi and the client id in _clientId. CreateInvoice posts an invoice header, then one
 * product per source item, then re-reads the invoice to compare its product total with the source
 * sum; on any failure it deletes the invoice and rethrows. Most calls block on async proxy calls
 * via Task.Run(...).Result or Wait(). Async calls are awaited directly only in GetInvoicePdf and
 * the opportunity methods. GetInvoicePdf alone uses _httpClientFactory and _memberCredentials to
 * call the PDF endpoint over raw HTTP.
 */
using ConnectWiseProxy;
using ConnectWiseProxy.GeneratedProxy;
using ConnectWiseProxy.Model;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.CompanyTeamReport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.OpportunitiesReport;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Exceptions;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using System.Text;
using ApiException = ConnectWiseProxy.GeneratedProxy.ApiException;
using Invoice = ConnectWiseProxy.GeneratedProxy.Invoice;
using InvoiceData = TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models.Invoice;
using InvoiceItem = TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models.InvoiceItem;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    /// <summary>
    /// ConnectWise api client.
    /// </summary>
    public partial class ConnectWiseApiClient
    {
        /// <summary>
        /// Get next business day start time
        /// </summary>
        private DateTimeOffset GetNextBusinessHourStart(
            DateTimeOffset currentTime,
            string timeZone,
            Calendar? calendar = null)
        {
            // Any failure, such as an unknown time zone or a calendar lookup error, is logged and
            // replaced by a fixed 08:30-next-day fallback.
            try
            {
                // Loads the default schedule calendar synchronously; passing a calendar skips this
                // lookup.
                if (calendar is null) calendar = GetScheduleDefaultCalendarAsync().GetAwaiter().GetResult();

                // ConnectWise zone names are mapped to a system time zone id; an id the system
                // does not know throws into the catch.
                var tz = TimeZoneInfo.FindSystemTimeZoneById(ConvertConnectwiseTimeZoneToCommonTimeZone(timeZone));

                // The date part of currentTime is taken in its own offset and then treated as a
                // local date in tz.
                var todayLocal1 = currentTime.Date;
                var dowToday = todayLocal1.DayOfWeek;
                if (dowToday != DayOfWeek.Saturday && dowToday != DayOfWeek.Sunday)
                {
                    var (start, _) = GetStartEndTimes(calendar, dowToday);
                    // A zero start time is treated as "no working hours that day". Today's start
                    // is returned only if it is still ahead: at 07:00 local with an 08:30 start,
                    // today 08:30 is returned; at 09:00 the search moves on to later days.
                    if (start != TimeSpan.Zero)
                    {
                        var todayStartUtc = TimeZoneInfo.ConvertTimeToUtc(
                            new DateTime(todayLocal1.Year, todayLocal1.Month, todayLocal1.Day,
                            start.Hours, start.Minutes, start.Seconds), tz);
                        var candidate = new DateTimeOffset(todayStartUtc);

                        if (currentTime < candidate)
                            return candidate;
                    }
                }

                // Scans up to seven days starting tomorrow, skipping weekends and days whose
                // calendar start is zero, and returns the first day's start converted to UTC.
                var nextMorningLocal = currentTime.AddDays(1).Date;
                for (int i = 0; i < 7; i++)
                {
                    var date = nextMorningLocal.AddDays(i);
                    var dow = date.DayOfWeek;

                    if (dow == DayOfWeek.Saturday || dow == DayOfWeek.Sunday)
                        continue;

                    var (start, _) = GetStartEndTimes(calendar, dow);
                    if (start == TimeSpan.Zero)
                        continue;

                    return new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(
                        new DateTime(date.Year, date.Month, date.Day,
                        start.Hours, start.Minutes, start.Seconds), tz));
                }

                // Reached only when none of the seven days qualifies; it defaults to 08:30
                // tomorrow in tz.
                return new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(
                    new DateTime(nextMorningLocal.Year, nextMorningLocal.Month, nextMorningLocal.Day, 8, 30, 0), tz));
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error getting next business hour start time");
                // The fallback adds 8.5 hours to the next calendar date of currentTime, with no
                // time zone conversion.
                return currentTime.AddDays(1).Date.AddHours(8.5);
            }
        }

        /// <summary>
        /// Get business hours for a specific day
        /// </summary>
        private TimeSpan GetBusinessHoursForDay(DateTime localDate, string timeZone, Calendar? calendar = null)
        {
            try
            {
                // Weekends return zero before any calendar is loaded, whatever the calendar says.
                if (localDate.DayOfWeek == DayOfWeek.Saturday ||
                    localDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    return TimeSpan.Zero;
                }

                if (calendar is null) calendar = GetScheduleDefaultCalendarAsync().GetAwaiter().GetResult();

                var (start, end) = GetStartEndTimes(calendar, localDate.DayOfWeek);
                // Both times zero means the day is closed; if only start is zero, end minus zero
                // returns the end time itself.
                if (start == TimeSpan.Zero && end == TimeSpan.Zero)
                    return TimeSpan.Zero;

                // For example, a calendar day of 08:00 to 17:00 gives 9 hours.
                return end - start;
            }
            catch (Exception ex)
            {
                // On any failure, a warning is logged and a 9-hour day is assumed.
                _taskManager.WriteWarning($"Failed to get business hours for {localDate:yyyy-MM-dd}: {ex.Message}. Using default 9 hours.");
                return TimeSpan.FromHours(9);
            }
        }

        /// <summary>
        /// Create invoice
        /// </summary>
        /// <param name="invoiceData">Invoice</param>
        /// <param name="companyId">Company id</param>
        /// <returns>Result</returns>
        public Invoice CreateInvoice(
            InvoiceData invoiceData,
            string companyId)
        {
            // The customer description for each line is the item's Name, or an empty string when
            // Name is null.
            return CreateInvoice(invoiceData, companyId, product => product.Name ?? "" );
        }
        
        /// <summary>
        /// Create invoice
        /// </summary>
        /// <param name="invoiceData">Invoice</param>
        /// <param name="companyId">Company id</param>
        /// <returns>Result</returns>
        public Invoice CreateInvoiceExt(
            InvoiceData invoiceData,
            string companyId)
        {
            // The customer description combines the item description, its start and end in general
            // date/time format, and its unit.
            return CreateInvoice(invoiceData, companyId,
                product =>
                    $"{product.Description}, Period: {product.StartDateTime:G}-{product.EndDateTime:G}, Unit: {product.Unit}");
        }

        /// <summary>
        /// Create invoice
        /// </summary>
        /// <param name="invoiceData">Invoice</param>
        /// <param name="companyId">Company id</param>
        /// <param name="getProductName">Function for getting product name</param>
        /// <returns>Result</returns>
        private Invoice CreateInvoice(
            InvoiceData invoiceData,
            string companyId,
            Func<InvoiceItem, string> getProductName)
        {
            ArgumentNullException.ThrowIfNull(invoiceData);

            // The header is posted outside the try block, so if this call fails, no invoice exists
            // to delete. The exception surfaces wrapped by Result.
            var invoice = GetInvoiceHeader(invoiceData, companyId);
            var resulInvoice = Task.Run(async () => await _connectwiseApi.PostFinanceInvoicesAsync(_clientId, invoice)).Result;

            try
            {
                // Items are posted one at a time, each linked to the new invoice by its id. Each
                // post is waited on before the next begins.
                foreach (var invoiceProductItem in invoiceData.Items)
                {
                    // Positive quantities pass unchanged; zero or negative ones get 0.001 added,
                    // so 0 becomes 0.001 and -2 becomes -1.999. Decimal price and amount are
                    // converted to double.
                    var product = new ProductItem()
                    {
                        Description = invoiceProductItem.Description,
                        CustomerDescription = getProductName?.Invoke(invoiceProductItem),
                        CatalogItem = new() { Identifier = invoiceProductItem.ConnectWiseProductId },
                        Quantity = (double)(invoiceProductItem.Quantity > 0 ? invoiceProductItem.Quantity : (invoiceProductItem.Quantity + 0.001m)),
                        PurchaseDate = invoiceData.Date,
                        BillableOption = ProductItemBillableOption.Billable,
                        Price = (double)invoiceProductItem.Price,
                        CalculatedPrice = (double)invoiceProductItem.Amount,
                        Invoice = new() { Id = resulInvoice.Id }
                    };
                    Task.Run(async () => await _connectwiseApi.PostProcurementProductsAsync(_clientId, product)).Wait();
                }

                //Check total summa of items
                var productsTotal = Task.Run(async () => await _connectwiseApi
                    .GetFinanceInvoicesByIdAsync(resulInvoice.Id, null, null, null, null, null, 0, 10, 0, _clientId)).Result.ProductTotal;

                // The invoice is re-read and its ProductTotal is compared against the sum of
                // source item Amounts. Items of 10.00 and 5.005 sum to 15.005; a ProductTotal of
                // 15.01 differs by 0.005 and passes, while 15.03 fails.
                var invoiceTotal = invoiceData.Items.Sum(x => x.Amount);

                // A missing ProductTotal is treated the same as a mismatch.
                if (!productsTotal.HasValue || Math.Abs(productsTotal.Value - (double)invoiceTotal) > 0.01)
                {
                    // The catch further down deletes the invoice, once.
                    throw new BasePanelException($"Source Invoice summa is not equal to Result Invoices summa. " +
                                                     $"Result Invoice summa: {productsTotal}, Source Invoice summa: {invoiceTotal}");
                }
            }
            catch (Exception)
            {
                // A failed item post, the re-read or the total mismatch all remove the partly
                // built invoice, then rethrow the same exception.
                DeleteInvoice(resulInvoice.Id);
                throw;
            }

            return resulInvoice;
        }

        /// <summary>
        /// Delete invoice
        /// </summary>
        /// <param name="invoiceId">Invoice id</param>
        public void DeleteInvoice(int invoiceId)
        {
            Task.Run(async () => await _connectwiseApi.DeleteFinanceInvoicesByIdAsync(invoiceId, _clientId)).Wait();
        }

        /// <summary>
        /// Get invoice header
        /// </summary>
        /// <param name="invoiceData">Invoice data</param>
        /// <param name="companyId">Company id</param>
        /// <returns>Result</returns>
        private static Invoice GetInvoiceHeader(InvoiceData invoiceData, string companyId)
        {
            // Company and bill-to company are both companyId. The type is fixed to Miscellaneous,
            // the status is set by the name "New", and the invoice is added to the batch email
            // list.
            var result = new Invoice()
            {
                Company = new() { Identifier = companyId },
                BillToCompany = new() { Identifier = companyId },
                Type = InvoiceType.Miscellaneous,
                Currency = new() { CurrencyCode = invoiceData.Currency },
                Status = new() { Name = "New" },
                Date = invoiceData.Date,
                CustomerPO = invoiceData.CustomerPo,
                InternalNotes = invoiceData.InvoiceMessage,
                AddToBatchEmailList = true,
                Reference = invoiceData.BillingPeriod != null ? invoiceData.BillingPeriod.Split(' ')[0] + " Azure Consumption" :
                "Billing period: " + string.Join("; ", invoiceData.Items.Select(i => i.DateStr).Distinct())
            };

            // A due date is set only for non-Azure invoices with a positive PreBillDays, as Date
            // plus that many days; otherwise it stays unset.
            if (!invoiceData.IsAzureInvoice && invoiceData.PreBillDays > 0)
            {
                result.DueDate = invoiceData.Date.AddDays(invoiceData.PreBillDays);
            }

            return result;
        }

        /// <summary>
        /// Get invoice by id
        /// </summary>
        /// <param name="invoiceId">Invoice id</param>
        /// <returns>Result</returns>
        public Invoice GetInvoice(int invoiceId)
        {
            // Blocks the caller until the proxy returns the invoice.
            return Task.Run(async () => await _connectwiseApi.GetFinanceInvoicesByIdAsync(invoiceId, null, null, null, null, null, 0, 10, 0, _clientId)).Result;
        }

        /// <summary>
        /// Get invoice pdf by invoice id
        /// </summary>
        /// <param name="invoiceId">Invoice id</param>
        /// <returns>Result</returns>
        public async Task<byte[]> GetInvoicePdf(string invoiceId)
        {
            // The factory is set only by one constructor of this class; without it, the PDF
            // endpoint cannot be called.
            if (_httpClientFactory is null)
            {
                throw new BasePanelException("HttpClientFactory is not initialized. Use other constructor of ConnectWiseApiClient class");
            }

            // Headers are added to this freshly created client only, so they do not carry over to
            // other clients.
            var webClient = _httpClientFactory.CreateClient();

            try
            {
                // The Basic credentials are "CompanyId+PublicKey:PrivateKey", UTF-8 encoded and
                // base64-encoded, sent alongside a clientId header.
                webClient.DefaultRequestHeaders.Add("Authorization",
                    "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_memberCredentials.CompanyId}+{_memberCredentials.PublicKey}:{_memberCredentials.PrivateKey}")));

                webClient.DefaultRequestHeaders.Add("clientId", _clientId);

                // Returns the response body as bytes without inspecting the status code.
                var result = await webClient.GetAsync($"{_apiUrl}/finance/invoices/{invoiceId}/pdf");

                return await result.Content.ReadAsByteArrayAsync();
            }
            finally
            {
                // The client is disposed whether the request succeeds or throws.
                if (webClient != null)
                    webClient.Dispose();
            }
        }

        /// <summary>
        /// Get invoice info by invoice id
        /// </summary>
        /// <param name="invoiceId">Invoice id</param>
        /// <returns>Result</returns>
        public InvoiceInfo GetInvoiceInfo(int invoiceId)
        {
            // Blocks the caller until the invoice info is returned.
            return Task.Run(async () =>
                    await _connectwiseApi.GetFinanceInfoInvoiceByIdAsync(invoiceId, null, null, null, null, null, 0, 10, 0, _clientId))
                .Result;
        }

        /// <summary>
        /// Create opportunity
        /// </summary>
        public async Task<int> CreateOpportunityAsync(CreateOpportunityOptions createOpportunityOptions, string companyId)
        {
            
            // Status and priority are fixed ids. Type is sent only when given. ExpectedCloseDate
            // is set to 30 minutes from now in UTC, independent of the CloseDate taken from the
            // options.
            var request = new Opportunity()
            {
                Name = createOpportunityOptions.Name,
                Source = createOpportunityOptions.Source,
                CloseDate = createOpportunityOptions.CloseDate,
                Type = createOpportunityOptions.Type is not null ? new() { Name = createOpportunityOptions.Type } : null,
                Stage = new() { Name = createOpportunityOptions.Stage },
                Company = new() { Identifier = companyId },
                ExpectedCloseDate = DateTimeOffset.UtcNow.AddMinutes(30),
                IsDynamic = false,
                Status = new() { Id = 3006 },
                Priority = new() { Id = 1001 }
            };
            var result = await _connectwiseApi.PostSalesOpportunitiesAsync(_clientId, request);
            // Returns the id ConnectWise assigned to the new opportunity.
            return result.Id;
        }

        /// <summary>
        /// Delete opportunity
        /// </summary>
        public void DeleteOpportunity(int opportunityId)
        {
            // Blocks until the delete completes; failures surface wrapped by Wait.
            Task.Run(async () => await _connectwiseApi
                .DeleteSalesOpportunitiesByIdAsync(opportunityId, _clientId)).Wait();
        }


        /// <summary>
        /// Get opportunity by id
        /// </summary>
        public async Task<OpportunitiesReport> GetOpportunityAsync(
            int opportunityId)
        {
            var opportunity = await _connectwiseApi.GetSalesOpportunitiesByIdAsync(opportunityId, null, null, null, null, null, 0, 10, 0, _clientId);
            return ToOpportunitiesReport(opportunity);
        }

        /// <summary>
        /// Try get opportunity by id
        /// </summary>
        public async Task<OpportunitiesReport?> TryGetOpportunityAsync(
            int opportunityId)
        {
            try
            {
                // Only a 404 from the proxy is turned into null; every other error propagates to
                // the caller.
                return await GetOpportunityAsync(opportunityId);
            }
            catch (ApiException e) when (e.StatusCode == 404)
            {
                return null;
            }
        }

        /// <summary>
        /// Convert opportunity to opportunities report
        /// </summary>
        private static OpportunitiesReport ToOpportunitiesReport(Opportunity opportunity)
        {
            // Nested references are read null-safely, so missing ones become null names. The
            // report's CloseDate comes from ExpectedCloseDate, not from CloseDate.
            return new OpportunitiesReport()
            {
                Company = opportunity.Company?.Name,
                Notes = opportunity.Notes,
                PrimarySalesRep = opportunity.PrimarySalesRep?.Name,
                Name = opportunity.Name,
                Probability = opportunity.Probability?.Name,
                Source = opportunity.Source,
                Stage = opportunity.Stage?.Name,
                Status = opportunity.Status?.Name,
                Type = opportunity.Type?.Name,
                CloseDate = opportunity.ExpectedCloseDate
            };
        }

        /// <summary>
        /// Get a page of companies
        /// </summary>
        private async Task<ICollection<ConnectWiseProxy.GeneratedProxy.Company>> GetCompaniesPageAsync(int page, int pageSize)
        {
            // Passes empty strings for the five string arguments and null for the one after
            // pageSize, together with the requested page and pageSize.
            return await _connectwiseApi.GetCompanyCompaniesAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId);
        }
    }
}
