/*
 * Reads and writes per-user price overrides for subscriptions, and records payments against a
 * subscription's unpaid invoices. Overrides are kept as an append-only history in
 * EcSubscriptionOverriddenPrice, and the newest row by Id is the current value. Every write goes
 * through the transaction-taking SetOverriddenPrice. It reads the current value with
 * GetOverriddenPriceValue inside that same transaction before it inserts anything. The public
 * setters open a RepeatableRead transaction around that step and commit it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.Providers;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        /// <summary>
        /// Inserts an EcInvoicePayments row for each unpaid invoice of the subscription, then sets
        /// that invoice's Status to 0. Every write is given the same transaction, which is
        /// committed only after the loop ends.
        /// </summary>
        public void ProcessSubscriptionNotPaidInvoicePayments(int userId, int id, int? transactionId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // An empty list skips the loop, and the commit then applies no writes.
                    var invoices = GetSubscriptionNotPaidInvoices(userId, id);
                    foreach (var invoice in invoices)
                    {
                        // Amount is copied from the invoice, so each payment row matches that
                        // invoice's amount, and a null transactionId is passed on as is.
                        new SqlCommandBuilder()
                            .AddObject(new
                            {
                                UserId = userId,
                                InvoiceId = invoice.Id,
                                TransactonId = transactionId,
                                Amount = invoice.Amount
                            })
                            .GetInsertCommand("EcInvoicePayments")
                            .ExecuteNonQuery(ConnectionString, transaction);

                        // Keyed on Id, so only this invoice's row changes.
                        new SqlCommandBuilder()
                            .AddObject(new
                            {
                                Id = invoice.Id,
                                Status = 0
                            })
                            .GetUpdateCommand("EcInvoices", "Id")
                            .ExecuteNonQuery(ConnectionString, transaction);
                    }

                    transaction.Commit();
                }
            }
        }

        public string GetSubscriptonProductNameSuffix(int subscriptionId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { subscriptionId })
                .GetCommand("SELECT dbo.GetSubscriptonProductNameSuffix(@subscriptionId)")
                .ExecuteScalar<string>(ConnectionString, null);
        }

        /// <summary>
        /// Works in two steps: it reads the subscription's priceid, then loads that price with
        /// GetProductPrice, and neither step uses a transaction.
        /// </summary>
        public ProductPrice GetSubscriptionPrice(int subscriptionId)
        {
            var priceId = new SqlCommandBuilder()
                 .AddObject(new { subscriptionId })
                 .GetCommand($"select priceid from EcSubscriptions where id=@subscriptionId;")
                 .ExecuteScalar<int>(ConnectionString, null);

            return GetProductPrice(priceId, null);
        }

        /// <summary>
        /// Opens a RepeatableRead transaction only so that both reads below share it. Nothing is
        /// written, so it is disposed without Commit.
        /// </summary>
        public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    return GetOverriddenPrice(userId, subscriptionId, transaction);
                }
            }
        }

        /// <summary>
        /// Makes two lookups in the same transaction, the Monthly value into Price and the SetupFee
        /// value into SetupFee.
        /// </summary>
        public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId, SqlTransaction transaction)
        {
            return new ProductOverriddenPrice
            {
                Price = GetOverriddenPriceValue(userId, subscriptionId, ProductPriceValueType.Monthly, transaction),
                SetupFee = GetOverriddenPriceValue(userId, subscriptionId, ProductPriceValueType.SetupFee, transaction)
            };
        }

        /// <summary>
        /// TOP 1 with ORDER BY Id DESC picks the newest history row for this user, subscription and
        /// value type. For example, rows Id 4 Price 10 and Id 9 Price 12 give 12.
        /// </summary>
        public decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    SubscriptionId = subscriptionId, 
                    UserId = userId,
                    ValueType = valueType
                })
                .GetCommand("SELECT TOP 1 Price FROM EcSubscriptionOverriddenPrice WHERE SubscriptionId=@subscriptionId AND UserId=@userId AND ValueType=@valueType ORDER BY Id DESC")
                .ExecuteScalar<decimal?>(ConnectionString, trans);
        }

        /// <summary>
        /// Appends a history row only when the value differs from the current one, so repeated
        /// saves of the same price add nothing. Saving null over an existing value inserts a null
        /// row, which clears the override. CreatedByUserId is the calling user, not userId.
        /// </summary>
        public void SetOverriddenPrice(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType, SqlTransaction trans)
        {
            var ownerId = SecurityContext.User.UserId;
            // CreatedOn stores local server time, not UTC.
            var dateModified = DateTime.Now;

            // Compares nullable decimals: null equals null, null differs from any value, and
            // decimal equality ignores scale. So a current 10 and a new 10.00 insert nothing,
            // while a current 10 and a new 12 insert a row.
            if (GetOverriddenPriceValue(userId, subscriptionId, valueType, trans) != price)
            {
                new SqlCommandBuilder()
                    .AddObject(new
                    {
                        SubscriptionId = subscriptionId,
                        UserId = userId,
                        Price = price,
                        CreatedByUserId = ownerId,
                        CreatedOn = dateModified,
                        ValueType = valueType
                    })
                    .GetInsertCommand("EcSubscriptionOverriddenPrice")
                    .ExecuteNonQuery(ConnectionString, trans);
            }
        }

        /// <summary>
        /// Wraps one compare-and-insert in its own RepeatableRead transaction and commits it.
        /// </summary>
        public void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    SetOverriddenPrice(userId, subscriptionId, price, valueType, transaction);

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Saves both values in one transaction. For a new subscription only the values that are
        /// given are written. For an existing one both are always passed on, so a null clears that
        /// override.
        /// </summary>
        public void SetOverriddenPrice(int userId, int subscriptionId, ProductOverriddenPrice overriddenPrice, bool forNewSubscritpion)
        {
            // A new subscription whose override is null or IsEmpty needs no rows, so the method
            // returns before it opens a connection.
            if (forNewSubscritpion && (overriddenPrice?.IsEmpty ?? true))
            {
                return;
            }

            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // For example, a new subscription with Price 20 and SetupFee null writes only
                    // a Monthly row. An existing subscription with a null overriddenPrice passes
                    // null for both types, and a null row is inserted only where a current value
                    // exists.
                    if (overriddenPrice?.Price != null || !forNewSubscritpion)
                    {
                        SetOverriddenPrice(userId, subscriptionId, overriddenPrice?.Price, ProductPriceValueType.Monthly, transaction);
                    }

                    if (overriddenPrice?.SetupFee != null || !forNewSubscritpion)
                    {
                        SetOverriddenPrice(userId, subscriptionId, overriddenPrice?.SetupFee, ProductPriceValueType.SetupFee, transaction);
                    }

                    transaction.Commit();
                }
            }
        }
    }
}
