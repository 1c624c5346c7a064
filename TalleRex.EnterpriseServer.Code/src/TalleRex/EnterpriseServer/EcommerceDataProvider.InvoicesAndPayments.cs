/*
 * Data access for subscription billing: raising charges, taking payments, cancelling subscriptions
 * and reading invoices, all against the subscription, transaction, invoice and package tables.
 * Every charge or cancellation writes a row to the transaction ledger, and the running sum of that
 * ledger per subscription is the balance that later payments settle. Multi-step writes open their
 * own connection and a repeatable-read transaction, and pass it down to helpers such as
 * GetEcSubscription, SubscriptionAddCharge and UpdatePackageStatus. Selectors such as
 * GetNeedChargeAzureInvoices, GetNeedChargeSubscriptions and GetNeedPaymentSubscriptions return
 * the rows that the charge, payment and cancel methods then handle one by one. Addons roll up to
 * their parent through ISNULL(ParentId, Id), so a parent's balance and invoices cover its addons.
 */
using TalleRex.EnterpriseServer.Data;
using TalleRex.EnterpriseServer.Library.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TalleRex.EnterpriseServer.Code.Common;
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Contracts.Library.Common;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CRM;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using Item = TalleRex.EnterpriseServer.Base.Ecommerce.Item;
using System.Data.Common;
using System.Security.Cryptography;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Extensions;
using TalleRex.EnterpriseServer.Data.EF;
using TalleRex.Providers.Extensions;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.Providers.Ecommerce;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
	public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
	{
		/// <summary>
		/// Charges one Azure invoice to its subscription. It records a Charge ledger entry for the
		/// invoice amount, then adds an invoice item that links the invoice to that entry and
		/// carries the product's tax category. The product is found through subscription, then
		/// price, then plan.
		/// </summary>
		public void SubscriptionAddAzureInvoiceCharge(int userid, int invoiceId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();
				using (var trans = conn.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					var invoice = new SqlCommandBuilder()
						.AddObject(new { invoiceId, userid })
						.GetSelectCommand("EcInvoices")
						.First<EcInvoice>(trans, null);

					// already exists
					var isChargeExists = new SqlCommandBuilder()
						.AddObject(new { invoiceId, userid })
						.GetSelectCommand("EcInvoiceItems")
						.Any(trans);

					// Any existing item means the invoice was already charged, so the method
					// returns without committing and nothing is written. This is what stops a
					// repeated run from charging twice; GetNeedChargeAzureInvoices selects only
					// invoices with no items.
					if(isChargeExists)
						return;

					if (!invoice.SubscriptionId.HasValue)
						throw new InvalidOperationException("SubscriptionId is null");
					var subscription = GetEcSubscription(userid, invoice.SubscriptionId.Value);
					var productPrice = GetProductPrice(subscription.PriceId, trans);
					var product = GetProduct(productPrice.PlanId, transaction: trans);
					// A null invoice amount is charged as 0.
					var transactionId = SubscriptionAddCharge(subscription, invoice.Amount.GetValueOrDefault(), invoice.Comment, trans);

					new SqlCommandBuilder()
						.AddObject(new
						{
							InvoiceId = invoiceId,
							UserId = userid,
							TransactionId = transactionId,
							tax = 1,
							NomenclatureCode = (string)null,
							TaxCategory = (string)null,
							SalePrice = invoice.Amount.GetValueOrDefault(),
							TaxJarCategory = product.TaxCategory,
						})
						.GetProcedureCommand("AddEcInvoiceItem")
						.ExecuteNonQuery(trans);
					trans.Commit();
				}
			}
		}

		/// <summary>
		/// Settles a subscription's outstanding balance through the caller's addPayment delegate,
		/// passing the negated balance. A success reactivates a suspended package and clears the
		/// failure date. A failure starts or continues the overdue clock and can suspend the
		/// package.
		/// </summary>
		public void SubscriptionAddPayment(int userId, int id, int activePackageStatus, int inactivePackageStatus, int overdueDays, Action<Subscription, decimal, string> addPayment)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();
				using (var trans = conn.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					var item = GetEcSubscription(userId, id, trans);

					// Cancelled or archived subscriptions are skipped before any write.
					if (item.CanceledAt != null || item.ArchivedAt != null)
						return;

					var status = GetPackageStatus(item.PackageId, item.PackageAddonId, trans);

					// A positive ledger sum is the amount owed, since charges add positive
					// amounts.
					var amount = GetTransactionsSum(item.UserId, item.Id, true, trans);

					var firstFailedPaymentDate = new SqlCommandBuilder()
						.AddObject(new { userId, id })
						.GetCommand("SELECT FirstFailedPaymentDate FROM EcSubscriptions WHERE UserId=@userId AND id=@id")
						.ExecuteScalar<DateTime?>(ConnectionString);

					// Nothing is owed, so the method returns before commit, with no payment and no
					// status change.
					if (amount <= 0)
						return;

					try
					{
						addPayment(item, -amount, null);
					}
					catch(Exception)
					{
						// The rollback comes first, so the failure date, the suspension and the
						// email task below are written outside the transaction, through the
						// helpers' own connection, and they survive the rethrow.
						if (trans != null)
							trans.Rollback();

						if (!firstFailedPaymentDate.HasValue)
						{
							firstFailedPaymentDate = DateTime.Now;
							UpdateFirstFailedPaymentDate(userId, id, firstFailedPaymentDate);
						}

						// Example: with overdueDays = 7 and a first failure 8 days ago, 8 ≥ 7, so
						// the package is suspended and a PackageSuspended notice is queued. A
						// package that is already inactive gets no repeat notice.
						if (status != inactivePackageStatus)
						{
							var overdueDuration = DateTime.Now - firstFailedPaymentDate;
							var span = TimeSpan.FromDays(overdueDays);
							if (overdueDuration >= span)
							{
								UpdatePackageStatus(item.PackageId, item.PackageAddonId, inactivePackageStatus);
								Singleton<EcommerceController>.Inst.AddTaskSendEmailPaymentNotification(userId, id, PaymentNotificationType.PackageSuspended, amount);
							}
						}
						// The payment error is passed on to the caller after the overdue
						// bookkeeping.
						throw;
					}

					if (status == inactivePackageStatus)
						UpdatePackageStatus(item.PackageId, item.PackageAddonId, activePackageStatus, trans);

					// After a successful payment the failure date is cleared, so the next failure
					// starts a new overdue period.
					if (firstFailedPaymentDate.HasValue)
						UpdateFirstFailedPaymentDate(userId, id, null, trans);

					trans.Commit();
				}
			}
		}

		/// <summary>
		/// Writes FirstFailedPaymentDate for the row keyed by id and userId; passing null clears
		/// it. With no transaction it runs on its own connection.
		/// </summary>
		static void UpdateFirstFailedPaymentDate(int userId, int id, DateTime? firstFailedPaymentDate, SqlTransaction transaction = null)
		{
			var parameters = new { userId, id, firstFailedPaymentDate };
			new SqlCommandBuilder()
				.AddObject(parameters)
				.GetUpdateCommand("EcSubscriptions", "id", "userId")
				.ExecuteNonQuery(ConnectionString, transaction);
		}

		/// <summary>
		/// Appends a Charge entry whose balances continue the ledger. Example: a balance of 20 and
		/// an amount of 15 give StartBalance 20 and EndBalance 35. It returns the id from
		/// CreateTransaction, which callers store on invoice items.
		/// </summary>
		int SubscriptionAddCharge(Subscription item, decimal amount, string comment, SqlTransaction transaction)
		{
			var balance = GetTransactionsSum(item.UserId, item.Id, true, transaction);
			return CreateTransaction(new EsTransaction
			{
				SubscriptionId = item.Id,
				UserId = item.UserId,
				Amount = amount,
				StartBalance = balance,
				EndBalance = balance + amount,
				Comment = comment,
				TransactionType = EsTransactionType.Charge,
			}, transaction);
		}

		/// <summary>
		/// The LEFT JOIN with Id IS NULL keeps only Azure invoices that have no item yet, the same
		/// condition SubscriptionAddAzureInvoiceCharge checks before charging.
		/// </summary>
		public EcInvoice[] GetNeedChargeAzureInvoices()
		{
			var result = new SqlCommandBuilder().GetCommand(
				@"SELECT EcInvoices.*
FROM EcInvoices
LEFT JOIN EcInvoiceItems ON EcInvoiceItems.InvoiceId = EcInvoices.Id AND EcInvoiceItems.UserId = EcInvoices.UserId
WHERE
    EcInvoices.IsAzure = 1
    AND EcInvoiceItems.Id IS NULL").All<EcInvoice>(ConnectionString).ToArray();
			return result;
		}

		/// <summary>
		/// Returns top-level subscriptions that have Charge entries whose invoice item has no
		/// InvoiceId yet. The inner query groups by user and root id, so a parent with several such
		/// charges, its own or its addons', appears once.
		/// </summary>
		public Subscription[] GetNeedInvoiceSubscriptions()
		{
			var result = new SqlCommandBuilder()
				.AddObject(new { transactionType = (int)EsTransactionType.Charge})
				.GetCommand(
					@"SELECT EcSubscriptions.*
                    FROM EcSubscriptions
                    JOIN (SELECT EcTransactions.UserId, ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id) as SubscriptionId
                        FROM EcTransactions
                        JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId AND EcSubscriptions.UserId = EcTransactions.UserId
                        JOIN EcInvoiceItems ON EcInvoiceItems.TransactionId=EcTransactions.Id AND EcInvoiceItems.UserId=EcTransactions.UserId 
                        WHERE 
	                        EcTransactions.TransactionType=@transactionType
	                        AND EcInvoiceItems.InvoiceId IS NULL
                        GROUP BY  EcTransactions.UserId, ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id)) T 
                    ON T.SubscriptionId = EcSubscriptions.Id AND T.UserId = EcSubscriptions.UserId
                ")
				.All<Subscription>(ConnectionString).ToArray();
			return result;
		}

		/// <summary>
		/// Returns active subscriptions whose billing date has passed, plus new ones not yet due.
		/// The ORDER BY gives addons the key 0 and parents 1, so addons come first.
		/// </summary>
		public Subscription[] GetNeedChargeSubscriptions()
		{
			var parameters = new
			{
				date = DateTime.Now,
			};
			var result = new SqlCommandBuilder()
				.AddObject(parameters)
				.GetCommand(
					@"SELECT * 
                        FROM EcSubscriptions 
                        WHERE ArchivedAt IS NULL AND CanceledAt IS NULL 
                            AND (NextBillingAt <= @date OR (NextBillingAt > @date AND IsNew = 1))
                        ORDER BY CASE WHEN ParentId IS NULL THEN 1 ELSE 0 END").All<Subscription>(ConnectionString).ToArray();
			return result;
		}

		/// <summary>
		/// Returns top-level subscriptions with at least one ledger entry on themselves or their
		/// addons. The join to T matches on subscription id only.
		/// </summary>
		public Subscription[] GetNeedPaymentSubscriptions()
		{
			var result = new SqlCommandBuilder()
				.GetCommand(
					@"SELECT EcSubscriptions.* 
FROM EcSubscriptions 
JOIN (
	SELECT ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id) as SubscriptionId 
	FROM EcTransactions 
	JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId AND EcSubscriptions.UserId = EcTransactions.UserId
	GROUP BY ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id) --HAVING SUM(Amount) > 0
) T ON T.SubscriptionId=EcSubscriptions.Id
WHERE EcSubscriptions.ParentId IS NULL
")
				.All<Subscription>(ConnectionString).ToArray();
			return result;
		}

		/// <summary>
		/// Cancels a subscription now, or, when endOfPeriod is true, only if the subscription has
		/// CancelAtEndOfPeriod set; otherwise nothing is committed. The domain registrar deletion
		/// runs first, outside the transaction, whichever case applies.
		/// </summary>
		public void SubscriptionSetCanceled(int userid, int id, bool endOfPeriod, int packageInactiveStatus)
		{
			// Remove all domain registrators related to subscription
			Singleton<DomainRegistrarController>.Inst.DeleteBySubscriptionId(id);

			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();
				using (var trans = conn.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					var item = GetEcSubscription(userid, id, trans);
					if (!endOfPeriod || item.CancelAtEndOfPeriod)
					{
						// For a top-level subscription, each of its non-archived addons is
						// cancelled in the same transaction before the parent.
						if (item.ParentId == null)
						{
							// cancel subscription-addon
							foreach (var addon in new SqlCommandBuilder()
								.AddObject(new { ParentId = item.Id, ArchivedAt = DBNull.Value })
								.GetSelectCommand("EcSubscriptions")
								.All<Subscription>(ConnectionString, trans))
							{
								ProcessSubscriptionSetCanceled(userid, addon, packageInactiveStatus, trans);
							}
						}

						ProcessSubscriptionSetCanceled(userid, item, packageInactiveStatus, trans);

						trans.Commit();

						// The notification is sent after the commit, only when the cancellation
						// took place.
						Singleton<EcommerceController>.Inst.SendSubscriptionCancelledNotification(userid, id);
					}
				}
			}
		}

		/// <summary>
		/// Stamps CanceledAt, sets the package to the inactive status and appends a zero-amount
		/// SubscriptionCancel entry. Its start and end balances both equal the current balance, so
		/// the ledger records the event without changing what is owed.
		/// </summary>
		void ProcessSubscriptionSetCanceled(int userid, Subscription item, int packageInactiveStatus, SqlTransaction transaction)
		{
			var balance = GetTransactionsSum(userid, item.Id, true, transaction);

			var parameters = new
			{
				userid,
				item.Id,
				CanceledAt = DateTime.Now
			};
			new SqlCommandBuilder()
				.AddObject(parameters)
				.GetUpdateCommand("EcSubscriptions", "Id", "UserId")
				.ExecuteNonQuery(transaction);

			UpdatePackageStatus(item.PackageId, item.PackageAddonId, packageInactiveStatus, transaction);

			CreateTransaction(new EsTransaction
			{
				SubscriptionId = item.Id,
				UserId = userid,
				Amount = 0,
				StartBalance = balance,
				EndBalance = balance,
				TransactionType = EsTransactionType.SubscriptionCancel,
				Comment = null,
			}, transaction);
		}

		/// <summary>
		/// Changes only the package status; the subscription row and the ledger are left as they
		/// are.
		/// </summary>
		public void InactiveSubscription(UserInfo customer, int subscriptionId, int inactiveStatus)
		{
			var item = GetEcSubscription(customer.UserId, subscriptionId);
			UpdatePackageStatus(item.PackageId, item.PackageAddonId, inactiveStatus);
		}

		/// <summary>
		/// Updates Packages by PackageId when there is no addon id, otherwise PackageAddons by
		/// PackageAddonId. The name passed with the parameters is always the other table's id
		/// column. With no transaction the update runs on its own connection.
		/// </summary>
		void UpdatePackageStatus(int? packageId, int? packageAddonId, int status, SqlTransaction transaction = null)
		{
			var parameters = new
			{
				PackageId = packageId,
				StatusId = status,
				PackageAddonId = packageAddonId,
			};
			new SqlCommandBuilder().AddObject(parameters, packageAddonId == null ? "PackageAddonId" : "PackageId")
				.GetUpdateCommand(packageAddonId == null ? "Packages" : "PackageAddons", packageAddonId == null ? "PackageId" : "PackageAddonId")
				.ExecuteNonQuery(ConnectionString, transaction);
		}

		/// <summary>
		/// Reads the status from the same table choice as UpdatePackageStatus; the addon id wins
		/// when both ids are set. The table and column names come only from fixed literals, and the
		/// id is a parameter.
		/// </summary>
		int GetPackageStatus(int? packageId, int? packageAddonId, SqlTransaction transaction = null)
		{
			var parameters = new
			{
				id = packageAddonId ?? packageId
			};

			var result = new SqlCommandBuilder()
				.AddObject(parameters)
				.GetCommand("SELECT TOP 1 StatusID FROM " + (packageAddonId == null ? "Packages" : "PackageAddons") + " WHERE " + (packageAddonId == null ? "PackageId" : "PackageAddonId") + "=@id")
				.ExecuteScalar<int>(ConnectionString, transaction);
			return result;
		}

		/// <summary>
		/// Finds the invoices behind charges made since the family's balance last reached zero or
		/// below, and before paymentTransactionId when one is given. Example: entries 10 (charge,
		/// end 50), 11 (payment, end 0) and 12 (charge, end 30), with payment 13. ST picks 11, so
		/// only the invoices of charge 12 are returned. With a null payment id there is no upper
		/// bound.
		/// </summary>
		public IEnumerable<EcInvoice> GetPaymentInvoices(int userId, int subscriptionId, int? paymentTransactionId)
		{
			var parameters = new
			{
				userId,
				subscriptionId,
				paymentTransactionId,
				type = (int)EsTransactionType.Charge,
			};

			return new SqlCommandBuilder()
				.AddObject(parameters)
				.GetCommand(
					@"SELECT EcInvoices.* 
FROM EcInvoices 
JOIN 
(SELECT DISTINCT
	InvoiceId
FROM EcInvoiceItems
JOIN EcTransactions  T ON T.Id = EcInvoiceItems.TransactionId
JOIN  EcSubscriptions S ON S.Id = T.SubscriptionId AND S.UserId=T.UserId
LEFT JOIN 
	(SELECT ISNULL(S.ParentId, S.Id) as Id, S.UserId, max(T.Id) as TransactionId
	FROM EcTransactions  T
	JOIN  EcSubscriptions S ON S.Id = T.SubscriptionId AND S.UserId=T.UserId
	WHERE T.EndBalance <= 0 AND (@paymentTransactionId IS NULL OR T.Id < ISNULL(@paymentTransactionId, -1))
	GROUP BY ISNULL(S.ParentId, S.Id), S.UserId) ST	ON ST.Id=ISNULL(S.ParentId, S.Id) AND ST.UserId=S.UserId
WHERE 
T.EndBalance > 0 
AND T.Id > ISNULL(ST.TransactionId, -1)
AND (@paymentTransactionId IS NULL OR T.Id < ISNULL(@paymentTransactionId, -1))
AND T.TransactionType=@type
AND T.UserId=@userId
AND ISNULL(S.ParentId, S.Id)=@subscriptionId) T ON T.InvoiceId = EcInvoices.Id")
				.All<EcInvoice>(ConnectionString);
		}

		public IEnumerable<TaxJarLineItem> GetInvoiceTaxItems(int userId, int invoiceId)
		{
			return new SqlCommandBuilder()
				.AddObject(new { userId, invoiceId })
				.GetProcedureCommand("GetEcInvoiceTaxItems").All<TaxJarLineItem>(ConnectionString);
		}

		/// <summary>
		/// Adds taxes to an invoice and charges the same amount to the subscription, so the ledger
		/// matches the invoice. Example: Amount 100, UnpaidAmount 100 and taxes 8 give 108 and 108
		/// plus a Charge of 8. A null Amount or UnpaidAmount stays null after the addition.
		/// </summary>
		public void AddInvoiceTaxesAmount(int userId, int invoiceId, int subscriptionId, decimal taxesAmount)
		{
			 using (var conn = new SqlConnection(ConnectionString))
			 {
				 conn.Open();
				 using (var trans = conn.BeginTransaction(IsolationLevel.RepeatableRead))
				 {
					 var invoice = new SqlCommandBuilder()
						 .AddObject(new { invoiceId, userId })
						 .GetSelectCommand("EcInvoices")
						 .First<EcInvoice>(trans, null);
					 new SqlCommandBuilder()
					 .AddObject(new
					 {
						 invoiceId,
						 userId,
						 Amount = invoice.Amount + taxesAmount,
						 UnpaidAmount = invoice.UnpaidAmount + taxesAmount,
						 taxesAmount
					 })
					 .GetUpdateCommand("EcInvoices", "Id", "UserId")
					 .ExecuteNonQuery(trans);

					 var subscription = GetEcSubscription(userId, subscriptionId, trans);
					 SubscriptionAddCharge(subscription, taxesAmount, string.Format("Taxes for invoice {0}", invoiceId), trans);

					 trans.Commit();
				 }
			 }
		}

		public EcInvoice GetEcInvoice(int userId, int invoiceId)
		{
			var invoice = new SqlCommandBuilder()
					.AddObject(new { invoiceId, userId })
					.GetSelectCommand("EcInvoices")
					.First<EcInvoice>(ConnectionString);
			return invoice;
		}

		public IEnumerable<InvoiceItem> GetInvoiceItems(int userId, int invoiceId)
		{
			return new SqlCommandBuilder()
				.AddObject(new { userId, invoiceId })
				.GetProcedureCommand("GetEcInvoiceItems").All<InvoiceItem>(ConnectionString);
		}

		/// <summary>
		/// Labels each payment by transaction type code as the CASE shows; any other code shows
		/// '-'. For checks the reference is the check number, and for every other type it is the
		/// gateway transaction id.
		/// </summary>
		public IEnumerable<InvoicePaymentItem> GetInvoicePaymentItems(int userId, int invoiceId)
		{
			return new SqlCommandBuilder()
				.AddObject(new { userId, invoiceId })
				.GetCommand(@"
                SELECT CASE 
                    WHEN TransactionType =0 THEN 'Payment'         
                    WHEN TransactionType =4 THEN 'Offline Payment' 
                    WHEN TransactionType =8 THEN 'Check'
                    WHEN TransactionType =9 THEN 'Wire transfer'
                    ELSE '-'
                END AS TransactionTypeName,
                CASE WHEN TransactionType =8 THEN T.CheckNumber ELSE T.TransactionId END AS TransactionReferenceId,
	            P.Amount, 
	            T.CreatedAt
                FROM EcInvoicePayments P
                    JOIN EcTransactions T ON T.Id = P.TransactionId
                WHERE P.UserId = @userId AND P.InvoiceId = @invoiceId")
				.All<InvoicePaymentItem>(ConnectionString);
		}

		/// <summary>
		/// Lists each invoice that one payment transaction paid, with the part of the payment
		/// applied to it.
		/// </summary>
		public IEnumerable<ReceiptPaymentItem> GetReceiptPaymentItems(int userId, int transactionId)
		{
			return new SqlCommandBuilder()
				.AddObject(new { userId, transactionId })
				.GetCommand(@"
                SELECT 
                  InvoiceId = EcInvoices.Id,
                  InvoiceAmount = EcInvoices.Amount,
                  CreatedAt = EcInvoices.CreatedAt,
                  Amount = EcInvoicePayments.Amount
                FROM [EcInvoicePayments] 
                  JOIN [EcInvoices] ON (EcInvoicePayments.InvoiceId = EcInvoices.Id AND EcInvoicePayments.UserId = EcInvoices.UserId)
                WHERE EcInvoicePayments.UserId = @userId AND EcInvoicePayments.TransactionId = @transactionId")
				.All<ReceiptPaymentItem>(ConnectionString);
		}
		
		/// <summary>
		/// Builds the subscription grid for one user. Placeholder {0} declares the decrypted
		/// payment profiles table, {1} picks the profile name, {2} is the addon setup price type,
		/// {3} filters by cancelled state and {4} sets the order. The price is the newest override
		/// of that type, if one exists, otherwise the plan price.
		/// </summary>
		public DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled)
		{
			var result = new SqlCommandBuilder()
				.AddObject(new { userId, parentId })
				.GetCommand(string.Format(@"
                {0}
                SELECT 
	                subscriptions.*,
	                sprd.Name as Term,
	                CASE WHEN subscriptions.PackageAddonId IS NULL THEN spd.PackagePlanName ELSE spd.PackageAddonPlanName END 
                        + dbo.GetSubscriptonProductNameSuffix(subscriptions.Id) as Product,
                    {1} as PaymentProfileName,
                    spd.PackageAddonQuantity AS Quantity,
                    ISNULL(balance.Amount, 0.0) as Balance,
                    ISNULL((SELECT TOP 1 Price FROM EcSubscriptionOverriddenPrice WHERE SubscriptionId=subscriptions.Id AND UserId=subscriptions.UserId AND ValueType={2} ORDER BY Id DESC), sprd.Price) 
                        as Price,
                    spd.PackagePlanName AS PackageName
                FROM EcSubscriptions subscriptions
                    JOIN EcSubscriptionsPackageData spd ON subscriptions.Id = spd.SubscriptionId
                    JOIN EcSubscriptionsPriceData sprd ON subscriptions.Id = sprd.SubscriptionId
                    LEFT JOIN @EcPaymentProfiles EcPaymentProfiles ON EcPaymentProfiles.Id = subscriptions.PaymentProfileId AND EcPaymentProfiles.UserId = subscriptions.UserId
                    LEFT JOIN (SELECT SUM(Amount) as Amount, ISNULL(s.ParentId, s.Id) as SubscriptionId FROM EcTransactions t JOIN EcSubscriptions s ON s.Id = t.SubscriptionId GROUP BY ISNULL(s.ParentId, s.Id)) balance ON balance.SubscriptionId=subscriptions.Id
                WHERE 
                    subscriptions.ArchivedAt IS NULL
                    AND subscriptions.UserId=@userid
                    AND ISNULL(subscriptions.ParentId, -1)= ISNULL(@parentId, -1)
                    AND {3}
                ORDER BY {4}", GetDeclarationsForEcPaymentProfilesDecrypted(), GetPaymentProfileExpression("EcPaymentProfiles"), (int) PackagePriceValueType.AddonSetupPrice, canceled ? "subscriptions.CanceledAt IS NOT NULL" : "subscriptions.CanceledAt IS NULL", parentId == null ? "CreatedAt DESC" : "Product ASC"))
				.FillDataTable(ConnectionString);
			// The ISNULL(-1) comparison makes a null parentId select top-level rows. For those,
			// each row then gets an Addons text such as "Product: Quantity, ..." from one
			// recursive query per row, covering non-cancelled addons only. The balance join
			// matches root ids, so addon rows show a balance of 0.
			if (parentId == null)
			{
				result.Columns.Add("Addons");
				foreach (DataRow row in result.Rows)
				{
					var addons = GetSubscriptionsDataSource(userId, (int)row["Id"], false);
					row["Addons"] = string.Join(", ", addons.Rows.Cast<DataRow>().Select(o => o["Product"] + ": " + o["Quantity"]));
				}
			}
			return result;
		}

		/// <summary>
		/// Loads one subscription by id and user. For an addon, the computed PaymentProfileId
		/// column takes the parent's profile.
		/// </summary>
		public Subscription GetEcSubscription(int userId, int id, SqlTransaction transaction = null)
		{
			return new SqlCommandBuilder()
				.AddObject(new { id, userId })
				.GetCommand(
					
					@"SELECT 
CASE WHEN s.ParentId IS NOT NULL THEN p.PaymentProfileId ELSE s.PaymentProfileId END as PaymentProfileId,
s.*
FROM EcSubscriptions s
LEFT JOIN EcSubscriptions p ON p.Id=s.ParentId AND p.UserId=s.UserId
WHERE s.Id=@id AND s.UserId=@userId
")
				.First<Subscription>(ConnectionString, transaction);
		}

		/// <summary>
		/// Returns the id of the package's main subscription, not an addon, among those not
		/// archived or cancelled.
		/// </summary>
		public int? GetEcSubscriptionIdByPackageId(int packageId)
		{
			return new SqlCommandBuilder()
				.AddObject(new { packageId })
				.GetCommand(@"SELECT 
Id
FROM EcSubscriptions
WHERE PackageID=@packageId AND PackageAddonId IS NULL AND ArchivedAt IS NULL AND CanceledAt IS NULL
")
				.First<int?>(ConnectionString);
		}
	}
}
