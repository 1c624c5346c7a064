namespace TalleRex.EnterpriseServer {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.EnterpriseServer.Base.Ecommerce;
    using TalleRex.Providers.Ecommerce;
    
    /// <remarks />
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [SecurityPolicy("ServerPolicy")]
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="esEcommerceSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    public partial class esEcommerce : ServiceProxy, IesEcommerceContract {
        
        /// <remarks />
        public async System.Threading.Tasks.Task<DataTable> GetTransactionsRowAsync(int userId, int transactionId) {
            object[] results = await this.InvokeTaskAsync("GetTransactionsRow", new object[] {
                        userId,
                        transactionId});
            return ((DataTable)(results[0]));
        }
        
        /// <remarks />
        public async System.Threading.Tasks.Task<TransactionDetails> GetEcTransactionDetailsAsync(int userId, string id) {
            object[] results = await this.InvokeTaskAsync("GetEcTransactionDetails", new object[] {
                        userId,
                        id});
            return ((TransactionDetails)(results[0]));
        }

        /// <remarks />
        public async System.Threading.Tasks.Task<int> AddFileAsync(BrilalinFileInfo file) {
            object[] results = await this.InvokeTaskAsync("AddFile", new object[] {
                        file});
            return ((int)(results[0]));
        }
        
        /// <remarks />
        public async System.Threading.Tasks.Task<BrilalinFileInfo> GetFileAsync(int id) {
            object[] results = await this.InvokeTaskAsync("GetFile", new object[] {
                        id});
            return ((BrilalinFileInfo)(results[0]));
        }
        
        /// <remarks />
        public async System.Threading.Tasks.Task<string> GetFileNameAsync(int id) {
            object[] results = await this.InvokeTaskAsync("GetFileName", new object[] {
                        id});
            return ((string)(results[0]));
        }
        
        /// <remarks />
        public async System.Threading.Tasks.Task<BrilalinFileInfo> GetFileNameSizeAsync(int id) {
            object[] results = await this.InvokeTaskAsync("GetFileNameSize", new object[] {
                        id});
            return ((BrilalinFileInfo)(results[0]));
        }

        /// <remarks />
        public async System.Threading.Tasks.Task<decimal> GetCurrentBalanceForUserAsync(int userId) {
            object[] results = await this.InvokeTaskAsync("GetCurrentBalanceForUser", new object[] {
                        userId});
            return ((decimal)(results[0]));
        }
        
        /// <remarks />
        public async System.Threading.Tasks.Task<BalanceReportItem[]> GetBalanceReportAsync() {
            object[] results = await this.InvokeTaskAsync("GetBalanceReport", new object[0]);
            return ((BalanceReportItem[])(results[0]));
        }
        
        /// <remarks />
        public async System.Threading.Tasks.Task<EcInvoice[]> GetPastDueInvoicesAsync(int daysPastDue) {
            object[] results = await this.InvokeTaskAsync("GetPastDueInvoices", new object[] {
                        daysPastDue});
            return ((EcInvoice[])(results[0]));
        }

        /// <remarks />
        public async System.Threading.Tasks.Task<byte[]> GetInvoicePdfAsync(int invoiceId, int userId) {
            object[] results = await this.InvokeTaskAsync("GetInvoicePdf", new object[] {
                        invoiceId,
                        userId});
            return ((byte[])(results[0]));
        }
        
        /// <remarks />
        public async System.Threading.Tasks.Task<byte[]> GetAccountStatementPdfAsync(int userId, int subscriptionId) {
            object[] results = await this.InvokeTaskAsync("GetAccountStatementPdf", new object[] {
                        userId,
                        subscriptionId});
            return ((byte[])(results[0]));
        }
        
        /// <remarks />
        public async System.Threading.Tasks.Task<byte[]> GetPaymentReceiptPdfAsync(int transactionId, int userId) {
            object[] results = await this.InvokeTaskAsync("GetPaymentReceiptPdf", new object[] {
                        transactionId,
                        userId});
            return ((byte[])(results[0]));
        }

        /// <remarks />
        public async System.Threading.Tasks.Task<bool> IsTaxJarEnabledAsync() {
            object[] results = await this.InvokeTaskAsync("IsTaxJarEnabled", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <remarks />
        public async System.Threading.Tasks.Task<bool> CanTaxJarConnectionWorkAsync(string apiToken, TaxJarAddress address) {
            object[] results = await this.InvokeTaskAsync("CanTaxJarConnectionWork", new object[] {
                        apiToken,
                        address});
            return ((bool)(results[0]));
        }
    }
}
