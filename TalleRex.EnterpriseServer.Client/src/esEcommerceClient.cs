/*
 * Gives asynchronous client calls for ecommerce work: customer profiles, product categories,
 * subscription billing addresses, invoice terms, products and prices, and payment profiles. Each
 * method forwards to the InvokeAsync inherited from ServiceProxy. It passes an operation name
 * equal to its own name without the Async suffix, plus an object array holding its arguments in
 * declaration order. Calls with no result use the non-generic InvokeAsync and return a plain Task.
 * The rest give the expected result type as the generic argument. The methods keep no state and do
 * not call one another, so they set no call order among themselves.
 */
using System.CodeDom.Compiler;


namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.Xml.Serialization;
    
    
    public partial class esEcommerce : TalleRex.Core.Web.ServiceProxy, IesEcommerceContract
    {
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateCustomerProfileAsync(TalleRex.Providers.Ecommerce.CustomerProfile customerProfile) {
            // The task from the base is returned directly, with no async keyword. So anything
            // InvokeAsync throws before producing its task surfaces here at the call, not when the
            // task is awaited. DebuggerStepThrough makes the debugger step over this wrapper, as
            // it does for every method below.
            return base.InvokeAsync("UpdateCustomerProfile", new object[] {
                        customerProfile});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task DeleteCustomerProfileAsync(int userid) {
            // The int argument is boxed into the object array. The base receives only the array
            // position and the operation name, not the parameter name "userid".
            return base.InvokeAsync("DeleteCustomerProfile", new object[] {
                        userid});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Ecommerce.CustomerProfile> GetCustomerProfileAsync(int userId) {
            // The generic type argument is the result type the caller gets back from the task.
            // Changing it changes the method's public signature as well as what the base is asked
            // to produce.
            return base.InvokeAsync<TalleRex.Providers.Ecommerce.CustomerProfile>("GetCustomerProfile", new object[] {
                        userId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Ecommerce.CustomerProfile[]> GetFreeCustomerProfilesAsync(int userId) {
            // This uses the same single-userId argument shape as GetCustomerProfile. Only the
            // operation string and the array result type tell the two calls apart.
            return base.InvokeAsync<TalleRex.Providers.Ecommerce.CustomerProfile[]>("GetFreeCustomerProfiles", new object[] {
                        userId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> AllowUpdateCustomerProfileAsync(int userId) {
            // A bool-returning call. The boolean comes back through Task<bool>, and the caller
            // must await it to read the answer.
            return base.InvokeAsync<bool>("AllowUpdateCustomerProfile", new object[] {
                        userId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> IsEcommerceCustomerAsync(int userId) {
            // This has the same argument and result shape as AllowUpdateCustomerProfile. The
            // operation name string is the only thing that selects a different call.
            return base.InvokeAsync<bool>("IsEcommerceCustomer", new object[] {
                        userId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task CreateEcProductCategoryAsync(TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory category) {
            // The category object goes into the array as its single element. No result comes back,
            // so any identifier assigned during creation is not returned by this method.
            return base.InvokeAsync("CreateEcProductCategory", new object[] {
                        category});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateEcProductCategoryAsync(TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory category) {
            // The whole category object is sent, not just changed fields. The caller must fill
            // every field it wants kept.
            return base.InvokeAsync("UpdateEcProductCategory", new object[] {
                        category});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task DeleteEcProductCategoryAsync(int id) {
            // A delete addressed by a bare id. A mistyped or stale id still builds a valid array,
            // because nothing here checks the value.
            return base.InvokeAsync("DeleteEcProductCategory", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory> GetEcProductCategoryAsync(int id) {
            // The id is placed as the sole array element. The result is typed as one
            // ProductCategory.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory>("GetEcProductCategory", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[]> GetEcProductCategoriesAsync(int userId) {
            // This takes a userId, not a category id. Calling GetEcProductCategoryAsync with a
            // user id would compile but ask a different operation.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[]>("GetEcProductCategories", new object[] {
                        userId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress> GetEcSubscriptionBillingAddressAsync(int userId, int subscriptionId) {
            // The array order must stay userId then subscriptionId. Both are int, so swapping them
            // compiles silently. For example, a call of (5, 12) builds {5, 12}, while a mistaken
            // (12, 5) sends the values reversed.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress>("GetEcSubscriptionBillingAddress", new object[] {
                        userId,
                        subscriptionId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task CreateEcSubscriptionBillingAddressAsync(TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address) {
            // The address object is the only argument, so any subscription or user link must
            // travel inside it.
            return base.InvokeAsync("CreateEcSubscriptionBillingAddress", new object[] {
                        address});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateEcSubscriptionBillingAddressAsync(TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address) {
            // This mirrors CreateEcSubscriptionBillingAddressAsync, with only the operation name
            // differing. Nothing here chooses create or update automatically.
            return base.InvokeAsync("UpdateEcSubscriptionBillingAddress", new object[] {
                        address});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task CreateEcInvoiceTermAsync(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term) {
            // The term object is the single array element, and no identifier is returned from the
            // task.
            return base.InvokeAsync("CreateEcInvoiceTerm", new object[] {
                        term});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateEcInvoiceTermAsync(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term) {
            // The whole term object is sent in place of a partial set of changes.
            return base.InvokeAsync("UpdateEcInvoiceTerm", new object[] {
                        term});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task SetEcDefaultInvoiceTermAsync(int id) {
            // Only the id travels. Which term was the default before is not reported back by this
            // method.
            return base.InvokeAsync("SetEcDefaultInvoiceTerm", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task DeleteEcInvoiceTermAsync(int id) {
            // A delete by id with no returned status. Success or failure shows only through the
            // task's completion or fault.
            return base.InvokeAsync("DeleteEcInvoiceTerm", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[]> GetEcInvoiceTermsAsync() {
            // new object[0] passes an empty array, not null, for an operation that takes no
            // arguments. Any new no-argument call should follow the same pattern.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[]>("GetEcInvoiceTerms", new object[0]);
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm> GetEcInvoiceTermAsync(int id) {
            // This has the same int-in, InvokeAsync call pattern as GetEcUserInvoiceTermAsync.
            // Here the int is a term id; there it is a user id.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm>("GetEcInvoiceTerm", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm> GetEcUserInvoiceTermAsync(int userId) {
            // The user id is the sole argument. The result is a single InvoiceTerm, not an array.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm>("GetEcUserInvoiceTerm", new object[] {
                        userId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task CreateEcProductAsync(TalleRex.EnterpriseServer.Base.Ecommerce.Product product) {
            // The product object is the single argument, and the task carries no result.
            return base.InvokeAsync("CreateEcProduct", new object[] {
                        product});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateEcProductAsync(TalleRex.EnterpriseServer.Base.Ecommerce.Product product) {
            // The whole product object is sent.
            return base.InvokeAsync("UpdateEcProduct", new object[] {
                        product});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task DeleteEcProductAsync(int planId) {
            // The parameter is named planId, but it is sent positionally. Only its array position
            // and the operation name reach the base.
            return base.InvokeAsync("DeleteEcProduct", new object[] {
                        planId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.Product> GetEcProductAsync(int planId) {
            // The single planId is boxed into the array. The result is one Product.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.Product>("GetEcProduct", new object[] {
                        planId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.Product> GetEcProductWitArchivedPricesAsync(int planId) {
            // The operation string is spelled exactly as the method name without the suffix.
            // Editing either one breaks that one-to-one naming used throughout the class.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.Product>("GetEcProductWitArchivedPrices", new object[] {
                        planId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.Product[]> GetCustomerProductsAsync(int userId, bool isAddon) {
            // The array order must be userId then isAddon. The bool is boxed next to the int; for
            // example, (7, true) builds {7, true}.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.Product[]>("GetCustomerProducts", new object[] {
                        userId,
                        isAddon});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.Product[]> GetAddonProductsAsync(int planId, bool includeDomains) {
            // The array order must be planId then includeDomains. Passing false instead of true
            // changes only the second element.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.Product[]>("GetAddonProducts", new object[] {
                        planId,
                        includeDomains});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> IsDomainProductAsync(int planId) {
            // The answer comes back as a bool in the task, from the single planId argument.
            return base.InvokeAsync<bool>("IsDomainProduct", new object[] {
                        planId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.ProductPrice[]> GetProductPricesAsync(int planId, bool includeArchivedPrices) {
            // The array holds planId then includeArchivedPrices. This is the same flag idea as
            // GetEcProductWitArchivedPricesAsync, exposed as an argument.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductPrice[]>("GetProductPrices", new object[] {
                        planId,
                        includeArchivedPrices});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.ProductPrice> GetProductPriceAsync(int priceid) {
            // The lowercase parameter name priceid does not matter, because only the value is
            // placed in the array.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductPrice>("GetProductPrice", new object[] {
                        priceid});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile> GetCustomerPaymentProfileAsync(int userId, int id) {
            // The order is userId then id, both int. Swapping them compiles but sends the values
            // in the wrong positions.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile>("GetCustomerPaymentProfile", new object[] {
                        userId,
                        id});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile[]> GetCustomerPaymentProfilesAsync(int userId) {
            // A single userId returns every matching profile as an array.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile[]>("GetCustomerPaymentProfiles", new object[] {
                        userId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<int> CreateCustomerPaymentProfileAsync(int userId, TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile customerPaymentProfile) {
            // The only write call in the class that returns a value. The task yields an int, and
            // the profile object goes second after userId.
            return base.InvokeAsync<int>("CreateCustomerPaymentProfile", new object[] {
                        userId,
                        customerPaymentProfile});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateCustomerPaymentProfileAsync(int userId, TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile customerPaymentProfile) {
            // The order is userId first, then the profile object. The task carries no result.
            return base.InvokeAsync("UpdateCustomerPaymentProfile", new object[] {
                        userId,
                        customerPaymentProfile});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task DeleteCustomerPaymentProfileAsync(int userId, int id) {
            // Same two-int order as GetCustomerPaymentProfileAsync: userId then id.
            return base.InvokeAsync("DeleteCustomerPaymentProfile", new object[] {
                        userId,
                        id});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.PaymentProfileType[]> GetPaymentProfileTypesAsync(int userid) {
            // The userid is boxed into the array. The result is an array of PaymentProfileType.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.PaymentProfileType[]>("GetPaymentProfileTypes", new object[] {
                        userid});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.PaymentProfileType> GetDefaultPaymentProfileTypeAsync(int userid) {
            // Same argument shape as GetPaymentProfileTypesAsync, but a single PaymentProfileType
            // is requested through the generic argument.
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Ecommerce.PaymentProfileType>("GetDefaultPaymentProfileType", new object[] {
                        userid});
        }
    }
}
