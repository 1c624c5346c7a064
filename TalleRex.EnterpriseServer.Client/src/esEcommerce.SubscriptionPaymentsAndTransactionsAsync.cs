/*
 * Async client wrappers for subscription refunds, offline payments, balance adjustments, price and
 * surcharge quotes, subscription creation and transaction listing. Each method packs its
 * parameters into an object array in declaration order and awaits the inherited InvokeTaskAsync
 * with an operation name string. Methods with a result cast the first element of the returned
 * array to their return type. The array is positional, so each name string, element order and
 * element type must match what the receiving operation expects.
 */
namespace TalleRex.EnterpriseServer {
    using System;
    using System.Threading.Tasks;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;
    using System.Web.Services;
    using System.Data;
    using TalleRex.EnterpriseServer.Base.Ecommerce;
    
    
    public partial class esEcommerce : TalleRex.Core.Web.ServiceProxy, IesEcommerceContract {

        /// <summary>
        /// When paymentProfileId has no value, boxing stores a null reference in the array rather
        /// than a boxed int. The task completes when InvokeTaskAsync does, and no value is given
        /// back.
        /// </summary>
        public async Task ProcessEcSubscriptionRefundAsync(int userId, int id, System.Nullable<int> paymentProfileId, decimal amount, string comment) {
            object[] results = await this.InvokeTaskAsync("ProcessEcSubscriptionRefund", new object[] {
                        userId,
                        id,
                        paymentProfileId,
                        amount,
                        comment});
        }

        /// <summary>
        /// The ten arguments go in this exact order. transactionType travels as a boxed enum value,
        /// and invoiceAmount and attachmentId travel as arrays that nothing here checks for null.
        /// </summary>
        public async Task ProcessEcSubscriptionOfflinePaymentAsync(int userId, int id, System.Nullable<int> paymentProfileId, decimal amount, EcInvoicePayments[] invoiceAmount, string comment, int[] attachmentId, EsTransactionType transactionType, string checkNumber, bool offlineMode) {
            object[] results = await this.InvokeTaskAsync("ProcessEcSubscriptionOfflinePayment", new object[] {
                        userId,
                        id,
                        paymentProfileId,
                        amount,
                        invoiceAmount,
                        comment,
                        attachmentId,
                        transactionType,
                        checkNumber,
                        offlineMode});
        }

        /// <summary>
        /// Unlike the two payment calls, no payment profile is passed here; only the amount,
        /// comment and attachment ids go with userId and id.
        /// </summary>
        public async Task AdjustSubscriptionBalanceAsync(int userId, int id, decimal amount, string comment, int[] attachmentId) {
            object[] results = await this.InvokeTaskAsync("AdjustSubscriptionBalance", new object[] {
                        userId,
                        id,
                        amount,
                        comment,
                        attachmentId});
        }

        /// <summary>
        /// overridenPrice, addons, the nullable subscriptionId and address are forwarded unchanged;
        /// nothing is validated or defaulted here.
        /// </summary>
        public async Task<TalleRex.Providers.Ecommerce.TaxJarOrderPrice> GetNewSubscriptionPriceAsync(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, System.Nullable<int> subscriptionId, TalleRex.Providers.Ecommerce.TaxJarAddress address) {
            object[] results = await this.InvokeTaskAsync("GetNewSubscriptionPrice", new object[] {
                        userId,
                        planId,
                        priceId,
                        overridenPrice,
                        addons,
                        subscriptionId,
                        address});
            // The cast throws InvalidCastException if results[0] holds some other type; a null
            // element produces a null result instead.
            return ((TalleRex.Providers.Ecommerce.TaxJarOrderPrice)(results[0]));
        }

        /// <summary>
        /// Takes the same arguments as the price quote plus nextBillingAt and packageId, which sit
        /// fifth and sixth in the array, between overridenPrice and addons.
        /// </summary>
        public async Task<TalleRex.Providers.Ecommerce.TaxJarOrderPrice> GetNewSubscriptionSurchargeAsync(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, System.DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, System.Nullable<int> subscriptionId, TalleRex.Providers.Ecommerce.TaxJarAddress address) {
            object[] results = await this.InvokeTaskAsync("GetNewSubscriptionSurcharge", new object[] {
                        userId,
                        planId,
                        priceId,
                        overridenPrice,
                        nextBillingAt,
                        packageId,
                        addons,
                        subscriptionId,
                        address});
            return ((TalleRex.Providers.Ecommerce.TaxJarOrderPrice)(results[0]));
        }

        /// <summary>
        /// The order here differs from the surcharge call: paymentProfileId sits between
        /// overriddenPrice and nextBillingAt. The address is an EcSubscriptionBillingAddress rather
        /// than a TaxJarAddress.
        /// </summary>
        public async Task NewSubscriptionAsync(int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice, System.Nullable<int> paymentProfileId, System.DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, System.Nullable<int> subscriptionId, EcSubscriptionBillingAddress address) {
            object[] results = await this.InvokeTaskAsync("NewSubscription", new object[] {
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

        public async Task<EcInvoiceExtended[]> GetSubscriptionNotPaidInvoicesAsync(int userId, int subscriptionId) {
            object[] results = await this.InvokeTaskAsync("GetSubscriptionNotPaidInvoices", new object[] {
                        userId,
                        subscriptionId});
            return ((EcInvoiceExtended[])(results[0]));
        }

        public async Task<SubscriptionsBriefInfo> GetSubscriptionBriefInfoAsync(int userid, int subscriptionId) {
            object[] results = await this.InvokeTaskAsync("GetSubscriptionBriefInfo", new object[] {
                        userid,
                        subscriptionId});
            return ((SubscriptionsBriefInfo)(results[0]));
        }

        /// <summary>
        /// Takes only userid, yet returns a single SubscriptionsBriefInfo, the same type as the
        /// per-subscription call above.
        /// </summary>
        public async Task<SubscriptionsBriefInfo> GetSubscriptionsBriefInfoAsync(int userid) {
            object[] results = await this.InvokeTaskAsync("GetSubscriptionsBriefInfo", new object[] {
                        userid});
            return ((SubscriptionsBriefInfo)(results[0]));
        }

        public async Task<bool> AllowChangeQuantityAsync(int userId, int subscriptionId) {
            object[] results = await this.InvokeTaskAsync("AllowChangeQuantity", new object[] {
                        userId,
                        subscriptionId});
            // Unboxing throws NullReferenceException if results[0] is null and
            // InvalidCastException if it holds another type, so there is no false default.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// sortColumn is passed as a raw string, and startRow and maximumRows are forwarded as
        /// given for paging. For example, startRow 20 and maximumRows 10 become array elements 3
        /// and 4.
        /// </summary>
        public async Task<DataTable> GetTransactionsDataSourceAsync(int userId, System.Nullable<int> subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices) {
            object[] results = await this.InvokeTaskAsync("GetTransactionsDataSource", new object[] {
                        userId,
                        subscriptionId,
                        sortColumn,
                        startRow,
                        maximumRows,
                        openInvoices});
            return ((DataTable)(results[0]));
        }

        /// <summary>
        /// Takes the same subscriptionId and openInvoices filters as GetTransactionsDataSourceAsync
        /// but no paging or sort arguments, so the count can go with a page request that uses the
        /// same filters.
        /// </summary>
        public async Task<int> GetTransactionsDataSourceCountAsync(int userId, System.Nullable<int> subscriptionId, bool openInvoices) {
            object[] results = await this.InvokeTaskAsync("GetTransactionsDataSourceCount", new object[] {
                        userId,
                        subscriptionId,
                        openInvoices});
            // The same unboxing rule as the bool result applies: a null or non-int element throws
            // instead of giving zero.
            return ((int)(results[0]));
        }
    }
}
