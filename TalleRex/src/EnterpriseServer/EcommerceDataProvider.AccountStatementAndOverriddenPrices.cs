/*
 * Reads a user's account statement data, marks a subscription's unpaid invoices as paid, and
 * manages per-subscription price overrides. The statement reads run inside the caller's UnitOfWork
 * transaction. The write methods open their own connection and RepeatableRead transaction, and
 * commit only after every step has run. Overrides form an append-only history:
 * GetOverriddenPriceValue reads the newest row, and every SetOverriddenPrice path ends in the
 * overload that appends a row only when the value changes.
 */
using System.Collections.Generic;
using System.Data;
using Microsoft.ApplicationBlocks.Data;
using System.Data.SqlClient;
using System;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using System.Linq;
using System.Transactions;
using System.Data.Common;
using TalleRex.CoreBase;
using TalleRex.EnterpriseServer.Data;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Data;
using TalleRex.CoreBase.Common;
using TalleRex.EnterpriseServer.Code.Model.Api;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        #region account statement

        /// <summary>
        /// Returns one entry per positive-amount transaction of type 2 for the user, each with its
        /// subscription's plan and addon names. When a charge has an Azure invoice, that invoice is
        /// attached as well.
        /// </summary>
        public List<AccountStatementCharge> GetAccountStateCharges(int userId, DateTime dateFrom, DateTime dateTo, UnitOfWork unitOfWork)
        {
            List<AccountStatementCharge> charges = new List<AccountStatementCharge>();

            // The date window is half-open: a row created exactly at dateTo is left for the next
            // period. The left joins keep charges that have no invoice item, which leaves
            // InvoiceId, AzureInvoiceId and Quantity null and makes ISNULL report IsAzure as 0.
            DataSet ds = SqlHelper.ExecuteDataset(unitOfWork.Transaction
                , CommandType.Text
                , @"
                    SELECT t.Id, t.UserId, t.Amount, t.SubscriptionId, t.CreatedAt
	                    , spd.PackagePlanName, spd.PackagePlanDescription
	                    , '' AS AddonComment
						, spd.PackageAddonPlanName AS AddonPlanName, spd.PackageAddonPlanDescription AS AddonPlanDescription
	                    , ISNULL(i.IsAzure, 0) AS IsAzure
	                    , i.Id AS InvoiceId
	                    , ai.Id AS AzureInvoiceId
	                    , ii.Quantity
                    FROM EcTransactions t
	                    JOIN EcSubscriptions s ON t.SubscriptionId = s.Id
						JOIN EcSubscriptionsPackageData spd ON s.Id = spd.SubscriptionId
	                    LEFT OUTER JOIN EcInvoiceItems ii ON t.Id = ii.TransactionId
	                    LEFT OUTER JOIN EcInvoices i ON ii.InvoiceId = i.Id
	                    LEFT OUTER JOIN AzureEcInvoices ai ON i.Id = ai.EcInvoiceId
                    WHERE  t.UserId=@UserId
	                    AND t.CreatedAt >= @DateFrom AND t.CreatedAt < @DateTo
	                    AND t.TransactionType = 2
	                    AND t.Amount > 0
                    "
                , new SqlParameter("@UserId", userId)
                , new SqlParameter("@DateFrom", dateFrom)
                , new SqlParameter("@DateTo", dateTo));

            ObjectUtils.FillCollectionFromDataView(charges, ds.Tables[0].DefaultView);

            foreach (AccountStatementCharge charge in charges)
            {
                // Only charges that carry an Azure invoice id cost an extra lookup, made as one
                // call per charge.
                if (charge.AzureInvoiceId.HasValue)
                {
                    charge.AzureEcInvoice = Code.Common.Singleton<AzureDataProvider>.Inst.GetAzureEcInvoice(charge.AzureInvoiceId.Value);
                }

            }
            return charges;
        }

        /// <summary>
        /// The opening balance is the sum of every amount in both transaction tables created
        /// strictly before onDate. For example, rows of 50 and 25 plus a payment profile row of -30
        /// give 45.
        /// </summary>
        public decimal GetAccountStateBalance(int userId, DateTime onDate, UnitOfWork unitOfWork)
        {
            object res = SqlHelper.ExecuteScalar(unitOfWork.Transaction
                , CommandType.Text
                , @"
                SELECT 
	                Sum(Amount) as CurrentBalance
                FROM (
	                SELECT UserId, Amount FROM EcTransactions
                    WHERE CreatedAt < @OnDate AND UserId=@UserId
	                UNION ALL SELECT UserId, Amount FROM EcPaymentProfileTransactions
                    WHERE CreatedAt < @OnDate AND UserId=@UserId
	                ) T
                "
                , new SqlParameter("@UserId", userId)
                , new SqlParameter("@OnDate", onDate));

            // SUM over no rows returns NULL, which arrives here as DBNull, so a user with no
            // history gets 0. Any other result is unboxed as a decimal.
            if (res != DBNull.Value)
            {
                return (decimal)res;
            }
            return 0;
        }
        #endregion

        #region invoices payments
        /// <summary>
        /// For each unpaid invoice of the subscription, this records a payment for the full invoice
        /// amount and then sets that invoice's balance to 0. All the inserts and updates share one
        /// transaction, so they are committed together.
        /// </summary>
        public void ProcessSubscriptionNotPaidInvoicePayments(int userId, int id, int? transactionId)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                using (SqlTransaction tran = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    foreach (EcInvoiceExtended invoice in GetSubscriptionNotPaidInvoices(userId, id))
                    {
                        // OrderId takes the invoice id, and transactionId may be null when there
                        // is no payment transaction to link.
                        new SqlCommandBuilder(new
                        {
                            userId, OrderId = invoice.Id, transactionId, amount = invoice.Amount
                        }).GetInsertCommand("EcInvoicePayments", new string[0]).ExecuteNonQuery(ConnectionString, tran);

                        new SqlCommandBuilder(new { invoice.Id, Balance = 0 }).GetUpdateCommand("EcInvoices", new string[] { "Id" }).ExecuteNonQuery(ConnectionString, tran);
                    }

                    tran.Commit();
                }
            }
        }
        #endregion

        #region Products


        /// <summary>
        /// Delegates to the database function dbo.GetSubscriptonProductNameSuffix and returns its
        /// scalar result as a string.
        /// </summary>
        public string GetSubscriptonProductNameSuffix(int subscriptionId)
        {
            var command = new SqlCommandBuilder(new { subscriptionId }).GetCommand("SELECT dbo.GetSubscriptonProductNameSuffix(@subscriptionId)");
            return command.ExecuteScalar<string>(ConnectionString);
        }


        /// <summary>
        /// Resolves the subscription's price in two steps: first its priceid column, then the full
        /// price record through GetProductPrice.
        /// </summary>
        public ProductPrice GetSubscriptionPrice(int subscriptionId)
        {
            int priceId = new SqlCommandBuilder(new { subscriptionId }).GetCommand("select priceid from EcSubscriptions where id=@subscriptionId;").
                ExecuteScalar<int>(ConnectionString);
            return GetProductPrice(priceId);
        }


        /// <summary>
        /// Wraps the transactional overload in a fresh RepeatableRead transaction, so the Price and
        /// SetupFee values are read under the same lock scope.
        /// </summary>
        public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                using (SqlTransaction tran = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    return GetOverriddenPrice(userId, subscriptionId, tran);
                }
            }
        }

        public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId, SqlTransaction transaction)
        {
            return new ProductOverriddenPrice
            {
                Price = GetOverriddenPriceValue(userId, subscriptionId, ProductPriceValueType.Price, transaction),
                SetupFee = GetOverriddenPriceValue(userId, subscriptionId, ProductPriceValueType.SetupFee, transaction)
            };
        }

        /// <summary>
        /// Rows are only ever appended, so the row with the highest Id is the current override for
        /// that value type. trans may be null, in which case the query does not join any caller
        /// transaction.
        /// </summary>
        public decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder(new { subscriptionId, userId, valueType }).GetCommand(
                "SELECT TOP 1 Price FROM EcSubscriptionOverriddenPrice WHERE SubscriptionId=@subscriptionId AND UserId=@userId AND ValueType=@valueType ORDER BY Id DESC")
                .ExecuteScalar<decimal?>(ConnectionString, trans);
        }

        /// <summary>
        /// The acting user is read from the security context on every call, even when no row ends
        /// up being written.
        /// </summary>
        public void SetOverriddenPrice(int userId, int subscriptionId, decimal? price,
            ProductPriceValueType valueType, SqlTransaction trans, Lazy<SecurityContext> securityContext)
        {
            int actionBy = securityContext.Value.User.UserId;
            DateTime actionDate = DateTime.Now;
            var actualoverriddenPrice = GetOverriddenPriceValue(userId, subscriptionId, valueType, trans);
            // A row is inserted only when the value differs, so setting 10 over a current 10
            // writes nothing. Setting null over a current 10 appends a null row, and that null row
            // becomes the newest value.
            if (actualoverriddenPrice != price)
            {
                new SqlCommandBuilder(new { subscriptionId, userId, price, CreatedByUserId = actionBy, CreatedOn = actionDate, valueType })
                    .GetInsertCommand("EcSubscriptionOverriddenPrice", new[] { "Id" })
                    .ExecuteNonQuery(ConnectionString, trans);
            }
        }

        /// <summary>
        /// Runs a single change in its own RepeatableRead transaction and commits it.
        /// </summary>
        public void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price,
            ProductPriceValueType valueType, Lazy<SecurityContext> securityContext)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                using (SqlTransaction tran = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    SetOverriddenPrice(userId, subscriptionId, price, valueType, tran, securityContext);
                    tran.Commit();
                }
            }
        }

        public void SetOverriddenPrice(int userId, int subscriptionId, ProductOverriddenPrice overriddenPrice, bool forNewSubscritpion, Lazy<SecurityContext> securityContext)
        {
            // For a new subscription, a missing or empty override means nothing to store.
            // Returning here also skips opening a connection and resolving the security context.
            if (forNewSubscritpion && (overriddenPrice?.IsEmpty ?? true))
            {
                return;
            }

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                using (SqlTransaction tran = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    // For existing subscriptions, a null member means leave that value as it is,
                    // so only the supplied values are written. For new subscriptions, both values
                    // go through, and a null one is inserted only if it differs from what is
                    // already stored.
                    if (overriddenPrice?.Price != null || forNewSubscritpion)
                        SetOverriddenPrice(userId, subscriptionId, overriddenPrice?.Price, ProductPriceValueType.Price, tran, securityContext);

                    if (overriddenPrice?.SetupFee != null || forNewSubscritpion)
                        SetOverriddenPrice(userId, subscriptionId, overriddenPrice?.SetupFee, ProductPriceValueType.SetupFee, tran, securityContext);

                    tran.Commit();
                }
            }
        }
        #endregion
    }
}
