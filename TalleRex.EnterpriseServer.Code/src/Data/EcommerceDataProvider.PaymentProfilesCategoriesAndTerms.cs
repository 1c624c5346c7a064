/*
 * Data-access methods for a payment-profile ledger, product categories, subscription billing
 * addresses, nexus addresses, invoice terms and products, with SQL built through
 * SqlCommandBuilder. Balance-changing methods open a Serializable unit of work, sum the profile's
 * existing ledger amounts as the start balance, insert one ledger row plus its attachment links
 * through CratePaymentProfileTransaction, and commit. Category and invoice-term updates and
 * deletes run integrity checks inside the same transaction before writing, and raise numbered
 * business errors when a check fails. UpdateProduct reconciles a product's stored prices with the
 * incoming list by PriceId within one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Common;
using SqlCommandBuilder = TalleRex.EnterpriseServer.Code.Data.SqlCommandBuilder;

#nullable disable

namespace TalleRex.EnterpriseServer.Code.Data;

public partial class EcommerceDataProvider : DataProviderBase
{
    /// <summary>
    /// Returns a single ledger row for the user, with an extra "Attachments" column holding the
    /// linked file ids as comma-separated text.
    /// </summary>
    public DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId)
    {
        // Reuses the user's full transaction listing query, with null passed as its second
        // argument, so this row has the same columns as the list view.
        var tbl = GetPaymentProfileTrransactionsCommand(userId, null);
        // Wrapping the listing as a derived table lets the Id filter apply to its output columns
        // without changing the inner SQL.
        tbl.CommandText = @"SELECT * FROM (
" + tbl.CommandText + @"
) T WHERE T.Id=@id
";
        tbl.Parameters.Add(new SqlParameter("@id", SqlDbType.Int) { Value = transactionId });
        var dt = tbl.FillDataTable(ConnectionString);
        // Attachments are read in a second query keyed by both transactionId and userId, so links
        // stored under another user are not returned.
        var attachmentIds = new SqlCommandBuilder().AddObject(new { transactionId, userId })
            .GetSelectCommand("EcPaymentProfileTransactionAttachments").Execute(ConnectionString, null, c =>
            {
                var lst = new List<int>();
                using (var rdr = c.ExecuteReader())
                {
                    while (rdr.Read())
                        lst.Add((int)rdr["FileId"]);
                }

                return lst;
            });

        // The column is added after the fill, so it is a string column. For files 4 and 9 the
        // value is "4,9", and with no attachments it is an empty string.
        dt.Columns.Add("Attachments");
        // Only the first row is filled in, because the Id filter is meant to match a single
        // transaction.
        dt.Rows[0]["Attachments"] = string.Join(",", attachmentIds);

        return dt;
    }


    /// <summary>
    /// Sums Amount over the profile's ledger rows and can run inside a caller's transaction. With
    /// no types, every row is summed.
    /// </summary>
    public decimal GetPaymentProfileTransactionsSum(int userId, int paymentProfileId, SqlTransaction transaction = null, params EsTransactionType[] types)
    {
        // Each enum value is written into the SQL as its integer. For example, two types with
        // values 2 and 5 give "AND TransactionType IN (2, 5)".
        var filter = types.Length == 0 ? "" : "AND TransactionType IN (" + string.Join(", ", types.Select(o => ((int)o).ToString())) + ")";
        return new SqlCommandBuilder().AddObject(new { userId, paymentProfileId })
            .GetCommand($@"SELECT SUM(Amount) as val
FROM EcPaymentProfileTransactions t
WHERE t.UserId = @userId AND t.PaymentProfileId=@paymentProfileId {filter}").ExecuteScalar<decimal>(ConnectionString, transaction);
    }

    /// <summary>
    /// Adds a manual ledger entry that moves the balance by amount. A zero or negative amount is
    /// recorded as AdjustmentDebit and a positive one as Credit.
    /// </summary>
    public void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
    {
        // Serializable isolation keeps the balance read and the insert atomic against other
        // postings to the same profile.
        using var uow = new UnitOfWork(ConnectionString, IsolationLevel.Serializable);
        var conn = uow.Connection;
        using var trans = uow.Transaction;
        // The starting balance is read inside the Serializable transaction, so no row it summed
        // can change and none can be added before commit. For example, start 100 and amount -30
        // give EndBalance 70.
        var start = GetPaymentProfileTransactionsSum(userId, id, trans);
        var item = new PaymentProfileTransaction()
        {
            Id = 0,
            Amount = amount,
            AttachmentId = attachmentId,
            Comment = comment,
            CreatedAt = DateTime.Now,
            StartBalance = start,
            EndBalance = start + amount,
            UserId = userId,
            PaymentProfileId = id,
            SubscriptionId = null,
            TransactionId = null,
            TransactionType = amount <= 0 ? PaymentProfileTransactionType.AdjustmentDebit : PaymentProfileTransactionType.Credit,
            TransactionPaymentProfileId = null
        };
        // The insert runs inside the same transaction as the balance read, and nothing persists
        // until the Commit below.
        CratePaymentProfileTransaction(item, trans);
        trans.Commit();
    }

    /// <summary>
    /// Inserts one ledger row and returns its identity Id, then inserts one attachment link per
    /// entry in AttachmentId, all on the caller's transaction.
    /// </summary>
    private int CratePaymentProfileTransaction(PaymentProfileTransaction item, SqlTransaction trans)
    {
        // AttachmentId is an array, so it is left out of the row's columns, and Id is excluded so
        // the database assigns it. SelectScopeIdentity then reads back the generated key.
        var newId = new SqlCommandBuilder().AddObject(item, ignoreProps: ["AttachmentId"]).GetInsertCommand("EcPaymentProfileTransactions", ["Id"])
            .SelectScopeIdentity(SqlDbType.Int).ExecuteScalar<int>(trans);

        // A null attachment array inserts no links, and each array entry yields its own link row
        // that points to the new Id.
        if (item.AttachmentId != null)
        {
            foreach (var a in item.AttachmentId)
            {
                new SqlCommandBuilder().AddObject(new { attachmentId = a, transactionId = newId, userId = item.UserId }).GetInsertCommand("EcPaymentProfileTransactionAttachments")
                    .ExecuteNonQuery(ConnectionString, trans);
            }
        }

        return newId;
    }

    /// <summary>
    /// Records a payment received outside the system as an OfflinePayment entry on profile id.
    /// paymentProfileId, which may be null, is stored as TransactionPaymentProfileId.
    /// </summary>
    public void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId)
    {
        using var uow = new UnitOfWork(ConnectionString, IsolationLevel.Serializable);
        var conn = uow.Connection;
        using var trans = uow.Transaction;
        // Start and end balances follow the same rule as in AdjustPaymentProfileBalance: the end
        // balance is the current sum plus amount.
        var start = GetPaymentProfileTransactionsSum(userId, id, trans);
        var item = new PaymentProfileTransaction()
        {
            Id = 0,
            Amount = amount,
            AttachmentId = attachmentId,
            Comment = comment,
            CreatedAt = DateTime.Now,
            StartBalance = start,
            EndBalance = start + amount,
            UserId = userId,
            PaymentProfileId = id,
            SubscriptionId = null,
            TransactionId = null,
            TransactionType = PaymentProfileTransactionType.OfflinePayment,
            TransactionPaymentProfileId = paymentProfileId
        };
        CratePaymentProfileTransaction(item, trans);
        trans.Commit();
    }

    /// <summary>
    /// Records a Payment ledger entry, then lets the caller's callback act run inside the same
    /// transaction and supply a reference string for that entry.
    /// </summary>
    public void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment, Func<int, SqlTransaction, string> act)
    {
        using var uow = new UnitOfWork(ConnectionString, IsolationLevel.Serializable);
        var conn = uow.Connection;
        using var trans = uow.Transaction;
        var start = GetPaymentProfileTransactionsSum(userId, id, trans);
        var item = new PaymentProfileTransaction()
        {
            Id = 0,
            Amount = amount,
            AttachmentId = null,
            Comment = comment,
            CreatedAt = DateTime.Now,
            StartBalance = start,
            EndBalance = start + amount,
            UserId = userId,
            PaymentProfileId = id,
            SubscriptionId = null,
            TransactionId = null,
            TransactionType = PaymentProfileTransactionType.Payment,
            TransactionPaymentProfileId = paymentProfileId
        };
        // The row is inserted before the callback runs, so act sees the new entry within the
        // transaction. If act throws, the transaction is never committed.
        var newId = CratePaymentProfileTransaction(item, trans);

        // act receives the profile id and the open transaction. A null act, or a null result,
        // leaves the row without a reference.
        var ltrans = act != null ? act(id, trans) : null;

        if (ltrans != null)
        {
            // Writes the returned string into the ltrans column of the new row, matched by both Id
            // and UserId.
            new SqlCommandBuilder().AddObject(new { userId, id = newId, ltrans })
                .GetUpdateCommand("EcPaymentProfileTransactions", ["Id", "UserId"])
                .ExecuteNonQuery(trans);
        }

        trans.Commit();
    }

    /// <summary>
    /// Inserts a category, with Id excluded from the column list, in its own transaction.
    /// </summary>
    public void CreateEcProductCategory(ProductCategory category)
    {
        using var conn = new SqlConnection(ConnectionString);
        conn.Open();
        using (var tr = conn.BeginTransaction())
        {
            new SqlCommandBuilder().AddObject(category)
                .GetInsertCommand("EcProductCategories", ["Id"]).ExecuteNonQuery(tr);
            tr.Commit();
        }
    }

    /// <summary>
    /// Walks up the parent chain from the proposed parent and returns false if it reaches id. For
    /// example, setting category 5's parent to 8 when 8's parent is 5 returns false. The walk ends
    /// with true at a category whose ParentId is null.
    /// </summary>
    private bool AllowUpdateParentProductCategory(int id, int? parentid, SqlTransaction trans = null)
    {
        while (parentid.HasValue)
        {
            if (parentid == id)
                return false;

            var p = GetEcProductCategory(parentid.Value, trans);

            parentid = p.ParentId;
        }

        return true;
    }

    /// <summary>
    /// Updates a category and rejects the change with error -4118 when the new parent would put the
    /// category inside its own subtree.
    /// </summary>
    public void UpdateEcProductCategory(ProductCategory category)
    {
        using (var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
        {
            var conn = uow.Connection;
            var tr = uow.Transaction;
            // The chain check runs before the update, so a rejected parent leaves the row
            // unchanged.
            if (!AllowUpdateParentProductCategory(category.Id, category.ParentId))
            {
                throw BusinessErrorCodes.Exception(-4118);
            }

            new SqlCommandBuilder().AddObject(category)
                .GetUpdateCommand("EcProductCategories", ["Id"]).ExecuteNonQuery(tr);
            tr.Commit();
        }
    }

    /// <summary>
    /// Deletes a category only when no category names it as parent. Otherwise it raises -4117, so
    /// children are never left pointing at a missing row.
    /// </summary>
    public void DeleteEcProductCategory(int id)
    {
        using (var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
        {
            var conn = uow.Connection;
            using var tr = uow.Transaction;
            if (new SqlCommandBuilder().AddObject(new { parentId = id })
                .GetSelectCommand("EcProductCategories").Any(tr))
            {
                throw BusinessErrorCodes.Exception(-4117);
            }

            new SqlCommandBuilder().AddObject(new { id })
                .GetDeleteCommand("EcProductCategories", ["Id"]).ExecuteNonQuery(tr);
            tr.Commit();
        }
    }

    /// <summary>
    /// Loads one category by id, optionally within the caller's transaction, which lets the
    /// parent-chain walk read through it.
    /// </summary>
    public ProductCategory GetEcProductCategory(int id, SqlTransaction trans = null)
    {
        return new SqlCommandBuilder().AddObject(new { id })
            .GetSelectCommand("EcProductCategories")
            .First<ProductCategory>(ConnectionString, trans);
    }

    /// <summary>
    /// Returns every category whose UserId matches.
    /// </summary>
    public ProductCategory[] GetEcProductCategories(int userId)
    {
        return new SqlCommandBuilder().AddObject(new { userId })
            .GetSelectCommand("EcProductCategories")
            .All<ProductCategory>(ConnectionString).ToArray();
    }

    /// <summary>
    /// Add-on subscriptions share their parent's billing address, so for an add-on the lookup uses
    /// ParentId. Otherwise it uses subscriptionId, including when the subscription is not found.
    /// Returns null if no address row exists.
    /// </summary>
    public EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int subscriptionId)
    {
        var sub = GetEcSubscription(userId, subscriptionId);
        return new SqlCommandBuilder().AddObject(new { userId, subscriptionId = sub?.IsAddon() == true ? sub.ParentId : subscriptionId })
            .GetSelectCommand("EcSubscriptionBillingAddresses")
            .All<EcSubscriptionBillingAddress>(ConnectionString).FirstOrDefault();
    }

    public void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
    {
        using var conn = new SqlConnection(ConnectionString);
        conn.Open();
        using (var tr = conn.BeginTransaction())
        {
            new SqlCommandBuilder().AddObject(address)
                .GetInsertCommand("EcSubscriptionBillingAddresses", ["Id"]).ExecuteNonQuery(tr);
            tr.Commit();
        }
    }

    /// <summary>
    /// Updates the address row matched by Id, in a RepeatableRead unit of work.
    /// </summary>
    public void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
    {
        using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
        var conn = uow.Connection;
        using var tr = uow.Transaction;
        new SqlCommandBuilder().AddObject(address)
            .GetUpdateCommand("EcSubscriptionBillingAddresses", ["Id"]).ExecuteNonQuery(tr);
        tr.Commit();
    }

    /// <summary>
    /// Loads one nexus address by Id.
    /// </summary>
    public TaxJarAddress GetEcNexusAddress(int id)
    {
        return new SqlCommandBuilder().AddObject(new { id })
            .GetSelectCommand("EcNexusAddresses")
            .First<TaxJarAddress>(ConnectionString);
    }

    public TaxJarAddress[] GetEcNexusAddresses()
    {
        return new SqlCommandBuilder()
            .GetSelectCommand("EcNexusAddresses")
            .All<TaxJarAddress>(ConnectionString).ToArray();
    }

    /// <summary>
    /// IdString is not written as a column, and Id is excluded from the insert.
    /// </summary>
    public void CreateEcNexusAddress(TaxJarAddress address)
    {
        using var conn = new SqlConnection(ConnectionString);
        conn.Open();
        using (var tr = conn.BeginTransaction())
        {
            new SqlCommandBuilder().AddObject(address, ignoreProps: ["IdString"])
                .GetInsertCommand("EcNexusAddresses", ["Id"]).ExecuteNonQuery(tr);

            tr.Commit();
        }
    }

    /// <summary>
    /// Deletes the nexus address whose id matches.
    /// </summary>
    public void DeleteEcNexusAddress(int id)
    {
        using (var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
        {
            var conn = uow.Connection;
            using var tr = uow.Transaction;
            new SqlCommandBuilder().AddObject(new { id })
                .GetDeleteCommand("EcNexusAddresses").ExecuteNonQuery(tr);

            tr.Commit();
        }
    }

    /// <summary>
    /// Updates every mapped column except IdString, keyed by Id.
    /// </summary>
    public void UpdateEcNexusAddress(TaxJarAddress address)
    {
        using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
        var conn = uow.Connection;
        using var tr = uow.Transaction;
        new SqlCommandBuilder().AddObject(address, ignoreProps: ["IdString"])
            .GetUpdateCommand("EcNexusAddresses", ["Id"]).ExecuteNonQuery(tr);

        tr.Commit();
    }

    #region Invoice Terms

    /// <summary>
    /// Inserts a term, with TermId excluded from the column list.
    /// </summary>
    public void CreateEcInvoiceTerm(InvoiceTerm term)
    {
        using var conn = new SqlConnection(ConnectionString);
        conn.Open();
        using (var tr = conn.BeginTransaction())
        {
            new SqlCommandBuilder().AddObject(term)
                .GetInsertCommand("EcInvoiceTerms", ["TermId"]).ExecuteNonQuery(tr);

            tr.Commit();
        }
    }

    /// <summary>
    /// Only TermName and TermDays are written, keyed by TermId, so IsDefault can be changed only
    /// through SetEcDefaultInvoiceTerm.
    /// </summary>
    public void UpdateEcInvoiceTerm(InvoiceTerm term)
    {
        using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
        var conn = uow.Connection;
        using var tr = uow.Transaction;
        new SqlCommandBuilder().AddObject(new { term.TermId, term.TermName, term.TermDays })
            .GetUpdateCommand("EcInvoiceTerms", ["TermId"]).ExecuteNonQuery(tr);
        tr.Commit();
    }

    /// <summary>
    /// A single UPDATE sets IsDefault to 1 on the matching term and to 0 on every other term. An id
    /// that matches no term leaves every term non-default.
    /// </summary>
    public void SetEcDefaultInvoiceTerm(int id)
    {
        using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
        var conn = uow.Connection;
        using var tr = uow.Transaction;
        new SqlCommandBuilder().AddObject(new { id })
            .GetCommand("UPDATE EcInvoiceTerms SET IsDefault = CASE WHEN TermId = @id THEN 1 ELSE 0 END")
            .ExecuteNonQuery(tr);
        tr.Commit();
    }

    /// <summary>
    /// Deletes a term unless it is the default term (error -4120) or a credit-limit-policy user
    /// setting refers to it (error -4119). Both checks run in the same transaction as the delete.
    /// </summary>
    public void DeleteEcInvoiceTerm(int id)
    {
        using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
        var conn = uow.Connection;
        using var tr = uow.Transaction;
        if (new SqlCommandBuilder().AddObject(new { termId = id, isDefault = true })
            .GetSelectCommand("EcInvoiceTerms").Any(tr))
        {
            throw BusinessErrorCodes.Exception(-4120);
        }

        // The setting value is converted to nvarchar(max) and compared with the id as text. For
        // example, term 7 matches a PropertyValue of "7".
        if (new SqlCommandBuilder().AddObject(new
        {
            SettingsName = UserSettings.EC_CREDIT_LIMIT_POLICY,
            PropertyName = UserSettings.EC_CREDIT_LIMIT_POLICY_InvoiceTerms,
            PropertyValue = id.ToString()
        })
        .GetCommand(@"SELECT * FROM UserSettings 
WHERE SettingsName=@SettingsName AND PropertyName=@PropertyName AND CONVERT(nvarchar(max), PropertyValue)=@PropertyValue ")
        .Any(tr))
        {
            throw BusinessErrorCodes.Exception(-4119);
        }

        new SqlCommandBuilder().AddObject(new { termId = id })
            .GetDeleteCommand("EcInvoiceTerms").ExecuteNonQuery(tr);
        tr.Commit();
    }

    public InvoiceTerm[] GetEcInvoiceTerms()
    {
        return new SqlCommandBuilder()
            .GetSelectCommand("EcInvoiceTerms")
            .All<InvoiceTerm>(ConnectionString).ToArray();
    }

    public InvoiceTerm GetEcInvoiceTerm(int id)
    {
        return new SqlCommandBuilder().AddObject(new { termId = id })
            .GetSelectCommand("EcInvoiceTerms")
            .First<InvoiceTerm>(ConnectionString);
    }

    #endregion

    #region Products

    /// <summary>
    /// Inserts a product and all of its prices in one transaction. A null product throws before any
    /// connection is opened.
    /// </summary>
    public void CreateProduct(Product product)
    {
        ArgumentNullException.ThrowIfNull(product, nameof(product));

        using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
        var conn = uow.Connection;
        var tr = uow.Transaction;
        new SqlCommandBuilder().AddObject(product)
            .GetInsertCommand("EcProducts").ExecuteNonQuery(tr);
        // Each price is stamped with the product's PlanId before insert, so incoming prices need
        // not carry it.
        foreach (var price in product.Prices)
        {
            price.PlanId = product.PlanId;
            CreateProductPrice(price, tr);
        }
        tr.Commit();
    }

    /// <summary>
    /// Updates the product row keyed by PlanId, then reconciles prices against the stored list. For
    /// example, stored prices {1, 2} and incoming {2, 0} delete price 1, update price 2 and create
    /// one new price.
    /// </summary>
    public void UpdateProduct(Product product)
    {
        using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
        var conn = uow.Connection;
        var tr = uow.Transaction;
        new SqlCommandBuilder().AddObject(product)
            .GetUpdateCommand("EcProducts", ["PlanId"]).ExecuteNonQuery(tr);

        // Stored prices are read inside the transaction, so the three passes below work from one
        // consistent list.
        var prices = GetProductPrices(product.PlanId, false, tr);
        // Stored prices whose PriceId appears nowhere in the incoming list are deleted.
        foreach (var del in prices.Where(o => product.Prices.TrueForAll(o1 => o1.PriceId != o.PriceId)))
        {
            DeleteProductPrice(del.PriceId, tr);
        }

        // The join keeps the incoming version of each price whose PriceId also exists in storage.
        // ToList evaluates the join before any updates run.
        foreach (var upd in product.Prices.Join(prices, mp => mp.PriceId, dp => dp.PriceId, (mp, dp) => mp).ToList())
        {
            UpdateProductPrice(upd, tr);
        }

        // PriceId 0 marks a new price. New prices never match a stored PriceId, so the delete and
        // update passes do not touch them.
        foreach (var crt in product.Prices.Where(o => o.PriceId == 0))
        {
            crt.PlanId = product.PlanId;
            var prId = CreateProductPrice(crt, tr);

            // Only a new top-level price, one with no ParentPriceId, is copied to add-ons.
            if (!crt.ParentPriceId.HasValue)
            {
                // Each add-on product of this plan gets a zero-price row linked back through
                // ParentPriceId and ParentPlanId.
                foreach (var addon in GetAddonProducts(product.PlanId, true, null, tr))
                {
                    var nprice = crt;
                    nprice.PlanId = addon.PlanId;
                    nprice.Price = 0;
                    nprice.ParentPriceId = prId;
                    nprice.ParentPlanId = product.PlanId;
                    CreateProductPrice(nprice, tr);
                }
            }


        }
        // All product and price writes, including the add-on copies, commit together.
        tr.Commit();
    }

    #endregion
}
