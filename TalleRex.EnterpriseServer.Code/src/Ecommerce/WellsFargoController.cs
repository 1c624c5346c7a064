/*
 * Sends Wells Fargo ACH requests through a per-user EcommerceUser gateway, polls pending ecommerce
 * transactions for their ACH status, and builds ACHPayment requests from stored data.
 * CheckACHPaymentsStatus reads the pending transactions, picks a payment id from each user's
 * ECommercePolicy and asks CheckACHPaymentStatus for the status. It passes any settled status to
 * ChangeEcTransactionStatus, which updates the row and linked invoices in its own database
 * transaction. Processed payments also queue a success email through the ecommerce controller. The
 * user, server and ecommerce controllers are held as Defer wrappers and reached through Value.
 */
using System;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
    public class WellsFargoController : IWellsFargoController
    {
        #region constructors

        public WellsFargoController(SecurityContext securityContext, Defer<IUserController> userController,
            IDataProvider dataProvider, ApiEnviromentHelper apiEnviromentHelper, Defer<IServerController> serverController,
            IDbContextFactory dbContextFactory, ITaskManager taskManager, Defer<IEcommerceController> ecommerceController)
        {
            _securityContext = securityContext;
            _userController = userController;
            _dataProvider = dataProvider;
            _apiEnviromentHelper = apiEnviromentHelper;
            _serverController = serverController;
            _dbContextFactory = dbContextFactory;
            _taskManager = taskManager;
            _ecommerceController = ecommerceController;
        }
        #endregion

        #region private

        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        private readonly IDataProvider _dataProvider;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly Defer<IEcommerceController> _ecommerceController;
        private readonly SecurityContext _securityContext;
        private readonly Defer<IServerController> _serverController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        #endregion

        #region public

        public WellsFargoResultObject HelloWellsFargo(WellsFargoCredentials credentials, WellsFargoEnvironment environment)
        {
            // The gateway is built for user id 1 whoever calls, while the credentials and
            // environment to test arrive as arguments.
            var userContext = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper,
                _serverController, 1);
            return userContext.GetWellsFargoGateway(service =>
                service.HelloWellsFargo(credentials, environment));
        }

        public WellsFargoResultObject OriginateACHPayment(ACHPayment payment, int userId)
        {
            // A new EcommerceUser is created per call for the given user, and whatever
            // GetWellsFargoGateway returns for the service-call lambda is returned.
            var userContext = new EcommerceUser(_securityContext, _userController, _dataProvider,
                _apiEnviromentHelper, _serverController, userId);
            return userContext.GetWellsFargoGateway(service =>
                service.OriginateACHPayment(payment));
        }

        public ACHPaymentStatusResult CheckACHPaymentStatus(string paymentId, int userId)
        {
            // Same per-call EcommerceUser pattern, here asking for the status of one payment id.
            var userContext = new EcommerceUser(_securityContext, _userController, _dataProvider,
                _apiEnviromentHelper, _serverController, userId);
            return userContext.GetWellsFargoGateway(service =>
                service.CheckACHPaymentStatus(paymentId));
        }

        public void CheckACHPaymentsStatus()
        {
            using (var context = _dbContextFactory.Create())
            {
                // ToList loads the pending set before the loop, so the loop walks a fixed snapshot
                // taken before any status is changed.
                foreach (var esTransactionsEntity in context.EcTransactions.Where(
                    t => t.TransactionState == (int)EsTransactionState.Pending).ToList())
                {
                    // string that indicates payment id. The ACH payments are statuses are simulated in the staged environment. Wells Fargo give us an id that will simulate a payment return or complete, but you have to use specific payment ids.
                    var ecommercePolicy = new ECommercePolicy(esTransactionsEntity.UserId, _userController);

                    // With WellsFargoEnvironment exactly "PRODUCTION" the stored TransactionId is
                    // checked; for any other value, null included, the configured test payment id
                    // is used when set, otherwise the TransactionId, so "STAGING" with no test id
                    // falls back to TransactionId.
                    var paymentId = ecommercePolicy.WellsFargoEnvironment == "PRODUCTION"
                        ? esTransactionsEntity.TransactionId
                        : ecommercePolicy.WellsFargoPaymentIdForCheckTesting ?? esTransactionsEntity.TransactionId;
                    var result = CheckACHPaymentStatus(paymentId, esTransactionsEntity.UserId);
                    // A failed request throws and ends the loop, leaving later pending
                    // transactions for the next run; codes are each followed by ";", so A and B
                    // give "A;B;".
                    if (!result.IsSuccess)
                        throw new WellsFargoRequestException(result.ErrorCodes.Aggregate("", (s, s1) => s + s1 + ";"),
                            result.WellsFargoErrors.ToArray());
                    // A still-PENDING result leaves the row untouched so the next poll checks it
                    // again; any other status settles it.
                    if (result.PaymentStatus != PaymentStatus.PENDING)
                    {
                        ChangeEcTransactionStatus(esTransactionsEntity.Id, result.PaymentStatus);
                        // Only PROCESSED sends the success email; the amount is negated, so a
                        // stored -25.00 is reported as 25.00.
                        if (result.PaymentStatus == PaymentStatus.PROCESSED)
                        {
                            _ecommerceController.Value.AddTaskSendEmailPaymentNotification(esTransactionsEntity.UserId,
                                esTransactionsEntity.SubscriptionId, PaymentNotificationType.Success, -esTransactionsEntity.Amount,
                                esTransactionsEntity.Comment, esTransactionsEntity.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a stored transaction into an ACH request: its Id becomes PaymentId, the amount is
        /// made positive, and a Charge becomes a debit while any other type becomes a credit. The
        /// payer comes from the customer's payment profile, the payee from the user's details and
        /// the payee bank from policy settings. Enum.Parse throws if the format or account type
        /// setting is null or names no enum member.
        /// </summary>
        internal static ACHPayment NewACHPayment(EsTransaction esTransaction, EsCustomerPaymentProfile paymentProfile,
            ECommercePolicy ecommercePolicy, UserInfoInternal userInfo)
        {
            var achPayment = new ACHPayment
            {
                PaymentId = esTransaction.Id.ToString(),
                PaymentAmount = Math.Abs(esTransaction.Amount),
                PaymentDateValue = esTransaction.CreatedAt,
                DebitCreditIndicator = esTransaction.TransactionType == EsTransactionType.Charge ? DebitCreditIndicator.D : DebitCreditIndicator.C,
                PaymentFormat = (PaymentFormat)Enum.Parse(typeof(PaymentFormat), ecommercePolicy.WellsFargoPaymentFormat),
                PaymentDescription = esTransaction.Comment,
                Payer = new PaymentAccount
                {
                    Name = paymentProfile.Company,
                    Address = new Address
                    {
                        AddressLine1 = paymentProfile.Address,
                        City = paymentProfile.City,
                        StateCode = paymentProfile.State,
                        PostalCode = paymentProfile.Zip,
                        Country = paymentProfile.Country
                    },
                    BankInformation = new BankInformation
                    {
                        BankId = paymentProfile.ACHBankAccount.BankId,
                        BankAccountNumber = paymentProfile.ACHBankAccount.BankAccountNumber,
                        BankAccountType = paymentProfile.ACHBankAccount.BankAccountType
                    }
                },
                Payee = new PaymentAccount
                {
                    Name = GetValueOrNull(userInfo.CompanyName),
                    Address = new Address
                    {
                        AddressLine1 = GetValueOrNull(userInfo.Address),
                        City = GetValueOrNull(userInfo.City),
                        StateCode = GetValueOrNull(userInfo.State),
                        PostalCode = GetValueOrNull(userInfo.Zip),
                        Country = GetValueOrNull(userInfo.Country)
                    },
                    BankInformation = new BankInformation
                    {
                        Name = ecommercePolicy.WellsFargoPayeeBankName,
                        Address = new Address
                        {
                            AddressLine1 = ecommercePolicy.WellsFargoPayeeBankAddress,
                            City = ecommercePolicy.WellsFargoPayeeBankCity,
                            StateCode = ecommercePolicy.WellsFargoPayeeBankState,
                            PostalCode = ecommercePolicy.WellsFargoPayeeBankPostalCode,
                            Country = ecommercePolicy.WellsFargoPayeeBankCountry
                        },
                        BankId = ecommercePolicy.WellsFargoPayeeBankId,
                        BankAccountNumber = ecommercePolicy.WellsFargoPayeeBankAccountNumber,
                        BankAccountType = (BankAccountType)Enum.Parse(typeof(BankAccountType), ecommercePolicy.WellsFargoPayeeBankAccountType)
                    }
                }
            };

            return achPayment;
        }

        /// <summary>
        /// Turns an empty string into null and passes null or other text through unchanged;
        /// whitespace-only text is kept.
        /// </summary>
        private static string GetValueOrNull(string value)
        {
            return !string.IsNullOrEmpty(value) ? value : null;
        }
        #endregion

        #region private

        /// <summary>
        /// Settles one transaction by its EcTransactions Id, which the caller passes as paymentId.
        /// PROCESSED marks it Success; any other status marks it Failed and undoes its invoice
        /// payments. Edits are saved and then committed on a dedicated context and database
        /// transaction, so the row and its invoices change together.
        /// </summary>
        private void ChangeEcTransactionStatus(int paymentId, PaymentStatus paymentStatus)
        {
            using (var context = _dbContextFactory.Create())
            using (var transaction = context.Database.BeginTransaction())
            {
                // Find runs before the try, so an exception there is neither caught nor logged
                // here.
                var payment = context.EcTransactions.Find(paymentId);
                try
                {
                    if (paymentStatus == PaymentStatus.PROCESSED)
                    {
                        payment.TransactionState = (int)EsTransactionState.Success;
                    }
                    else
                    {
                        // Each linked invoice payment is zeroed and its invoice's UnpaidAmount
                        // reset to the full Amount; an invoice of 100 returns to 100 unpaid.
                        foreach (var invoicePayment in context.EcInvoicePayments.Where(ip => ip.TransactionId == payment.Id)
                            .ToList())
                        {
                            invoicePayment.Amount = 0;
                            var invoice = context.EcInvoices.Find(invoicePayment.InvoiceId);
                            invoice.UnpaidAmount = invoice.Amount;
                        }
                        payment.TransactionState = (int)EsTransactionState.Failed;
                    }
                    context.SaveChanges();
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // The error is logged with the row id and rolled back but not rethrown, so the
                    // polling loop moves on to the next transaction.
                    _taskManager.WriteError(ex, $"PaymentId = {payment.Id}");
                    transaction.Rollback();
                }
            }
        }

        #endregion
    }
}
