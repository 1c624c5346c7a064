/*
 * Wraps the esEcommerce payment-profile, transaction and subscription endpoints as client calls on
 * a partial ServiceProxy class. Each call builds its route with EnviromentHelper.GetUri and posts
 * either a bare value or an anonymous object to it. Most operations come in pairs: the synchronous
 * form hands the request to AsyncHelpers.RunSync, and the Async form awaits the same request with
 * the same body. Both forms check the returned envelope's IsSuccess and throw the exception it
 * supplies, or otherwise return its Data. None of these methods reads or writes fields, so they
 * can be called in any order.
 */
using TalleRex.Base.BaseProxy.Helpers;
using System;
using System.Data;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Packages;


namespace TalleRex.EnterpriseServer.Client
{
	public partial class esEcommerce : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        #region Orders
        /// <summary>
        /// Posts the bare userid integer as the whole body rather than wrapping it in an object, so
        /// the endpoint gets a single value instead of a named field; the reply is read back as a
        /// PaymentProfileType.
        /// </summary>
        public PaymentProfileType GetDefaultPaymentProfileType(int userid)
        {
            // RunSync lets this non-async method get the result of SendPostRequestAsync, so it
            // works with the completed envelope instead of a Task.
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    PaymentProfileType, object>(EnviromentHelper.GetUri("esEcommerce/GetDefaultPaymentProfileType"),
                        userid));
            // On failure the envelope's own exception is thrown, so callers never get a default
            // PaymentProfileType in place of an error; Data is read only after this check passes.
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        /// <summary>
        /// Uses the same route and body as the synchronous form; awaiting the request instead of
        /// passing it to RunSync leaves the calling thread free while the request is pending.
        /// </summary>
        public async System.Threading.Tasks.Task<PaymentProfileType> GetDefaultPaymentProfileTypeAsync(int userid)
        {
            var ret = await SendPostRequestAsync<
                    PaymentProfileType, object>(EnviromentHelper.GetUri("esEcommerce/GetDefaultPaymentProfileType"),
                        userid);
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// The five arguments become properties of an anonymous object, and each property takes its
        /// name from its parameter, so paymenProfileId is sent under exactly that spelling and
        /// renaming a parameter renames what is sent. sortColumn, startRow and maximumRows are
        /// passed through with no null or range check, so a null sort column or a negative start
        /// row reaches the server as given.
        /// </summary>
        public DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    DataTable, object>(EnviromentHelper.GetUri("esEcommerce/GetPaymentProfileTransactionsDataSource"),
                        new { userId, paymenProfileId, sortColumn, startRow, maximumRows }));
            // A failed call throws here, so a null DataTable never stands in for an error status;
            // a successful reply whose Data is null is still returned as null.
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<DataTable> GetPaymentProfileTransactionsDataSourceAsync(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows)
        {
            var ret = await SendPostRequestAsync<
                    DataTable, object>(EnviromentHelper.GetUri("esEcommerce/GetPaymentProfileTransactionsDataSource"),
                        new { userId, paymenProfileId, sortColumn, startRow, maximumRows });
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// Takes only userId and paymenProfileId, with no sort or paging values, so called with the
        /// same identifiers as GetPaymentProfileTransactionsDataSource its result cannot depend on
        /// which page was asked for.
        /// </summary>
        public int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymenProfileId)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    int, object>(EnviromentHelper.GetUri("esEcommerce/GetPaymentProfileTransactionsDataSourceCount"),
                        new { userId, paymenProfileId }));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<int> GetPaymentProfileTransactionsDataSourceCountAsync(int userId, int paymenProfileId)
        {
            var ret = await SendPostRequestAsync<
                    int, object>(EnviromentHelper.GetUri("esEcommerce/GetPaymentProfileTransactionsDataSourceCount"),
                        new { userId, paymenProfileId });
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// Selects by transactionId together with userId but still yields a DataTable rather than a
        /// row object, so callers read the row from the table's Rows collection.
        /// </summary>
        public DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    DataTable, object>(EnviromentHelper.GetUri("esEcommerce/GetPaymentProfileTransactionsRow"),
                        new { userId, transactionId }));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<DataTable> GetPaymentProfileTransactionsRowAsync(int userId, int transactionId)
        {
            var ret = await SendPostRequestAsync<
                    DataTable, object>(EnviromentHelper.GetUri("esEcommerce/GetPaymentProfileTransactionsRow"),
                        new { userId, transactionId });
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// The balance comes back as a decimal. The lowercase userid parameter names the property
        /// that is sent, where most other calls here send userId.
        /// </summary>
        public decimal GetPaymentProfileBalance(int userid, int paymenProfileId)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    decimal, object>(EnviromentHelper.GetUri("esEcommerce/GetPaymentProfileBalance"),
                        new { userid, paymenProfileId }));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<decimal> GetPaymentProfileBalanceAsync(int userid, int paymenProfileId)
        {
            var ret = await SendPostRequestAsync<
                    decimal, object>(EnviromentHelper.GetUri("esEcommerce/GetPaymentProfileBalance"),
                        new { userid, paymenProfileId });
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// id and paymentProfileId both go into the body next to amount and comment, and amount is
        /// sent without any sign or zero check. The overload without type arguments is used because
        /// no data comes back to the caller.
        /// </summary>
        public void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/ProcessPaymentProfilePayment"),
                        new { userId, id, paymentProfileId, amount, comment }));
            // With no return value, this check is the only way a rejected payment shows up: the
            // failure surfaces solely as the thrown exception.
            if (!ret.IsSuccess) throw ret.GetException();
        }
        public async System.Threading.Tasks.Task ProcessPaymentProfilePaymentAsync(int userId, int id, int paymentProfileId, decimal amount, string comment)
        {
            var ret = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/ProcessPaymentProfilePayment"),
                        new { userId, id, paymentProfileId, amount, comment });
            if (!ret.IsSuccess) throw ret.GetException();
            
            
        }
        /// <summary>
        /// Unlike the online payment, paymentProfileId is nullable here, and a null goes into the
        /// body unchanged. attachmentId is forwarded as the given array, whether null, empty or
        /// holding duplicates, with no check in this client.
        /// </summary>
        public void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/ProcessPaymentProfileOfflinePayment"),
                        new { userId, id, paymentProfileId, amount, comment, attachmentId }));
            if (!ret.IsSuccess) throw ret.GetException();
        }
        public async System.Threading.Tasks.Task ProcessPaymentProfileOfflinePaymentAsync(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId)
        {
            var ret = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/ProcessPaymentProfileOfflinePayment"),
                        new { userId, id, paymentProfileId, amount, comment, attachmentId });
            if (!ret.IsSuccess) throw ret.GetException();
            
            
        }
        /// <summary>
        /// No payment profile id is sent, only id; amount and attachmentId pass through unchecked,
        /// so a zero or negative amount or a null array is left for the server to accept or reject.
        /// </summary>
        public void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/AdjustPaymentProfileBalance"),
                        new { userId, id, amount, comment, attachmentId }));
            if (!ret.IsSuccess) throw ret.GetException();
        }
        public async System.Threading.Tasks.Task AdjustPaymentProfileBalanceAsync(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            // Awaits the same request that the synchronous form passes to RunSync; the returned
            // Task completes with no value once the success check passes.
            var ret = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/AdjustPaymentProfileBalance"),
                        new { userId, id, amount, comment, attachmentId });
            if (!ret.IsSuccess) throw ret.GetException();
            
            
        }
        #endregion

        #region Subscription
        /// <summary>
        /// Like GetDefaultPaymentProfileType, this posts the bare userid, here reading back a bool.
        /// A false result is the server's answer on success, not a failure, because failures throw
        /// before Data is read.
        /// </summary>
        public bool IsSameBillingDates(int userid)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    bool, object>(EnviromentHelper.GetUri("esEcommerce/IsSameBillingDates"),
                        userid));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<bool> IsSameBillingDatesAsync(int userid)
        {
            var ret = await SendPostRequestAsync<
                    bool, object>(EnviromentHelper.GetUri("esEcommerce/IsSameBillingDates"),
                        userid);
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// parentId is nullable and a null is sent unchanged. canceled goes alongside it as a plain
        /// flag.
        /// </summary>
        public DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    DataTable, object>(EnviromentHelper.GetUri("esEcommerce/GetSubscriptionsDataSource"),
                        new { userId, parentId, canceled }));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<DataTable> GetSubscriptionsDataSourceAsync(int userId, int? parentId, bool canceled)
        {
            var ret = await SendPostRequestAsync<
                    DataTable, object>(EnviromentHelper.GetUri("esEcommerce/GetSubscriptionsDataSource"),
                        new { userId, parentId, canceled });
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// Returns the Subscription from the envelope; a successful reply that carries no Data
        /// gives null, so test the result before using it.
        /// </summary>
        public Subscription GetEcSubscription(int userId, int id)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    Subscription, object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscription"),
                        new { userId, id }));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<Subscription> GetEcSubscriptionAsync(int userId, int id)
        {
            var ret = await SendPostRequestAsync<
                    Subscription, object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscription"),
                        new { userId, id });
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// Posts userId alone as the body, where GetEcSubscription wraps userId and id in named
        /// properties, so the two requests have different body shapes.
        /// </summary>
        public Subscription[] GetEcSubscriptionsByUserId(int userId)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    Subscription[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscriptionsByUserId"),
                        userId));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<Subscription[]> GetEcSubscriptionsByUserIdAsync(int userId)
        {
            var ret = await SendPostRequestAsync<
                    Subscription[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscriptionsByUserId"),
                        userId);
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// parentId is a required int here, while GetSubscriptionsDataSource accepts it as
        /// nullable.
        /// </summary>
        public Subscription[] GetEcSubscriptionAddons(int userId, int parentId)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    Subscription[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscriptionAddons"),
                        new { userId, parentId }));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<Subscription[]> GetEcSubscriptionAddonsAsync(int userId, int parentId)
        {
            var ret = await SendPostRequestAsync<
                    Subscription[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscriptionAddons"),
                        new { userId, parentId });
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// The result is a nullable int: a null from a successful call passes straight to the
        /// caller, unlike a failed call, which throws. packageId is sent as the whole body.
        /// </summary>
        public int? GetEcSubscriptionIdByPackageId(int packageId)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    int?, object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscriptionIdByPackageId"),
                        packageId));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<int?> GetEcSubscriptionIdByPackageIdAsync(int packageId)
        {
            var ret = await SendPostRequestAsync<
                    int?, object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscriptionIdByPackageId"),
                        packageId);
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// Returns the caption string from Data as received, with no trimming or default applied.
        /// </summary>
        public string GetEcSubscriptionCaption(int userId, int id)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    string, object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscriptionCaption"),
                        new { userId, id }));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<string> GetEcSubscriptionCaptionAsync(int userId, int id)
        {
            var ret = await SendPostRequestAsync<
                    string, object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscriptionCaption"),
                        new { userId, id });
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }

        /// <summary>
        /// Returns user packages without any subscriptions for the specified plan
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="planid">Plan id</param>
        public PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid)
        {
            // The body carries userId and planid, and planid keeps its lowercase spelling in what
            // is sent.
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    PackageInfo[], object>(EnviromentHelper.GetUri("esEcommerce/GetPackagesWithoutSubscriptions"),
                        new { userId, planid }));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        /// <summary>
        /// Returns user packages without any subscriptions for the specified plan
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="planid">Plan id</param>
        public async System.Threading.Tasks.Task<PackageInfo[]> GetPackagesWithoutSubscriptionsAsync(int userId, int planid)
        {
            var ret = await SendPostRequestAsync<
                    PackageInfo[], object>(EnviromentHelper.GetUri("esEcommerce/GetPackagesWithoutSubscriptions"),
                        new { userId, planid });
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// packageId and planId make up the whole body, with no userId, unlike
        /// GetPackagesWithoutSubscriptions above it.
        /// </summary>
        public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    PackageAddonInfo[], object>(EnviromentHelper.GetUri("esEcommerce/GetPackageAddonsWithoutSubscriptions"),
                        new { packageId, planId }));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        public async System.Threading.Tasks.Task<PackageAddonInfo[]> GetPackageAddonsWithoutSubscriptionsAsync(int packageId, int planId)
        {
            var ret = await SendPostRequestAsync<
                    PackageAddonInfo[], object>(EnviromentHelper.GetUri("esEcommerce/GetPackageAddonsWithoutSubscriptions"),
                        new { packageId, planId });
            if (!ret.IsSuccess) throw ret.GetException();
            
            return ret.Data;
            
        }
        /// <summary>
        /// Sends the same body and expects the same result type as
        /// GetPackageAddonsWithoutSubscriptions; the two differ only in the route they post to.
        /// </summary>
        public PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId)
        {
            var ret = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<
                    PackageAddonInfo[], object>(EnviromentHelper.GetUri("esEcommerce/GetPackageAddonsWithSubscriptions"),
                        new { packageId, planId }));
            if (!ret.IsSuccess) throw ret.GetException();

            return ret.Data;
        }
        #endregion
    }
}
