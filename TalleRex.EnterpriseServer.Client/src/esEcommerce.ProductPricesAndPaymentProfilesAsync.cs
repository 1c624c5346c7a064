/*
 * Exposes the product, price and customer payment profile operations of the ecommerce service as
 * awaitable calls on the esEcommerce proxy. Each method packs its parameters, in declaration
 * order, into an object array and hands it to InvokeTaskAsync from ServiceProxy with a fixed
 * operation name. Methods with a return value cast the first element of the returned array to the
 * expected type. The update and delete calls ignore the results.
 */
namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.Threading.Tasks;
    using System.CodeDom.Compiler;
    using TalleRex.Core.Web;
    using System.Runtime.CompilerServices;
    using TalleRex.EnterpriseServer.Base.Ecommerce;

    public partial class esEcommerce : ServiceProxy, IesEcommerceContract {

        /// <summary>
        /// The operation name string is passed as written and spelled like the method, so renaming
        /// either one alone changes which operation is requested.
        /// </summary>
        public async Task<Product> GetEcProductWitArchivedPricesAsync(int planId) {
            object[] results = await this.InvokeTaskAsync("GetEcProductWitArchivedPrices", new object[] {
                        planId});
            // A reference-type cast lets a null first result come back as null, but a result of
            // another type throws InvalidCastException.
            return ((Product)(results[0]));
        }

        /// <summary>
        /// The argument array is positional, so swapping userId and isAddon here would send each
        /// value in the other's slot.
        /// </summary>
        public async Task<Product[]> GetCustomerProductsAsync(int userId, bool isAddon) {
            object[] results = await this.InvokeTaskAsync("GetCustomerProducts", new object[] {
                        userId,
                        isAddon});
            return ((Product[])(results[0]));
        }

        public async Task<Product[]> GetAddonProductsAsync(int planId, bool includeDomains) {
            object[] results = await this.InvokeTaskAsync("GetAddonProducts", new object[] {
                        planId,
                        includeDomains});
            return ((Product[])(results[0]));
        }

        public async Task<bool> IsDomainProductAsync(int planId) {
            object[] results = await this.InvokeTaskAsync("IsDomainProduct", new object[] {
                        planId});
            // Unboxing to bool throws NullReferenceException if the first result is null, rather
            // than returning false.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The flag is forwarded unchanged; which prices it adds is decided by the service, not
        /// here.
        /// </summary>
        public async Task<ProductPrice[]> GetProductPricesAsync(int planId, bool includeArchivedPrices) {
            object[] results = await this.InvokeTaskAsync("GetProductPrices", new object[] {
                        planId,
                        includeArchivedPrices});
            return ((ProductPrice[])(results[0]));
        }

        public async Task<ProductPrice> GetProductPriceAsync(int priceid) {
            object[] results = await this.InvokeTaskAsync("GetProductPrice", new object[] {
                        priceid});
            return ((ProductPrice)(results[0]));
        }

        public async Task<EsCustomerPaymentProfile> GetCustomerPaymentProfileAsync(int userId, int id) {
            object[] results = await this.InvokeTaskAsync("GetCustomerPaymentProfile", new object[] {
                        userId,
                        id});
            return ((EsCustomerPaymentProfile)(results[0]));
        }

        public async Task<EsCustomerPaymentProfile[]> GetCustomerPaymentProfilesAsync(int userId) {
            object[] results = await this.InvokeTaskAsync("GetCustomerPaymentProfiles", new object[] {
                        userId});
            return ((EsCustomerPaymentProfile[])(results[0]));
        }

        public async Task<int> CreateCustomerPaymentProfileAsync(int userId, EsCustomerPaymentProfile customerPaymentProfile) {
            object[] results = await this.InvokeTaskAsync("CreateCustomerPaymentProfile", new object[] {
                        userId,
                        customerPaymentProfile});
            // Like the bool case, a null first result fails on unboxing to int instead of yielding
            // zero.
            return ((int)(results[0]));
        }

        /// <summary>
        /// Awaiting still surfaces any exception from InvokeTaskAsync even though the returned
        /// array is discarded.
        /// </summary>
        public async Task UpdateCustomerPaymentProfileAsync(int userId, EsCustomerPaymentProfile customerPaymentProfile) {
            await this.InvokeTaskAsync("UpdateCustomerPaymentProfile", new object[] {
                        userId,
                        customerPaymentProfile});
        }

        public async Task DeleteCustomerPaymentProfileAsync(int userId, int id) {
            await this.InvokeTaskAsync("DeleteCustomerPaymentProfile", new object[] {
                        userId,
                        id});
        }

        /// <summary>
        /// The result is cast as a whole array, so it must arrive as PaymentProfileType[] and not
        /// as an array of another element type.
        /// </summary>
        public async Task<PaymentProfileType[]> GetPaymentProfileTypesAsync(int userid) {
            object[] results = await this.InvokeTaskAsync("GetPaymentProfileTypes", new object[] {
                        userid});
            return ((PaymentProfileType[])(results[0]));
        }
    }
}
