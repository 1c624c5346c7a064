/*
 * Serves balances, invoices, transactions, PDF documents (invoice, account statement, payment
 * receipt), monthly and date-based account statements, and TaxJar tax lookups for the ecommerce
 * controller. The report and PDF methods first load the calling user from the security context and
 * throw business error -4116 unless that user is an Administrator or Reseller. Records come from
 * _ecommerceDataProvider and are enriched with user details from _userController. PDF methods
 * build a document model and hand it to a generator together with _packageController and
 * _hostingEnvironment. Tax methods wrap a user in an EcommerceUser and run a delegate through its
 * TaxJar client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Data.SqlClient;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Ecommerce;

public partial class EcommerceController : IEcommerceController
{
    public decimal GetCurrentBalanceForUser(int userId)
    {
        // No role check here, unlike the report methods below; any caller can read any user's
        // balance by id.
        return _ecommerceDataProvider.GetCurrentBalanceForUser(userId);
    }

    public List<BalanceReportItem> GetBalanceReport()
    {
        var userId = _securityContext.User.UserId;
        var user = _userController.Value.GetUser(userId);

        if (user.Role != UserRole.Administrator && user.Role != UserRole.Reseller)
        {
            throw BusinessErrorCodes.Exception(-4116);
        }

        var balances = _ecommerceDataProvider.GetBalanceReport();

        // Each balance row costs one GetUser call, so a report of N rows makes N user lookups; the
        // caller's own user object is overwritten in the process.
        foreach (var t in balances)
        {
            user = _userController.Value.GetUser(t.UserId);

            t.UserName = user.UserName;
            // Built by simple concatenation, so a user with no first or last name gets a single
            // space.
            t.Name = user.FirstName + " " + user.LastName;
            t.Company = user.CompanyName;
            t.Phone = user.PrimaryPhone;
        }

        return balances;
    }

    public List<Base.Ecommerce.EcInvoice> GetPastDueInvoices(int daysPastDue)
    {
        var userId = _securityContext.User.UserId;
        var user = _userController.Value.GetUser(userId);

        if (user.Role != UserRole.Administrator && user.Role != UserRole.Reseller)
        {
            throw BusinessErrorCodes.Exception(-4116);
        }

        // Only the listed fields are copied from the extended rows into the base invoice type; any
        // other fields stay at their defaults.
        return _ecommerceDataProvider.GetPastDueInvoices(daysPastDue)
            .Select(extended => new Base.Ecommerce.EcInvoice
            {
                UserId = extended.UserId,
                Amount = extended.Amount,
                CreatedAt = extended.CreatedAt,
                IsAzure = extended.IsAzure,
                Comment = extended.Comment,
                Id = extended.Id,
                SubscriptionId = extended.SubscriptionId
            }).ToList();
    }

    public EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId)
    {
        var data = _ecommerceDataProvider.GetSubscriptionNotPaidInvoices(userId, subscriptionId);
        // Newest invoice first by creation time.
        return data.OrderByDescending(pi => pi.CreatedAt).ToArray();
    }

    public List<EcTransactionItem> GetEcTransactions(int userId, int? subscriptionId, bool openInvoices,
        DateTime? fromDate)
    {
        // Sorted by Date, newest first, before projection; the source property
        // TransactionIDCheckNumber is mapped onto TransactionIdCheckNumber.
        return _ecommerceDataProvider.GetTransactionsDataSourceFromDate(userId, subscriptionId, openInvoices, fromDate)
            .OrderByDescending(t => t.Date)
            .Select(t => new EcTransactionItem
            {
                Id = t.Id,
                InvoiceNo = t.InvoiceNo,
                Date = t.Date,
                Type = t.Type,
                Amount = t.Amount,
                Unpaid = t.Unpaid,
                SubscriptionProducts = t.SubscriptionProducts,
                PaymentProfile = t.PaymentProfile,
                Comment = t.Comment,
                TransactionIdCheckNumber = t.TransactionIDCheckNumber
            }).ToList();
    }

    public byte[] GetInvoicePdf(int invoiceId, int userId)
    {
        // userId_ is the caller and is used only for the role check; userId is the invoice owner
        // used for every lookup below.
        var userId_ = _securityContext.User.UserId;

        var user = _userController.Value.GetUser(userId_);

        if (user.Role != UserRole.Administrator && user.Role != UserRole.Reseller)
        {
            throw BusinessErrorCodes.Exception(-4116);
        }

        var paidInvoices = _ecommerceDataProvider.GetPaidInvoices();
        var invoice = _ecommerceDataProvider.GetEcInvoice(userId, invoiceId);

        Invoice document;

        // Azure invoices are built by the Azure subscriptions controller; the rest are built
        // locally from the owner's UserInfo.
        if (invoice.IsAzure)
        {
            document = _azureSubscriptionsController.Value.GetAzureInvoice(invoiceId, userId);
        }
        else
        {
            var userOwner = _userController.Value.GetUser(userId);
            document = GetInvoice(userId, invoiceId, userOwner);
        }

        var isPaid = paidInvoices.Any(pi => pi.Id == invoice.Id);

        var invoiceGenerator =
            new InvoicePdfGenerator(document, isPaid, _userController, _organizationController);
        var pdf = invoiceGenerator.GenerateDocument(_packageController, _hostingEnvironment);

        return pdf;
    }

    public byte[] GetAccountStatementPdf(int userId, int subscriptionId)
    {
        var userId_ = _securityContext.User.UserId;

        var user = _userController.Value.GetUser(userId_);

        if (user.Role != UserRole.Administrator && user.Role != UserRole.Reseller)
        {
            throw BusinessErrorCodes.Exception(-4116);
        }

        // The statement is always taken as of today, using the same 60-day window logic as the
        // bulk statements.
        var document = GetAccountStatementForUser(DateTime.Today, userId, subscriptionId);

        var statementGenerator =
            new AccountStatementPdfGenerator(document, _userController, _organizationController);
        var pdf = statementGenerator.GenerateDocument(_packageController, _hostingEnvironment);

        return pdf;
    }

    public byte[] GetPaymentReceiptPdf(int transactionId, int userId)
    {
        var userId_ = _securityContext.User.UserId;

        var user = _userController.Value.GetUser(userId_);

        if (user.Role != UserRole.Administrator && user.Role != UserRole.Reseller)
        {
            throw BusinessErrorCodes.Exception(-4116);
        }

        var paymentTransaction = _ecommerceDataProvider.GetTransaction(userId, transactionId);

        // Amount is the negated transaction amount, so a transaction amount of -100 prints as 100
        // on the receipt; the reference is the check number for check payments and the transaction
        // id otherwise.
        var document = new PaymentReceipt
        {
            Customer = _userController.Value.GetUser(userId),
            Date = paymentTransaction.CreatedAt,
            Amount = -paymentTransaction.Amount,
            TransactionTypeName = paymentTransaction.TransactionType.ToString(),
            TransactionReferenceId = paymentTransaction.TransactionType == EsTransactionType.Check
                ? paymentTransaction.CheckNumber
                : paymentTransaction.TransactionId,
            PaymentItems = _ecommerceDataProvider.GetReceiptPaymentItems(userId, transactionId).ToList()
        };

        // Whatever was paid beyond the listed items counts as overpayment, e.g. 100 paid against
        // items totalling 80 gives 20.
        document.OverpaymentAmount = document.Amount - document.TotalPaymentItemsAmount;

        var receiptGenerator = new PaymentReceiptPdfGenerator(document, _userController, _organizationController);
        var pdf = receiptGenerator.GenerateDocument(_packageController, _hostingEnvironment);

        return pdf;
    }

    public AccountStatement GetAccountStatement(int userId, int billingYear, int billingMonth,
        int startDayOfBillingPeriod)
    {
        // The period runs one calendar month from the start day; the constructor throws if the day
        // does not exist in that month, and AddMonths clamps, so a start on the 31st ends on the
        // last day of a shorter following month.
        var fromDate = new DateTime(billingYear, billingMonth, startDayOfBillingPeriod);
        var toDate = fromDate.AddMonths(1);

        // Charges, payments and opening balance are read in one RepeatableRead unit of work so the
        // three queries see a consistent set of rows.
        using (var unitOfWork =
               new UnitOfWork(_ecommerceDataProvider.ConnectionString, IsolationLevel.RepeatableRead))
        {
            var charges = _ecommerceDataProvider.GetAccountStateCharges(userId, fromDate, toDate, unitOfWork);
            var payments = _ecommerceDataProvider.GetAccountStatePayments(userId, fromDate, toDate, unitOfWork);
            var startBalance = _ecommerceDataProvider.GetAccountStateBalance(userId, fromDate, unitOfWork);

            return new AccountStatement(_userController.Value.GetUser(userId),
                fromDate,
                toDate,
                startBalance,
                charges,
                payments);
        }
    }

    /// <summary>
    /// Generates account statements for customers
    /// </summary>
    /// <param name="packageId">Service id</param>
    public Dictionary<UserInfo, AccountStatement> GetAccountstatements(int packageId, int billingYear,
        int billingMonth, int startDayOfBillingPeriod)
    {
        // Keyed by the customer's UserInfo, so each customer appears at most once.
        var result = new Dictionary<UserInfo, AccountStatement>();
        var serviceOwner = _packageController.Value.GetPackageOwner(packageId);
        var customers = _userController.Value.GetUsers(serviceOwner.Id, true, false, false);

        _packageController.Value.GetPackagePackages(packageId, true);

        // Only customers with the User role get a statement, and statements with nothing in them
        // are left out of the result.
        foreach (var customer in customers.Where(user => user.Role == UserRole.User))
        {
            var accountStatement = GetAccountStatement(customer.Id, billingYear, billingMonth,
                startDayOfBillingPeriod);

            if (!accountStatement.IsEmpty)
                result[customer] = accountStatement;
        }

        return result;
    }

    public List<Tuple<UserInfo, AccountStatementViewModel>> GetAccountStatementsSimple(int packageId, DateTime onDate)
    {
        var result = new List<Tuple<UserInfo, AccountStatementViewModel>>();
        var serviceOwner = _packageController.Value.GetPackageOwner(packageId);
        var customers = _userController.Value.GetUsers(serviceOwner.Id, true, false, false);


        // Each User-role customer is expanded into one statement per subscription, read from the
        // Id and Product columns of the subscriptions table.
        foreach (var customer in customers.Where(user => user.Role == UserRole.User))
        {
            var subscriptions = _ecommerceDataProvider.GetSubscriptionsDataSource(customer.Id).Rows
                .Cast<DataRow>()
                .Select(t => new { Id = Convert.ToInt32(t["Id"]), ProductName = t["Product"].ToString() })
                .ToList();

            foreach (var subscription in subscriptions)
            {
                // Checked before each subscription and again after each customer so a running task
                // can stop between units of work.
                _taskManager.InterruptionPoint();

                var accountStatement =
                    GetAccountStatementForUser(onDate, customer.Id, subscription.Id, subscription.ProductName);

                // A null statement means the subscription had no invoices or payments in scope, so
                // nothing is added.
                if (accountStatement != null)
                    result.Add(new Tuple<UserInfo, AccountStatementViewModel>(accountStatement.Customer,
                        accountStatement));
            }

            _taskManager.InterruptionPoint();
        }

        return result;
    }

    private AccountStatementViewModel GetAccountStatementForUser(DateTime onDate, int userId,
        int? subscriptionId = null, string productName = null)
    {
        // Window of 60 days before onDate; items older than this appear only if they still matter
        // (open invoices, unpaid payments).
        const int daysBefore = -60;
        var unpaidInvoices = _ecommerceDataProvider.GetTransactionsDataSourceFromDate(userId, subscriptionId);

        // The second query passes true as the third argument and keeps only rows older than the
        // window, supplying older entries alongside recent invoices.
        var pastInvoices = _ecommerceDataProvider
            .GetTransactionsDataSourceFromDate(userId, subscriptionId, true)
            .Where(i => i.Date < onDate.AddDays(daysBefore)).ToList();
        // Payments are non-invoice rows that are either inside the window or still carry an unpaid
        // amount, listed with the highest Id first.
        var payments = unpaidInvoices.Where(t => t.Type != "Invoice"
                                          && (t.Date >= onDate.AddDays(daysBefore) || t.Unpaid > decimal.Zero))
            .OrderByDescending(i => i.Id).ToList();
        // Invoices inside the window are merged with the older rows from the second query; Union
        // drops items that compare equal, and the result is ordered by Id ascending.
        var invoices = unpaidInvoices.Where(
                t => t.Type == "Invoice"
                     && t.Date >= onDate.AddDays(daysBefore))
            .Union(pastInvoices)
            .OrderBy(i => i.Id).ToList();

        AccountStatementViewModel document = null;
        if (invoices.Any() || payments.Any())
        {
            var userOwner = _userController.Value.GetUser(userId);
            document = new AccountStatementViewModel
            {
                Customer = userOwner,
                Date = onDate,
                EndBalance = invoices.Sum(i => i.Unpaid) - payments.Sum(p => p.Unpaid),
                Invoices = invoices,
                Payments = payments.Select(p => new AccountStatementItem(p)
                {
                    Comment = p.Comment.Split(',').Aggregate("", (s, s1) => s + ", " + s1.Trim()).TrimStart(',').Trim()
                }).ToList()
            };

            // Subscription id and product name are set only for per-subscription statements; the
            // product name may still be null when the caller passed none.
            if (subscriptionId != null)
            {
                document.SubscriptionId = subscriptionId.Value;
                document.ProductName = productName;
            }
        }

        return document;
    }

    /// <summary>
    /// Check that we can connect to api, api key and all settings are valid.
    /// </summary>
    public bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address)
    {
        // Uses the currently signed-in user, so the check runs with that user's TaxJar client
        // rather than a customer's.
        var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper,
            _serverController, _securityContext.User);
        return user.GetTaxJarClient(service => service.VerifyTaxJarSettings(apiToken, address));
    }

    public TaxJarAddress VerifyTaxJarAddress(int userId, TaxJarAddress address)
    {
        try
        {
            var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper,
                _serverController, userId);
            // The address is verified through the owner's client; any exception is caught below.
            return user.Owner.GetTaxJarClient(service => service.VerifyTaxJarAddress(address));
        }
        catch (Exception e)
        {
            // The error is written through the task manager inside its own task, and the caller
            // receives null instead of an exception.
            _taskManager.RunActionInsideTask("Ecommerce", "VerifyTaxJarAddress", () => _taskManager.WriteError(e));
            //don't throw, it has no sence
            return null;
        }
    }

    private TaxJarOrderPrice GetTaxForOrder(int userId, TaxJarLineItem[] orderItems, TaxJarAddress customerAddress)
    {
        var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper,
            _serverController, userId);
        // With TaxJar enabled, the owner's client is used when an owner exists, otherwise the
        // user's own, and the nexus addresses are passed along.
        if (user.TaxJarEnabled())
        {
            var nexusAddresses = _ecommerceDataProvider.GetEcNexusAddresses();
            var result = (user.Owner ?? user).GetTaxJarClient(service =>
                service.GetTaxForOrder(orderItems, customerAddress, nexusAddresses));
            // The request items are attached to the returned price so callers can see what the tax
            // was computed for.
            result.OrderItems = orderItems;
            return result;
        }

        // Without TaxJar the price is the untaxed total, e.g. two items at 10 and one at 5 give 25
        // with zero tax and rate.
        return new TaxJarOrderPrice
        {
            Amount = orderItems.Sum(t => t.UnitPrice * t.Quantity),
            TaxAmount = 0,
            TaxRate = 0,
            OrderItems = orderItems
        };
    }
}
