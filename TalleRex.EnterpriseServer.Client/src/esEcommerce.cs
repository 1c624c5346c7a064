namespace TalleRex.EnterpriseServer {
    using TalleRex.Core.Web;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using System.Web.Services;
    using System.ComponentModel;
    using TalleRex.Providers.Ecommerce;
    using TalleRex.EnterpriseServer.Base.Ecommerce;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [SecurityPolicy("ServerPolicy")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [WebServiceBindingAttribute(Name="esEcommerceSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    public partial class esEcommerce : TalleRex.Core.Web.ServiceProxy, IesEcommerceContract {
        
        public esEcommerce() {
            this.Url = "http://localhost/esEcommerce.asmx";
            Configure((IServiceProxyConfiguration)null);
        }

        public esEcommerce(IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esEcommerce.asmx";
            Configure(config);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/EcServiceExists", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool EcServiceExists() {
            object[] results = this.Invoke("EcServiceExists", new object[0]);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/VerifySettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment) {
            object[] results = this.Invoke("VerifySettings", new object[] {
                        apiLoginId,
                        apiTransactionKey,
                        environment});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsEcommerceOwner", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsEcommerceOwner(int userId) {
            object[] results = this.Invoke("IsEcommerceOwner", new object[] {
                        userId});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetHostingPlanIdsWithEnabledBooleanQuota", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName) {
            object[] results = this.Invoke("GetHostingPlanIdsWithEnabledBooleanQuota", new object[] {
                        quotaName});
            return ((int[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateCustomerProfile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateCustomerProfile(TalleRex.Providers.Ecommerce.CustomerProfile customerProfile, string existingId) {
            this.Invoke("CreateCustomerProfile", new object[] {
                        customerProfile,
                        existingId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateCustomerProfile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateCustomerProfile(TalleRex.Providers.Ecommerce.CustomerProfile customerProfile) {
            this.Invoke("UpdateCustomerProfile", new object[] {
                        customerProfile});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteCustomerProfile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteCustomerProfile(int userid) {
            this.Invoke("DeleteCustomerProfile", new object[] {
                        userid});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetCustomerProfile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Ecommerce.CustomerProfile GetCustomerProfile(int userId) {
            object[] results = this.Invoke("GetCustomerProfile", new object[] {
                        userId});
            return ((TalleRex.Providers.Ecommerce.CustomerProfile)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetFreeCustomerProfiles", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Ecommerce.CustomerProfile[] GetFreeCustomerProfiles(int userId) {
            object[] results = this.Invoke("GetFreeCustomerProfiles", new object[] {
                        userId});
            return ((TalleRex.Providers.Ecommerce.CustomerProfile[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AllowUpdateCustomerProfile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AllowUpdateCustomerProfile(int userId) {
            object[] results = this.Invoke("AllowUpdateCustomerProfile", new object[] {
                        userId});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsEcommerceCustomer", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsEcommerceCustomer(int userId) {
            object[] results = this.Invoke("IsEcommerceCustomer", new object[] {
                        userId});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateEcProductCategory", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateEcProductCategory(TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory category) {
            this.Invoke("CreateEcProductCategory", new object[] {
                        category});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateEcProductCategory", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateEcProductCategory(TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory category) {
            this.Invoke("UpdateEcProductCategory", new object[] {
                        category});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteEcProductCategory", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteEcProductCategory(int id) {
            this.Invoke("DeleteEcProductCategory", new object[] {
                        id});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcProductCategory", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory GetEcProductCategory(int id) {
            object[] results = this.Invoke("GetEcProductCategory", new object[] {
                        id});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcProductCategories", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[] GetEcProductCategories(int userId) {
            object[] results = this.Invoke("GetEcProductCategories", new object[] {
                        userId});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcSubscriptionBillingAddress", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int subscriptionId) {
            object[] results = this.Invoke("GetEcSubscriptionBillingAddress", new object[] {
                        userId,
                        subscriptionId});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateEcSubscriptionBillingAddress", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateEcSubscriptionBillingAddress(TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address) {
            this.Invoke("CreateEcSubscriptionBillingAddress", new object[] {
                        address});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateEcSubscriptionBillingAddress", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateEcSubscriptionBillingAddress(TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address) {
            this.Invoke("UpdateEcSubscriptionBillingAddress", new object[] {
                        address});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateEcInvoiceTerm", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateEcInvoiceTerm(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term) {
            this.Invoke("CreateEcInvoiceTerm", new object[] {
                        term});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateEcInvoiceTerm", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateEcInvoiceTerm(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term) {
            this.Invoke("UpdateEcInvoiceTerm", new object[] {
                        term});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetEcDefaultInvoiceTerm", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetEcDefaultInvoiceTerm(int id) {
            this.Invoke("SetEcDefaultInvoiceTerm", new object[] {
                        id});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteEcInvoiceTerm", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteEcInvoiceTerm(int id) {
            this.Invoke("DeleteEcInvoiceTerm", new object[] {
                        id});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcInvoiceTerms", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[] GetEcInvoiceTerms() {
            object[] results = this.Invoke("GetEcInvoiceTerms", new object[0]);
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcInvoiceTerm", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm GetEcInvoiceTerm(int id) {
            object[] results = this.Invoke("GetEcInvoiceTerm", new object[] {
                        id});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcUserInvoiceTerm", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm GetEcUserInvoiceTerm(int userId) {
            object[] results = this.Invoke("GetEcUserInvoiceTerm", new object[] {
                        userId});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateEcProduct", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateEcProduct(TalleRex.EnterpriseServer.Base.Ecommerce.Product product) {
            this.Invoke("CreateEcProduct", new object[] {
                        product});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateEcProduct", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateEcProduct(TalleRex.EnterpriseServer.Base.Ecommerce.Product product) {
            this.Invoke("UpdateEcProduct", new object[] {
                        product});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteEcProduct", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteEcProduct(int planId) {
            this.Invoke("DeleteEcProduct", new object[] {
                        planId});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcProduct", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.Product GetEcProduct(int planId) {
            object[] results = this.Invoke("GetEcProduct", new object[] {
                        planId});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.Product)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcProductWitArchivedPrices", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.Product GetEcProductWitArchivedPrices(int planId) {
            object[] results = this.Invoke("GetEcProductWitArchivedPrices", new object[] {
                        planId});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.Product)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetCustomerProducts", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.Product[] GetCustomerProducts(int userId, bool isAddon) {
            object[] results = this.Invoke("GetCustomerProducts", new object[] {
                        userId,
                        isAddon});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.Product[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAddonProducts", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.Product[] GetAddonProducts(int planId, bool includeDomains) {
            object[] results = this.Invoke("GetAddonProducts", new object[] {
                        planId,
                        includeDomains});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.Product[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsDomainProduct", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsDomainProduct(int planId) {
            object[] results = this.Invoke("IsDomainProduct", new object[] {
                        planId});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetProductPrices", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices) {
            object[] results = this.Invoke("GetProductPrices", new object[] {
                        planId,
                        includeArchivedPrices});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.ProductPrice[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetProductPrice", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.ProductPrice GetProductPrice(int priceid) {
            object[] results = this.Invoke("GetProductPrice", new object[] {
                        priceid});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.ProductPrice)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetCustomerPaymentProfile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id) {
            object[] results = this.Invoke("GetCustomerPaymentProfile", new object[] {
                        userId,
                        id});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetCustomerPaymentProfiles", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile[] GetCustomerPaymentProfiles(int userId) {
            object[] results = this.Invoke("GetCustomerPaymentProfiles", new object[] {
                        userId});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateCustomerPaymentProfile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int CreateCustomerPaymentProfile(int userId, TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile customerPaymentProfile) {
            object[] results = this.Invoke("CreateCustomerPaymentProfile", new object[] {
                        userId,
                        customerPaymentProfile});
            return ((int)(results[0]));
        }
    }
}
