/*
 * Provides asynchronous client calls for remote ecommerce operations: subscription quantity
 * checks, transaction listings, stored files, balances, invoice and receipt PDFs, TaxJar settings
 * and categories, nexus addresses and overridden prices. Each method follows the same path. It
 * packs its arguments into an object array in declared order and passes that array, with the
 * operation name, to the inherited InvokeTaskAsync. It then casts the result to Task<object[]>,
 * awaits it and, when the method returns a value, casts the first element to the declared type.
 * The methods keep no state of their own and need no call order among themselves.
 */
namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Data;


    public partial class esEcommerce : TalleRex.Core.Web.ServiceProxy, IesEcommerceContract {
        
        /// <summary>
        /// The debugger steps over this method instead of into it. Every method below carries the
        /// same attribute, so stepping through a call passes over these methods rather than
        /// stopping in them.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> AllowChangeQuantityAsync(int userId, int subscriptionId) {
            // The cast to Task<object[]> happens before the await, so a task of any other type
            // would throw InvalidCastException at once. The argument array is positional, so
            // swapping userId and subscriptionId would send each value in the other's place.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("AllowChangeQuantity", new object[] {
                        userId,
                        subscriptionId})));
            // results[0] holds the single return value. Unboxing it to bool throws
            // NullReferenceException if it is null, and InvalidCastException if it holds any other
            // boxed type.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// subscriptionId is nullable and marked IsNullable, so XmlSerializer writes a null as an
        /// element flagged xsi:nil instead of leaving the element out.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetTransactionsDataSourceAsync(int userId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices) {
            // sortColumn is passed through as a plain string. startRow and maximumRows go after
            // it, and openInvoices goes last, in the same order as the parameter list.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetTransactionsDataSource", new object[] {
                        userId,
                        subscriptionId,
                        sortColumn,
                        startRow,
                        maximumRows,
                        openInvoices})));
            // The DataTable cast accepts null, so an empty reply reaches the caller as null rather
            // than as an exception.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <summary>
        /// Takes the same filters as GetTransactionsDataSourceAsync, without sorting and paging.
        /// With a count of 45 and maximumRows of 20, for example, the rows need three page
        /// requests.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> GetTransactionsDataSourceCountAsync(int userId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> subscriptionId, bool openInvoices) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetTransactionsDataSourceCount", new object[] {
                        userId,
                        subscriptionId,
                        openInvoices})));
            // Unboxing needs an exact boxed int. A boxed long or short throws InvalidCastException
            // instead of converting.
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetTransactionsRowAsync(int userId, int transactionId) {
            // Sends userId and transactionId in that order, and the single result is read as a
            // DataTable.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetTransactionsRow", new object[] {
                        userId,
                        transactionId})));
            return ((System.Data.DataTable)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Ecommerce.TransactionDetails> GetEcTransactionDetailsAsync(int userId, string id) {
            // Unlike the other lookups here, this one identifies the transaction by a string id,
            // not an int.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetEcTransactionDetails", new object[] {
                        userId,
                        id})));
            return ((TalleRex.Providers.Ecommerce.TransactionDetails)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> AddFileAsync(TalleRex.EnterpriseServer.Base.Ecommerce.BrilalinFileInfo file) {
            // The whole file info object is sent as the only element of the array.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("AddFile", new object[] {
                        file})));
            // Whatever int the operation returns is read from results[0] and unboxed, under the
            // same exact-type rule as above.
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.BrilalinFileInfo> GetFileAsync(int id) {
            // GetFileAsync, GetFileNameAsync and GetFileNameSizeAsync all take the same int id but
            // call different operations. Two of them return the file info type and one returns a
            // string.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetFile", new object[] {
                        id})));
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.BrilalinFileInfo)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<string> GetFileNameAsync(int id) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetFileName", new object[] {
                        id})));
            // Casting to string accepts null, so a missing name comes back as null.
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.BrilalinFileInfo> GetFileNameSizeAsync(int id) {
            // Returns the same file info type as GetFileAsync, but through its own remote
            // operation.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetFileNameSize", new object[] {
                        id})));
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.BrilalinFileInfo)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<decimal> GetCurrentBalanceForUserAsync(int userId) {
            // The balance comes back as a boxed decimal. Unboxing it to double or float directly
            // would fail, so it is cast to decimal.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetCurrentBalanceForUser", new object[] {
                        userId})));
            return ((decimal)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.BalanceReportItem[]> GetBalanceReportAsync() {
            // The operation takes no arguments, so an empty array is sent rather than null.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetBalanceReport", new object[0])));
            // The array cast passes null through, so callers must allow for a null report as well
            // as an empty one.
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.BalanceReportItem[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.EcInvoice[]> GetPastDueInvoicesAsync(int daysPastDue) {
            // daysPastDue is forwarded unchanged as the only argument.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetPastDueInvoices", new object[] {
                        daysPastDue})));
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.EcInvoice[])(results[0]));
        }
        
        /// <summary>
        /// The return attribute marks the byte array as base64Binary, so it travels as base64 text
        /// in XML and reaches results[0] as raw bytes.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public async System.Threading.Tasks.Task<byte[]> GetInvoicePdfAsync(int invoiceId, int userId) {
            // invoiceId comes before userId here, while GetAccountStatementPdfAsync puts userId
            // first. Each array follows its own method's parameter order.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetInvoicePdf", new object[] {
                        invoiceId,
                        userId})));
            return ((byte[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public async System.Threading.Tasks.Task<byte[]> GetAccountStatementPdfAsync(int userId, int subscriptionId) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetAccountStatementPdf", new object[] {
                        userId,
                        subscriptionId})));
            return ((byte[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public async System.Threading.Tasks.Task<byte[]> GetPaymentReceiptPdfAsync(int transactionId, int userId) {
            // As with invoices, the document id comes first and userId second.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetPaymentReceiptPdf", new object[] {
                        transactionId,
                        userId})));
            return ((byte[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> IsTaxJarEnabledAsync() {
            // Sends an empty argument array and unboxes a bool from the reply.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("IsTaxJarEnabled", new object[0])));
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> VerifyTaxJarSettingsAsync(string apiToken, TalleRex.Providers.Ecommerce.TaxJarAddress address) {
            // The API token and address go in one request, and the outcome is a single bool.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("VerifyTaxJarSettings", new object[] {
                        apiToken,
                        address})));
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Ecommerce.TaxJarAddress> VerifyTaxJarAddressAsync(int userId, TalleRex.Providers.Ecommerce.TaxJarAddress address) {
            // Returns an address object rather than a bool, read from results[0].
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("VerifyTaxJarAddress", new object[] {
                        userId,
                        address})));
            return ((TalleRex.Providers.Ecommerce.TaxJarAddress)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Ecommerce.TaxJarCategory[]> GetTaxJarCategoriesAsync(int userId) {
            // The categories are looked up for the given userId and arrive as an array, which may
            // be null.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetTaxJarCategories", new object[] {
                        userId})));
            return ((TalleRex.Providers.Ecommerce.TaxJarCategory[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> GetPackageAddonPrivateDomainsQuantityAsync(int packageAddonId) {
            // The quantity is unboxed as an int from the first result element.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetPackageAddonPrivateDomainsQuantity", new object[] {
                        packageAddonId})));
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task CreateEcNexusAddressAsync(TalleRex.Providers.Ecommerce.TaxJarAddress address) {
            // The result array is discarded because the method returns nothing. Awaiting still
            // passes any exception from the task on to the caller.
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("CreateEcNexusAddress", new object[] {
                        address})));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateEcNexusAddressAsync(TalleRex.Providers.Ecommerce.TaxJarAddress address) {
            // Update sends the whole address object, as create does.
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("UpdateEcNexusAddress", new object[] {
                        address})));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteEcNexusAddressAsync(int id) {
            // Only the int id is sent, and the reply is awaited and ignored.
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("DeleteEcNexusAddress", new object[] {
                        id})));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Ecommerce.TaxJarAddress[]> GetEcNexusAddressesAsync() {
            // Takes no arguments, so it sends an empty array and casts the first element to an
            // address array.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetEcNexusAddresses", new object[0])));
            return ((TalleRex.Providers.Ecommerce.TaxJarAddress[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Ecommerce.TaxJarAddress> GetEcNexusAddressAsync(int id) {
            // A single address is fetched by int id. The cast passes null through.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetEcNexusAddress", new object[] {
                        id})));
            return ((TalleRex.Providers.Ecommerce.TaxJarAddress)(results[0]));
        }
        
        /// <summary>
        /// IsNullable on the return lets a nil element come back as a null value.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public async System.Threading.Tasks.Task<System.Nullable<decimal>> GetOverriddenPriceValueAsync(int userId, int subscriptionId, TalleRex.EnterpriseServer.Base.Ecommerce.ProductPriceValueType valueType) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetOverriddenPriceValue", new object[] {
                        userId,
                        subscriptionId,
                        valueType})));
            // Casting null to Nullable<decimal> gives a value with no HasValue instead of
            // throwing. A boxed 12.50m, for example, gives 12.50, so callers must check HasValue.
            return ((System.Nullable<decimal>)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.ProductOverriddenPrice> GetOverriddenPriceAsync(int userId, int subscriptionId) {
            // Returns the whole overridden price object, where GetOverriddenPriceValueAsync
            // returns one nullable value selected by valueType.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetOverriddenPrice", new object[] {
                        userId,
                        subscriptionId})));
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.ProductOverriddenPrice)(results[0]));
        }
        
        /// <summary>
        /// price is nullable and marked IsNullable, so a null is sent as an xsi:nil element rather
        /// than being dropped.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetOverriddenPriceValueAsync(int userId, int subscriptionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<decimal> price, TalleRex.EnterpriseServer.Base.Ecommerce.ProductPriceValueType valueType) {
            // Four positional arguments are sent, with price third and valueType last.
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("SetOverriddenPriceValue", new object[] {
                        userId,
                        subscriptionId,
                        price,
                        valueType})));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> AllowChangeOverriddenPriceAsync() {
            // The operation takes no arguments, so an empty array is sent and a bool is unboxed
            // from the reply.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("AllowChangeOverriddenPrice", new object[0])));
            return ((bool)(results[0]));
        }
    }
}
