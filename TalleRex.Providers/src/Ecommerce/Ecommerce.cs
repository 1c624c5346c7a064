namespace TalleRex.Providers.Ecommerce {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.Core;
    using System.Threading.Tasks;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="EcommerceSoap", Namespace="http://elvilio/TalleRex/server/")]
    [SecurityPolicy("ServerPolicy")]
    [System.ComponentModel.ToolboxItem(false)]
    public class Ecommerce : HostingServiceProviderWebServiceProxy, IEcommerceContract {
        
        public Ecommerce() {
            this.Url = "http://localhost/Ecommerce.asmx";
            this.Configure(null);
        }
        public Ecommerce(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/Ecommerce.asmx";
            this.Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/VerifySettings", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment) {
            object[] results = this.Invoke("VerifySettings", new object[] {
                        apiLoginId,
                        apiTransactionKey,
                        environment});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateCustomerProfile", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateCustomerProfile(CustomerProfile customerProfile) {
            object[] results = this.Invoke("CreateCustomerProfile", new object[] {
                        customerProfile});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateCustomerProfile", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateCustomerProfile(CustomerProfile customerProfile) {
            this.Invoke("UpdateCustomerProfile", new object[] {
                        customerProfile});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteCustomerProfile", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteCustomerProfile(string id) {
            this.Invoke("DeleteCustomerProfile", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetCustomerProfiles", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerProfile[] GetCustomerProfiles(string[] excludeIds) {
            object[] results = this.Invoke("GetCustomerProfiles", new object[] {
                        excludeIds});
            return ((CustomerProfile[])(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetCustomerProfile", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerProfile GetCustomerProfile(string id) {
            object[] results = this.Invoke("GetCustomerProfile", new object[] {
                        id});
            return ((CustomerProfile)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteCustomerPaymentProfile", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteCustomerPaymentProfile(string customerProfileId, string customerPaymentProfileId) {
            this.Invoke("DeleteCustomerPaymentProfile", new object[] {
                        customerProfileId,
                        customerPaymentProfileId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateCustomerPaymentProfile", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile) {
            this.Invoke("UpdateCustomerPaymentProfile", new object[] {
                        customerProfileId,
                        paymentProfile});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateCustomerPaymentProfile", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile) {
            object[] results = this.Invoke("CreateCustomerPaymentProfile", new object[] {
                        customerProfileId,
                        paymentProfile});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateTransaction", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateTransaction(string customerProfileId, Transaction transaction) {
            object[] results = this.Invoke("CreateTransaction", new object[] {
                        customerProfileId,
                        transaction});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetTransactionDetails", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TransactionDetails GetTransactionDetails(string id) {
            object[] results = this.Invoke("GetTransactionDetails", new object[] {
                        id});
            return ((TransactionDetails)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/VerifyTaxJarSettings", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address) {
            object[] results = this.Invoke("VerifyTaxJarSettings", new object[] {
                        apiToken,
                        address});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/VerifyTaxJarAddress", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TaxJarAddress VerifyTaxJarAddress(TaxJarAddress address) {
            object[] results = this.Invoke("VerifyTaxJarAddress", new object[] {
                        address});
            return ((TaxJarAddress)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetTaxForOrder", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TaxJarOrderPrice GetTaxForOrder(TaxJarLineItem[] taxItems, TaxJarAddress customerAddress, TaxJarAddress[] nexusAddresses) {
            object[] results = this.Invoke("GetTaxForOrder", new object[] {
                        taxItems,
                        customerAddress,
                        nexusAddresses});
            return ((TaxJarOrderPrice)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetTaxJarCategories", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TaxJarCategory[] GetTaxJarCategories() {
            object[] results = this.Invoke("GetTaxJarCategories", new object[0]);
            return ((TaxJarCategory[])(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateTaxJarOrderTransaction", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateTaxJarOrderTransaction(int invoiceId, System.DateTime invoiceDate, TaxJarAddress customerAddress, TaxJarLineItem[] taxItems, decimal taxesAmount) {
            this.Invoke("CreateTaxJarOrderTransaction", new object[] {
                        invoiceId,
                        invoiceDate,
                        customerAddress,
                        taxItems,
                        taxesAmount});
        }
        
        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<bool> VerifySettingsAsync(string apiLoginId, string apiTransactionKey, string environment) {
            object[] results = await this.InvokeTaskAsync("VerifySettings", new object[] {
                        apiLoginId,
                        apiTransactionKey,
                        environment});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<string> CreateCustomerProfileAsync(CustomerProfile customerProfile) {
            object[] results = await this.InvokeTaskAsync("CreateCustomerProfile", new object[] {
                        customerProfile});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task UpdateCustomerProfileAsync(CustomerProfile customerProfile) {
            await this.InvokeTaskAsync("UpdateCustomerProfile", new object[] {
                        customerProfile});
        }
        
        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task DeleteCustomerProfileAsync(string id) {
            await this.InvokeTaskAsync("DeleteCustomerProfile", new object[] {
                        id});
        }
        
        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<CustomerProfile[]> GetCustomerProfilesAsync(string[] excludeIds) {
            object[] results = await this.InvokeTaskAsync("GetCustomerProfiles", new object[] {
                        excludeIds});
            return ((CustomerProfile[])(results[0]));
        }

        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<CustomerProfile> GetCustomerProfileAsync(string id) {
            object[] results = await this.InvokeTaskAsync("GetCustomerProfile", new object[] {
                        id});
            return ((CustomerProfile)(results[0]));
        }

        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task DeleteCustomerPaymentProfileAsync(string customerProfileId, string customerPaymentProfileId) {
            await this.InvokeTaskAsync("DeleteCustomerPaymentProfile", new object[] {
                        customerProfileId,
                        customerPaymentProfileId});
        }
        
        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task UpdateCustomerPaymentProfileAsync(string customerProfileId, CustomerPaymentProfile paymentProfile) {
            await this.InvokeTaskAsync("UpdateCustomerPaymentProfile", new object[] {
                        customerProfileId,
                        paymentProfile});
        }
        
        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<string> CreateCustomerPaymentProfileAsync(string customerProfileId, CustomerPaymentProfile paymentProfile) {
            object[] results = await this.InvokeTaskAsync("CreateCustomerPaymentProfile", new object[] {
                        customerProfileId,
                        paymentProfile});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<string> CreateTransactionAsync(string customerProfileId, Transaction transaction) {
            object[] results = await this.InvokeTaskAsync("CreateTransaction", new object[] {
                        customerProfileId,
                        transaction});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<TransactionDetails> GetTransactionDetailsAsync(string id) {
            object[] results = await this.InvokeTaskAsync("GetTransactionDetails", new object[] {
                        id});
            return ((TransactionDetails)(results[0]));
        }

        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<bool> VerifyTaxJarSettingsAsync(string apiToken, TaxJarAddress address) {
            object[] results = await this.InvokeTaskAsync("VerifyTaxJarSettings", new object[] {
                        apiToken,
                        address});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<TaxJarAddress> VerifyTaxJarAddressAsync(TaxJarAddress address) {
            object[] results = await this.InvokeTaskAsync("VerifyTaxJarAddress", new object[] {
                        address});
            return ((TaxJarAddress)(results[0]));
        }

        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<TaxJarOrderPrice> GetTaxForOrderAsync(TaxJarLineItem[] taxItems, TaxJarAddress customerAddress, TaxJarAddress[] nexusAddresses) {
            object[] results = await this.InvokeTaskAsync("GetTaxForOrder", new object[] {
                        taxItems,
                        customerAddress,
                        nexusAddresses});
            return ((TaxJarOrderPrice)(results[0]));
        }
        
        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task<TaxJarCategory[]> GetTaxJarCategoriesAsync() {
            object[] results = await this.InvokeTaskAsync("GetTaxJarCategories", new object[0]);
            return ((TaxJarCategory[])(results[0]));
        }

        /// <remarks/>
        [DebuggerStepThrough()]
        public async Task CreateTaxJarOrderTransactionAsync(int invoiceId, System.DateTime invoiceDate, TaxJarAddress customerAddress, TaxJarLineItem[] taxItems, decimal taxesAmount) {
            await this.InvokeTaskAsync("CreateTaxJarOrderTransaction", new object[] {
                        invoiceId,
                        invoiceDate,
                        customerAddress,
                        taxItems,
                        taxesAmount});
        }
    }
}
