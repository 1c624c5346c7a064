/*
 * Keeps overridden price and setup fee values per user and subscription as rows in
 * EcSubscriptionOverriddenPrice, where the row with the highest Id for a value type is the current
 * value. Setters read that current value and insert a new row only when the requested value
 * differs, so the table builds up a history of changes. Overloads with no transaction parameter
 * open a RepeatableRead unit of work and call the transaction-taking overloads inside it, so a
 * read and the insert that depends on it share one transaction.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data;

public partial class EcommerceDataProvider : DataProviderBase
{
    public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId)
    {
        using (var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
        {
            _ = unitOfWork.Connection;
            // No commit follows, because the reads change nothing; the transaction is disposed
            // when the using block ends.
            using (SqlTransaction trans = unitOfWork.Transaction)
                return GetOverriddenPrice(userId, subscriptionId, trans);
        }
    }

    public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId, SqlTransaction transaction)
    {
        // Two queries run in the same transaction, one per value type; either property stays null
        // when its lookup yields no value.
        return new ProductOverriddenPrice
        {
            Price = GetOverriddenPriceValue(userId, subscriptionId, ProductPriceValueType.Price, transaction),
            SetupFee = GetOverriddenPriceValue(userId, subscriptionId, ProductPriceValueType.SetupFee, transaction)
        };
    }

    public decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType,
        SqlTransaction trans = null)
    {
        var inputs = new
        {
            subscriptionId,
            userId,
            valueType
        };
        // Both value types are stored in the Price column and told apart only by ValueType; ORDER
        // BY Id DESC makes the newest row win, so an older override for the same pair is shadowed
        // rather than replaced.
        const string query = """
                             SELECT TOP 1 Price 
                             FROM EcSubscriptionOverriddenPrice
                             WHERE SubscriptionId=@subscriptionId AND UserId=@userId AND ValueType=@valueType 
                             ORDER BY Id DESC
                             """;

        var result = new SqlCommandBuilder()
            .AddObject(inputs)
            .GetCommand(query)
            .ExecuteScalar<decimal?>(ConnectionString, trans);

        return result;
    }

    public void SetOverriddenPrice(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType,
        SqlTransaction trans, SecurityContext securityContext)
    {
        int initiatorId = securityContext.User.UserId;
        // CreatedOn takes the server's local clock, not UTC.
        var createDate = DateTime.Now;

        // Nullable decimal comparison treats null and null as equal and a value and null as
        // different, so clearing an override inserts a NULL row, while 10.0 against a stored 10.00
        // counts as equal and inserts nothing.
        if (GetOverriddenPriceValue(userId, subscriptionId, valueType, trans) != price)
        {
            var inputs = new
            {
                subscriptionId,
                userId,
                price,
                CreatedByUserId = initiatorId,
                CreatedOn = createDate,
                valueType
            };
            const string command = "EcSubscriptionOverriddenPrice";

            new SqlCommandBuilder()
                .AddObject(inputs)
                .GetInsertCommand(command)
                .ExecuteNonQuery(ConnectionString, trans);
        }
    }

    public void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType,
        SecurityContext securityContext)
    {
        using (var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
        {
            _ = unitOfWork.Connection;
            using (SqlTransaction trans = unitOfWork.Transaction)
            {
                SetOverriddenPrice(userId, subscriptionId, price, valueType, trans,
                    securityContext);
                // Without this commit the insert is undone when the transaction is disposed.
                trans.Commit();
            }
        }
    }

    /// <summary>
    /// For a new subscription whose override is null or reports IsEmpty, nothing is opened or
    /// written. For an existing subscription a null member means leave unchanged and is skipped.
    /// For a new one both types are passed on, and a null there inserts nothing when the current
    /// value is also null. Example: a new subscription with Price 5 and SetupFee null writes one
    /// Price row.
    /// </summary>
    public void SetOverriddenPrice(int userId, int subscriptionId, ProductOverriddenPrice overriddenPrice,
        bool forNewSubscritpion, SecurityContext securityContext)
    {
        if (forNewSubscritpion && (overriddenPrice?.IsEmpty ?? true))
            return;
        using (var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
        {
            _ = unitOfWork.Connection;
            using (SqlTransaction trans = unitOfWork.Transaction)
            {
                if ((overriddenPrice?.Price != null || forNewSubscritpion))
                    SetOverriddenPrice(userId, subscriptionId, overriddenPrice?.Price, ProductPriceValueType.Price, trans,
                        securityContext);
                if ((overriddenPrice?.SetupFee != null || forNewSubscritpion))
                    SetOverriddenPrice(userId, subscriptionId, overriddenPrice?.SetupFee, ProductPriceValueType.SetupFee,
                        trans, securityContext);

                trans.Commit();
            }
        }
    }
}
