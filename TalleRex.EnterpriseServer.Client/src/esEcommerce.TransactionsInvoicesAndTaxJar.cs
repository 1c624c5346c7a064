namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Data;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esEcommerceSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class esEcommerce : TalleRex.Core.Web.ServiceProxy, IesEcommerceContract {
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/NewSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void NewSubscription(int userId, int planId, int priceId, TalleRex.EnterpriseServer.Base.Ecommerce.ProductOverriddenPrice overriddenPrice, System.Nullable<int> paymentProfileId, System.DateTime nextBillingAt, int packageId, TalleRex.EnterpriseServer.Base.Ecommerce.EcAddonInfo[] addons, System.Nullable<int> subscriptionId, TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address) {
            this.Invoke("NewSubscription", new object[] {
                        userId,
                        planId,
                        priceId,
                        overriddenPrice,
                        paymentProfileId,
                        nextBillingAt,
                        packageId,
                        addons,
                        subscriptionId,
                        address});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSubscriptionNotPaidInvoices", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId) {
            object[] results = this.Invoke("GetSubscriptionNotPaidInvoices", new object[] {
                        userId,
                        subscriptionId});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.EcInvoiceExtended[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSubscriptionBriefInfo", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo GetSubscriptionBriefInfo(int userid, int subscriptionId) {
            object[] results = this.Invoke("GetSubscriptionBriefInfo", new object[] {
                        userid,
                        subscriptionId});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSubscriptionsBriefInfo", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo GetSubscriptionsBriefInfo(int userid) {
            object[] results = this.Invoke("GetSubscriptionsBriefInfo", new object[] {
                        userid});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AllowChangeQuantity", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AllowChangeQuantity(int userId, int subscriptionId) {
            object[] results = this.Invoke("AllowChangeQuantity", new object[] {
                        userId,
                        subscriptionId});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetTransactionsDataSource", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetTransactionsDataSource(int userId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices) {
            object[] results = this.Invoke("GetTransactionsDataSource", new object[] {
                        userId,
                        subscriptionId,
                        sortColumn,
                        startRow,
                        maximumRows,
                        openInvoices});
            return ((System.Data.DataTable)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetTransactionsDataSourceCount", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetTransactionsDataSourceCount(int userId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> subscriptionId, bool openInvoices) {
            object[] results = this.Invoke("GetTransactionsDataSourceCount", new object[] {
                        userId,
                        subscriptionId,
                        openInvoices});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetTransactionsRow", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetTransactionsRow(int userId, int transactionId) {
            object[] results = this.Invoke("GetTransactionsRow", new object[] {
                        userId,
                        transactionId});
            return ((System.Data.DataTable)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcTransactionDetails", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Ecommerce.TransactionDetails GetEcTransactionDetails(int userId, string id) {
            object[] results = this.Invoke("GetEcTransactionDetails", new object[] {
                        userId,
                        id});
            return ((TalleRex.Providers.Ecommerce.TransactionDetails)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddFile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddFile(TalleRex.EnterpriseServer.Base.Ecommerce.BrilalinFileInfo file) {
            object[] results = this.Invoke("AddFile", new object[] {
                        file});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetFile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.BrilalinFileInfo GetFile(int id) {
            object[] results = this.Invoke("GetFile", new object[] {
                        id});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.BrilalinFileInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetFileName", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetFileName(int id) {
            object[] results = this.Invoke("GetFileName", new object[] {
                        id});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetFileNameSize", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.BrilalinFileInfo GetFileNameSize(int id) {
            object[] results = this.Invoke("GetFileNameSize", new object[] {
                        id});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.BrilalinFileInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetCurrentBalanceForUser", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public decimal GetCurrentBalanceForUser(int userId) {
            object[] results = this.Invoke("GetCurrentBalanceForUser", new object[] {
                        userId});
            return ((decimal)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBalanceReport", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.BalanceReportItem[] GetBalanceReport() {
            object[] results = this.Invoke("GetBalanceReport", new object[0]);
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.BalanceReportItem[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPastDueInvoices", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.EcInvoice[] GetPastDueInvoices(int daysPastDue) {
            object[] results = this.Invoke("GetPastDueInvoices", new object[] {
                        daysPastDue});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.EcInvoice[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetInvoicePdf", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetInvoicePdf(int invoiceId, int userId) {
            object[] results = this.Invoke("GetInvoicePdf", new object[] {
                        invoiceId,
                        userId});
            return ((byte[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAccountStatementPdf", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetAccountStatementPdf(int userId, int subscriptionId) {
            object[] results = this.Invoke("GetAccountStatementPdf", new object[] {
                        userId,
                        subscriptionId});
            return ((byte[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPaymentReceiptPdf", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetPaymentReceiptPdf(int transactionId, int userId) {
            object[] results = this.Invoke("GetPaymentReceiptPdf", new object[] {
                        transactionId,
                        userId});
            return ((byte[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsTaxJarEnabled", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsTaxJarEnabled() {
            object[] results = this.Invoke("IsTaxJarEnabled", new object[0]);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/VerifyTaxJarSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool VerifyTaxJarSettings(string apiToken, TalleRex.Providers.Ecommerce.TaxJarAddress address) {
            object[] results = this.Invoke("VerifyTaxJarSettings", new object[] {
                        apiToken,
                        address});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/VerifyTaxJarAddress", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Ecommerce.TaxJarAddress VerifyTaxJarAddress(int userId, TalleRex.Providers.Ecommerce.TaxJarAddress address) {
            object[] results = this.Invoke("VerifyTaxJarAddress", new object[] {
                        userId,
                        address});
            return ((TalleRex.Providers.Ecommerce.TaxJarAddress)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetTaxJarCategories", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Ecommerce.TaxJarCategory[] GetTaxJarCategories(int userId) {
            object[] results = this.Invoke("GetTaxJarCategories", new object[] {
                        userId});
            return ((TalleRex.Providers.Ecommerce.TaxJarCategory[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPackageAddonPrivateDomainsQuantity", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId) {
            object[] results = this.Invoke("GetPackageAddonPrivateDomainsQuantity", new object[] {
                        packageAddonId});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateEcNexusAddress", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateEcNexusAddress(TalleRex.Providers.Ecommerce.TaxJarAddress address) {
            this.Invoke("CreateEcNexusAddress", new object[] {
                        address});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateEcNexusAddress", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateEcNexusAddress(TalleRex.Providers.Ecommerce.TaxJarAddress address) {
            this.Invoke("UpdateEcNexusAddress", new object[] {
                        address});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteEcNexusAddress", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteEcNexusAddress(int id) {
            this.Invoke("DeleteEcNexusAddress", new object[] {
                        id});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcNexusAddresses", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Ecommerce.TaxJarAddress[] GetEcNexusAddresses() {
            object[] results = this.Invoke("GetEcNexusAddresses", new object[0]);
            return ((TalleRex.Providers.Ecommerce.TaxJarAddress[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcNexusAddress", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Ecommerce.TaxJarAddress GetEcNexusAddress(int id) {
            object[] results = this.Invoke("GetEcNexusAddress", new object[] {
                        id});
            return ((TalleRex.Providers.Ecommerce.TaxJarAddress)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOverriddenPriceValue", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<decimal> GetOverriddenPriceValue(int userId, int subscriptionId, TalleRex.EnterpriseServer.Base.Ecommerce.ProductPriceValueType valueType) {
            object[] results = this.Invoke("GetOverriddenPriceValue", new object[] {
                        userId,
                        subscriptionId,
                        valueType});
            return ((System.Nullable<decimal>)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOverriddenPrice", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId) {
            object[] results = this.Invoke("GetOverriddenPrice", new object[] {
                        userId,
                        subscriptionId});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.ProductOverriddenPrice)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetOverriddenPriceValue", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetOverriddenPriceValue(int userId, int subscriptionId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<decimal> price, TalleRex.EnterpriseServer.Base.Ecommerce.ProductPriceValueType valueType) {
            this.Invoke("SetOverriddenPriceValue", new object[] {
                        userId,
                        subscriptionId,
                        price,
                        valueType});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AllowChangeOverriddenPrice", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AllowChangeOverriddenPrice() {
            object[] results = this.Invoke("AllowChangeOverriddenPrice", new object[0]);
            return ((bool)(results[0]));
        }
        
        public async Task<bool> EcServiceExistsAsync() {
            return await System.Threading.Tasks.Task<bool>.Factory.FromAsync(this.BeginEcServiceExists, this.EndEcServiceExists, null);
        }
        
        public async Task<bool> VerifySettingsAsync(string apiLoginId, string apiTransactionKey, string environment) {
            return await System.Threading.Tasks.Task<bool>.Factory.FromAsync(this.BeginVerifySettings, this.EndVerifySettings, apiLoginId, apiTransactionKey, environment, null);
        }
        
        public async Task<bool> IsEcommerceOwnerAsync(int userId) {
            return await System.Threading.Tasks.Task<bool>.Factory.FromAsync(this.BeginIsEcommerceOwner, this.EndIsEcommerceOwner, userId, null);
        }
        
        public async Task<int[]> GetHostingPlanIdsWithEnabledBooleanQuotaAsync(string quotaName) {
            return await System.Threading.Tasks.Task<int[]>.Factory.FromAsync(this.BeginGetHostingPlanIdsWithEnabledBooleanQuota, this.EndGetHostingPlanIdsWithEnabledBooleanQuota, quotaName, null);
        }
        
        public async Task CreateCustomerProfileAsync(TalleRex.Providers.Ecommerce.CustomerProfile customerProfile, string existingId) {
            await System.Threading.Tasks.Task.Factory.FromAsync(this.BeginCreateCustomerProfile, this.EndCreateCustomerProfile, customerProfile, existingId, null);
        }
    }
}
