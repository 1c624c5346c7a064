/*
 * Async client wrappers for remote payment-profile and subscription operations of the ecommerce
 * service. Each method packs its parameters, in declared order, into an object array and passes it
 * with an operation name to the inherited InvokeAsync. When the call returns a value, the method
 * casts the first element of the returned array to its declared type. The methods keep no state of
 * their own and need no call order between them. Methods without a result ignore the reply, and
 * any exception from the call reaches the caller through the await.
 */
using System;
using System.Xml.Serialization;
using System.Web.Services;
using System.Data;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Web.Services.Protocols;
using System.Threading.Tasks;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Providers.Ecommerce;
namespace TalleRex.EnterpriseServer
{
    public partial class esEcommerce : ServiceProxy, IesEcommerceContract
    {

        /// <remarks/>
        public async Task<DataTable> GetPaymentProfileTransactionsDataSourceAsync(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows)
        {
            // The string selects the remote operation, and the array carries the five values by
            // position. Swapping startRow and maximumRows would still compile, because both are
            // int, but each would land in the other's slot.
            object[] results = await InvokeAsync("GetPaymentProfileTransactionsDataSource", new object[] {
						userId,
						paymenProfileId,
						sortColumn,
						startRow,
						maximumRows});
            // Only the first element of the reply is read. A reference cast lets a null through as
            // a null table; an element of any other type throws InvalidCastException.
            return ((DataTable)(results[0]));
        }

        /// <remarks/>
        public async Task<int> GetPaymentProfileTransactionsDataSourceCountAsync(int userId, int paymenProfileId)
        {
            // Sends only the two identifiers, with no sort column or row range.
            object[] results = await InvokeAsync("GetPaymentProfileTransactionsDataSourceCount", new object[] {
						userId,
						paymenProfileId});
            // Unboxing to int does no conversion. It throws NullReferenceException when the
            // element is null, and InvalidCastException when the element is boxed as another type
            // such as long.
            return ((int)(results[0]));
        }

        /// <remarks/>
        public async Task<DataTable> GetPaymentProfileTransactionsRowAsync(int userId, int transactionId)
        {
            object[] results = await InvokeAsync("GetPaymentProfileTransactionsRow", new object[] {
						userId,
						transactionId});
            // The row comes back as a DataTable rather than a DataRow, so callers read it through
            // the table's Rows collection.
            return ((DataTable)(results[0]));
        }

        /// <remarks/>
        public async Task<decimal> GetPaymentProfileBalanceAsync(int userid, int paymenProfileId)
        {
            object[] results = await InvokeAsync("GetPaymentProfileBalance", new object[] {
						userid,
						paymenProfileId});
            // Unboxing needs a boxed decimal exactly. A boxed double such as 12.5 throws
            // InvalidCastException instead of becoming 12.5m.
            return ((decimal)(results[0]));
        }

        /// <remarks/>
        public async Task ProcessPaymentProfilePaymentAsync(int userId, int id, int paymentProfileId, decimal amount, string comment)
        {
            // No reply value is read. The returned task completes when the awaited call does, and
            // an exception from the call passes to whoever awaits this method.
            await InvokeAsync("ProcessPaymentProfilePayment", new object[] {
						userId,
						id,
						paymentProfileId,
						amount,
						comment});
        }

        /// <remarks/>
        public async Task ProcessPaymentProfileOfflinePaymentAsync(int userId, int id, Int32? paymentProfileId, decimal amount, string comment, int[] attachmentId)
        {
            // A null paymentProfileId enters the array as a null reference, because boxing an
            // empty Nullable<int> gives null.
            await InvokeAsync("ProcessPaymentProfileOfflinePayment", new object[] {
						userId,
						id,
						paymentProfileId,
						amount,
						comment,
						attachmentId});
        }

        /// <remarks/>
        public async Task AdjustPaymentProfileBalanceAsync(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            // No payment profile identifier is sent, only the five values in declared order.
            await InvokeAsync("AdjustPaymentProfileBalance", new object[] {
						userId,
						id,
						amount,
						comment,
						attachmentId});
        }

        /// <remarks/>
        public async Task<bool> IsSameBillingDatesAsync(int userid)
        {
            // The single userid is still wrapped in an array, since the call always takes an
            // argument list.
            object[] results = await InvokeAsync("IsSameBillingDates", new object[] {
						userid});
            // Unboxing to bool throws NullReferenceException if the first element of the reply is
            // null.
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public async Task<DataTable> GetSubscriptionsDataSourceAsync(int userId, [XmlElement(IsNullable = true)] Int32? parentId, bool canceled)
        {
            // The XmlElement(IsNullable = true) on parentId marks it nillable for XML
            // serialization. A null can then be written as an explicit nil element instead of
            // being left out.
            object[] results = await InvokeAsync("GetSubscriptionsDataSource", new object[] {
						userId,
						parentId,
						canceled});
            return ((DataTable)(results[0]));
        }

        /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.Subscription> GetEcSubscriptionAsync(int userId, int id)
        {
            object[] results = await InvokeAsync("GetEcSubscription", new object[] {
						userId,
						id});
            // The cast returns whatever object the first element holds, so a null passes through
            // unchanged and callers must check it before dereferencing.
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.Subscription)(results[0]));
        }

        /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.Subscription[]> GetEcSubscriptionsByUserIdAsync(int userId)
        {
            object[] results = await InvokeAsync("GetEcSubscriptionsByUserId", new object[] {
						userId});
            // The array cast succeeds only for a compatible reference array, and a null passes
            // through as null rather than as an empty array.
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.Subscription[])(results[0]));
        }

        /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.Subscription[]> GetEcSubscriptionAddonsAsync(int userId, int parentId)
        {
            object[] results = await InvokeAsync("GetEcSubscriptionAddons", new object[] {
						userId,
						parentId});
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.Subscription[])(results[0]));
        }

        /// <remarks/>
        [return: XmlElement(IsNullable = true)]
        public async Task<Nullable<int>> GetEcSubscriptionIdByPackageIdAsync(int packageId)
        {
            // Takes packageId alone, with no user identifier, unlike the other subscription
            // lookups here.
            object[] results = await InvokeAsync("GetEcSubscriptionIdByPackageId", new object[] {
						packageId});
            // Casting to Nullable<int> turns a null first element into a null result instead of
            // throwing. This lets the method report that no id was found, which the int-returning
            // count method cannot do.
            return ((Nullable<int>)(results[0]));
        }

        /// <remarks/>
        public async Task<string> GetEcSubscriptionCaptionAsync(int userId, int id)
        {
            object[] results = await InvokeAsync("GetEcSubscriptionCaption", new object[] {
						userId,
						id});
            // A null string in the reply passes through as null.
            return ((string)(results[0]));
        }

        /// <remarks/>
        public async Task<PackageInfo[]> GetPackagesWithoutSubscriptionsAsync(int userId, int planid)
        {
            object[] results = await InvokeAsync("GetPackagesWithoutSubscriptions", new object[] {
						userId,
						planid});
            return ((PackageInfo[])(results[0]));
        }

        /// <remarks/>
        public async Task<PackageAddonInfo[]> GetPackageAddonsWithoutSubscriptionsAsync(int packageId, int planId)
        {
            object[] results = await InvokeAsync("GetPackageAddonsWithoutSubscriptions", new object[] {
						packageId,
						planId});
            // The cast assumes the reply element is a PackageAddonInfo array. A null passes
            // through.
            return ((PackageAddonInfo[])(results[0]));
        }

        /// <remarks/>
        public async Task<PackageAddonInfo[]> GetPackageAddonsWithSubscriptionsAsync(int packageId, int planId)
        {
            // Takes the same arguments and returns the same type as
            // GetPackageAddonsWithoutSubscriptionsAsync. Only the operation name string chooses
            // which set comes back.
            object[] results = await InvokeAsync("GetPackageAddonsWithSubscriptions", new object[] {
						packageId,
						planId});
            return ((PackageAddonInfo[])(results[0]));
        }

        /// <remarks/>
        public async Task DeleteEcSubscriptionAsync(int userId, int id)
        {
            // Awaited only for completion or failure. No reply value is read.
            await InvokeAsync("DeleteEcSubscription", new object[] {
						userId,
						id});
        }

        /// <remarks/>
        public async Task UpdateEcSubscriptionAsync(TalleRex.EnterpriseServer.Base.Ecommerce.Subscription subscription, [XmlElement(IsNullable = true)] Nullable<int> quantity)
        {
            // The subscription goes into the array as an object reference. A null quantity is
            // boxed to a null reference, and the attribute marks it nillable.
            await InvokeAsync("UpdateEcSubscription", new object[] {
						subscription,
						quantity});
        }

        /// <remarks/>
        public async Task<decimal> GetSubscriptionBalanceAsync(int userId, int id)
        {
            object[] results = await InvokeAsync("GetSubscriptionBalance", new object[] {
						userId,
						id});
            return ((decimal)(results[0]));
        }

        /// <remarks/>
        public async Task<decimal> GetSubscriptionRevenueAsync(int userId, int id, bool whole)
        {
            // whole is sent as a plain bool after the two ids.
            object[] results = await InvokeAsync("GetSubscriptionRevenue", new object[] {
						userId,
						id,
						whole});
            return ((decimal)(results[0]));
        }

        /// <remarks/>
        public async Task<decimal> GetReactivationSurchargeAsync(int userId, int subscriptionId, int priceId, System.DateTime nextBillingAt)
        {
            // nextBillingAt is boxed as a DateTime value in fourth position, after priceId.
            object[] results = await InvokeAsync("GetReactivationSurcharge", new object[] {
						userId,
						subscriptionId,
						priceId,
						nextBillingAt});
            return ((decimal)(results[0]));
        }

        /// <remarks/>
        public async Task<decimal> GetSubscriptionSurchargeAsync(TalleRex.EnterpriseServer.Base.Ecommerce.Subscription subscription, [XmlElement(IsNullable = true)] Nullable<int> quantity)
        {
            // Takes the same subscription and optional quantity as UpdateEcSubscriptionAsync, so
            // one pair of values can be passed to both.
            object[] results = await InvokeAsync("GetSubscriptionSurcharge", new object[] {
						subscription,
						quantity});
            return ((decimal)(results[0]));
        }

        /// <remarks/>
        public async Task CancelEcSubscriptionAsync(int userId, int id, bool atEndOfPeriod, bool immediatly)
        {
            // atEndOfPeriod and immediatly are two separate bools sent as given. This method
            // places no rule on how they combine.
            await InvokeAsync("CancelEcSubscription", new object[] {
						userId,
						id,
						atEndOfPeriod,
						immediatly});
        }

        /// <remarks/>
        public async Task ReactivateEcSubscriptionAsync(int userId, int id, int priceId, int paymentProfileId, [XmlElement(IsNullable = true)] Nullable<int> quantity, System.DateTime nextBillingAt)
        {
            // Six values are sent. quantity may be null, and nextBillingAt goes last, after the
            // nullable quantity.
            await InvokeAsync("ReactivateEcSubscription", new object[] {
						userId,
						id,
						priceId,
						paymentProfileId,
						quantity,
						nextBillingAt});
        }

        /// <remarks/>
        public async Task ProcessEcSubscriptionRefundAsync(int userId, int id, [XmlElement(IsNullable = true)] Nullable<int> paymentProfileId, decimal amount, string comment)
        {
            // paymentProfileId may be null and is marked nillable. amount and comment follow it in
            // that order.
            await InvokeAsync("ProcessEcSubscriptionRefund", new object[] {
						userId,
						id,
						paymentProfileId,
						amount,
						comment});
        }

        /// <remarks/>
        public async Task ProcessEcSubscriptionOfflinePaymentAsync(int userId, int id, Int32? paymentProfileId, decimal amount, TalleRex.EnterpriseServer.Base.Ecommerce.EcInvoicePayments[] invoiceAmount, string comment, int[] attachmentId, TalleRex.EnterpriseServer.Base.Ecommerce.EsTransactionType transactionType, string checkNumber, bool offlineMode)
        {
            // Ten values are sent by position. comment and checkNumber are both strings, so
            // swapping them would compile and send each in the other's slot. transactionType is
            // boxed as its enum value.
            await InvokeAsync("ProcessEcSubscriptionOfflinePayment", new object[] {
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

        /// <remarks/>
        public async Task AdjustSubscriptionBalanceAsync(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            // Matches AdjustPaymentProfileBalanceAsync argument for argument. Only the operation
            // name differs.
            await InvokeAsync("AdjustSubscriptionBalance", new object[] {
						userId,
						id,
						amount,
						comment,
						attachmentId});
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.Ecommerce.TaxJarOrderPrice> GetNewSubscriptionPriceAsync(int userId, int planId, int priceId, TalleRex.EnterpriseServer.Base.Ecommerce.ProductOverriddenPrice overridenPrice, TalleRex.EnterpriseServer.Base.Ecommerce.EcAddonInfo[] addons, Nullable<int> subscriptionId, TalleRex.Providers.Ecommerce.TaxJarAddress address)
        {
            // Seven values are sent. overridenPrice, addons, subscriptionId and address can each
            // be null in the array.
            object[] results = await InvokeAsync("GetNewSubscriptionPrice", new object[] {
						userId,
						planId,
						priceId,
						overridenPrice,
						addons,
						subscriptionId,
						address});
            // The result is a TaxJarOrderPrice taken from the first reply element. A null passes
            // through.
            return ((TalleRex.Providers.Ecommerce.TaxJarOrderPrice)(results[0]));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.Ecommerce.TaxJarOrderPrice> GetNewSubscriptionSurchargeAsync(int userId, int planId, int priceId, TalleRex.EnterpriseServer.Base.Ecommerce.ProductOverriddenPrice overridenPrice, System.DateTime nextBillingAt, int packageId, TalleRex.EnterpriseServer.Base.Ecommerce.EcAddonInfo[] addons, Nullable<int> subscriptionId, TalleRex.Providers.Ecommerce.TaxJarAddress address)
        {
            // Takes the arguments of GetNewSubscriptionPriceAsync plus nextBillingAt and
            // packageId, which are inserted after overridenPrice. The array must keep that
            // placement.
            object[] results = await InvokeAsync("GetNewSubscriptionSurcharge", new object[] {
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

        /// <remarks/>
        public async Task NewSubscriptionAsync(int userId, int planId, int priceId, TalleRex.EnterpriseServer.Base.Ecommerce.ProductOverriddenPrice overriddenPrice, Int32? paymentProfileId, System.DateTime nextBillingAt, int packageId, TalleRex.EnterpriseServer.Base.Ecommerce.EcAddonInfo[] addons, Nullable<int> subscriptionId, TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address)
        {
            // Unlike the two price queries, this takes an EcSubscriptionBillingAddress rather than
            // a TaxJarAddress, so the same address must be built as each type separately.
            await InvokeAsync("NewSubscription", new object[] {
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

        /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.EcInvoiceExtended[]> GetSubscriptionNotPaidInvoicesAsync(int userId, int subscriptionId)
        {
            object[] results = await InvokeAsync("GetSubscriptionNotPaidInvoices", new object[] {
						userId,
						subscriptionId});
            // Returns the invoice array from the first reply element. A null passes through as
            // null.
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.EcInvoiceExtended[])(results[0]));
        }

        /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo> GetSubscriptionBriefInfoAsync(int userid, int subscriptionId)
        {
            object[] results = await InvokeAsync("GetSubscriptionBriefInfo", new object[] {
						userid,
						subscriptionId});
            // Returns a single SubscriptionsBriefInfo for one subscription.
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo)(results[0]));
        }

        /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo> GetSubscriptionsBriefInfoAsync(int userid)
        {
            object[] results = await InvokeAsync("GetSubscriptionsBriefInfo", new object[] {
						userid});
            // Returns the same SubscriptionsBriefInfo type but sends only userid, with no
            // subscription identifier.
            return ((TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo)(results[0]));
        }
    }
}
