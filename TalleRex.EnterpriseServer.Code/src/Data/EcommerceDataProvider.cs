/*
 * Reads and writes e-commerce billing data in SQL Server: customers, payment profiles, invoice
 * payments, subscription prices and payment-profile transaction listings. Most methods build a
 * SqlCommandBuilder from anonymous objects and run either a stored procedure or a generated
 * statement. Writes open their own connection or a UnitOfWork. Methods that take a callback run it
 * after the database write but before commit, so if the callback throws, the change is never
 * committed. WellsFargo payment profiles are saved through BankAccount but returned to callers
 * through ACHBankAccount. Transaction listings build one base query and wrap it for either paging
 * or counting.
 */
using System.Collections;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using System.Collections.Generic;

using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Data.Entity;

using TalleRex.Providers.DomainLookup;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Web;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using TalleRex.Providers.Base;
using CustomerPaymentProfileCreditCard = TalleRex.Providers.Ecommerce.CustomerPaymentProfileCreditCard;
using CustomerPaymentProfileBankAccount = TalleRex.Providers.Ecommerce.CustomerPaymentProfileBankAccount;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo;
using System.Linq;
using System;
using System.Reflection;
using System.Security.Cryptography;
using static System.Collections.Specialized.BitVector32;
using TalleRex.Templates;
using Microsoft.Azure.Amqp.Framing;
using System.Xml.Linq;
using System.Net.Http.Json;
using TalleRex.EnterpriseServer.Base.Azure;
using NodaTime;
using ConnectWiseProxy;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class EcommerceDataProvider : DataProviderBase
    {
        private readonly AzureDataProvider _azureDataProvider;
        private readonly DomainRegistrarDataProvider _domainRegistrar;
        private readonly IDbContextFactory _dbContextFactory;

        private const int CascadeCancellationWindowSeconds = 60; // Default 60 seconds cascade window

        /// <summary>
        /// Keeps the injected collaborators; the base constructor receives the configuration that
        /// ConnectionString is read from.
        /// </summary>
        public EcommerceDataProvider(
            IConfiguration configuration,
            AzureDataProvider azureDataProvider,
            DomainRegistrarDataProvider domainRegistrar,
            IDbContextFactory dbContextFactory
           
            )
            : base(configuration)
        {
            _azureDataProvider = azureDataProvider;
            _domainRegistrar = domainRegistrar;
            _dbContextFactory = dbContextFactory;

        }

        /// <summary>
        /// Records a payment row and an invoice update for each invoice returned by
        /// GetSubscriptionNotPaidInvoices, then returns the invoices it touched.
        /// </summary>
        public EcInvoice[] ProcessNotPaidInvoices(int userId, int id, int? transactionId)
        {
            List<EcInvoice> updatedInvoices = new List<EcInvoice>();
            // All inserts and updates share this unit of work's transaction, which is opened with
            // RepeatableRead isolation, and they are committed together once the loop ends.
            using (UnitOfWork unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
            {
                var connection = unitOfWork.Connection;
                var transaction = unitOfWork.Transaction;

                // Each invoice gets a payment row carrying the given transactionId and the
                // invoice's full amount, so a single transaction id can cover several invoices.
                foreach (var invoice in GetSubscriptionNotPaidInvoices(userId, id))
                {
                    //add to EcInvoicePayment
                    new SqlCommandBuilder().AddObject(new
                    {
                        userId = userId,
                        invoiceId = invoice.Id,
                        transactionId = transactionId,
                        amount = invoice.Amount
                    })
                    .GetInsertCommand("EcInvoicePayments")
                    .ExecuteNonQuery(ConnectionString, transaction);

                    //mark EcInvoice as paid
                    new SqlCommandBuilder().AddObject(new
                    {
                        invoiceId = invoice.Id,
                        invoiceTypeId = EnumEcInvoiceType.NotPaid
                    })
                    .GetUpdateCommand("EcInvoices", new[] { "Id" })
                    .ExecuteNonQuery(ConnectionString, transaction);

                    updatedInvoices.Add(invoice);
                }


                // A single commit covers every invoice. With no matching invoices, this commits an
                // empty transaction and the method returns an empty array.
                transaction.Commit();
                return updatedInvoices.ToArray();
            }
        }

        public string GetSubscriptonProductNameSuffix(int subscriptionId)
        {
            // Calls the scalar SQL function directly and returns its single value as a string.
            return new SqlCommandBuilder().AddObject(new { subscriptionId = subscriptionId })
                .GetCommand(@"SELECT dbo.GetSubscriptonProductNameSuffix(@subscriptionId)")
                .ExecuteScalar<string>(ConnectionString, null);
        }


        /// <summary>
        /// Resolves the price in two steps: it reads the subscription's priceid, then passes it to
        /// GetProductPrice with no transaction.
        /// </summary>
        public ProductPrice GetSubscriptionPrice(int subscriptionId)
        {
            int priceId = new SqlCommandBuilder().AddObject(new { subscriptionId = subscriptionId })
                .GetCommand(@"select priceid from EcSubscriptions where id=@subscriptionId;")
                .ExecuteScalar<int>(ConnectionString, null);

            return GetProductPrice(priceId, null);
        }



        #region Customer Profile

        public CustomerProfile GetCustomerProfile(int userid)
        {
            // The user id is sent as MerchantCustomerId, so a customer row is keyed by the user it
            // belongs to. Only the first row returned is mapped.
            return new SqlCommandBuilder().AddObject(new { MerchantCustomerId = userid })
                .GetProcedureCommand("GetEcCustomer")
                .First<CustomerProfile>(ConnectionString, null);
        }

        /// <summary>
        /// Inserts the customer with only its profile id, merchant id, description and email,
        /// inside a transaction of its own.
        /// </summary>
        public void CreateCustomer(CustomerProfile customer)
        {
            ArgumentNullException.ThrowIfNull(customer, nameof(customer));

            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            CustomerProfileId = customer.CustomerProfileId,
                            MerchantCustomerId = customer.MerchantCustomerId,
                            Description = customer.Description,
                            Email = customer.Email
                        })
                    .GetProcedureCommand("AddEcCustomer")
                    .ExecuteNonQuery(transaction);

                    // Without this commit, disposing the SqlTransaction rolls the insert back.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Sends every property of the customer object as a parameter to UpdateEcCustomer.
        /// </summary>
        public void UpdateCustomer(CustomerProfile customer, Action act = null)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    new SqlCommandBuilder()
                       .AddObject(customer)
                       .GetProcedureCommand("UpdateEcCustomer")
                       .ExecuteNonQuery(transaction);

                    // The callback runs inside the open transaction. If it throws, Commit is
                    // skipped and the update is rolled back when the transaction is disposed.
                    act?.Invoke();

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Removes the customer row, but only if the customer has no live payment profiles.
        /// </summary>
        public void DeleteCustomer(int merchantCustomerId, Action act = null)
        {
            using (UnitOfWork unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
            {
                var connection = unitOfWork.Connection;
                using (var transaction = unitOfWork.Transaction)
                {

                    // Looks for any payment profile of this customer whose ArchivedAt is passed as
                    // a database null, meaning one that has not been archived. If one is found,
                    // the delete is refused with business error -4106.
                    if (new SqlCommandBuilder()
                        .AddObject(new
                        {
                            merchantCustomerId = merchantCustomerId,
                            archivedAt = DBNull.Value
                        })
                        .GetSelectCommand("EcPaymentProfiles")
                        .Any(transaction))
                    {
                        throw BusinessErrorCodes.Exception(-4106);
                    }

                    // The delete runs in the same transaction as the check above, so both see the
                    // same state under RepeatableRead.
                    new SqlCommandBuilder()
                          .AddObject(new
                          {
                              merchantCustomerId = merchantCustomerId,
                          })
                          .GetDeleteCommand("EcCustomers")
                          .ExecuteNonQuery(transaction);

                    // The callback runs before commit, so a failure in it keeps the customer row.
                    act?.Invoke();

                    transaction.Commit();
                }
            }
        }

        public IEnumerable<CustomerProfile> GetAllCustomers()
        {
            return new SqlCommandBuilder()
                .GetProcedureCommand("GetEcCustomersAll")
                .All<CustomerProfile>(ConnectionString, null);
        }

        #endregion


        #region Customer Payment Profile

        /// <summary>
        /// Loads one payment profile by id and user. The optional transaction lets callers read
        /// inside their own open transaction.
        /// </summary>
        public EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id, SqlTransaction transaction = null)
        {
            // These arrays live outside the per-row callback, so whatever the reader helper stores
            // in them carries over between calls. The credit-account array is passed along but
            // never filled by FillCustomerPaymentProfileItem.
            PropertyInfo[] propertiesCreditCard = null;
            PropertyInfo[] propertiesBankAccount = null;
            PropertyInfo[] propertiesCreditAccount = null;

            var res = new SqlCommandBuilder().AddObject(new
            {
                id = id,
                userId = userId
            })
            .GetProcedureCommand("GetEcPaymentProfile")
            .First<EsCustomerPaymentProfile>(ConnectionString, transaction, (cmd, rdr, item) =>
            {
                FillCustomerPaymentProfileItem(
                            cmd,
                            rdr,
                            item,
                            ref propertiesCreditCard,
                            ref propertiesBankAccount,
                            ref propertiesCreditAccount);
            });

            // WellsFargo profiles come back from the database in BankAccount. They are moved into
            // ACHBankAccount and BankAccount is cleared, so callers only see ACH data through
            // ACHBankAccount.
            if (res.ProfileType == ProfileType.WellsFargo)
            {
                res.ACHBankAccount = new BankInformation(res.BankAccount);
                res.BankAccount = null;
            }

            return res;
        }

        /// <summary>
        /// Attaches the payment details held in a row. A non-null CardNumber makes the row a credit
        /// card and wins even if AccountNumber is also set. Otherwise a non-null AccountNumber
        /// makes it a bank account. If neither is set, both stay as mapped.
        /// </summary>
        private void FillCustomerPaymentProfileItem(
                SqlCommandBuilder.Command cmd,
                SqlDataReader rdr,
                EsCustomerPaymentProfile item,
                ref PropertyInfo[] propertiesCreditCard,
                ref PropertyInfo[] propertiesBankAccount,
                ref PropertyInfo[] propertiesCreditAccount)
        {
            if (rdr["CardNumber"] != DBNull.Value)
            {
                item.CreditCard = cmd.GetInstanceFromReader<CustomerPaymentProfileCreditCard>(
                        rdr,
                        ref propertiesCreditCard);
            }
            else if (rdr["AccountNumber"] != DBNull.Value)
            {
                item.BankAccount = cmd.GetInstanceFromReader<CustomerPaymentProfileBankAccount>(
                        rdr,
                        ref propertiesBankAccount);
            }
        }

        /// <summary>
        /// Lists a user's payment profiles. It passes ArchivedAt as a database null, the same
        /// column that DeleteCustomerPaymentProfile sets when it archives a profile.
        /// </summary>
        public List<EsCustomerPaymentProfile> GetCustomerPaymentProfiles(int userId)
        {
            PropertyInfo[] propertiesCreditCard = null;
            PropertyInfo[] propertiesBankAccount = null;
            PropertyInfo[] propertiesCreditAccount = null;


            var items = new SqlCommandBuilder().AddObject(new
            {
                userId = userId,
                archivedAt = DBNull.Value
            })
            .GetProcedureCommand("GetEcPaymentProfiles")
            .All<EsCustomerPaymentProfile>(ConnectionString, null, (cmd, rdr, item) =>
            {

                FillCustomerPaymentProfileItem(
                        cmd,
                        rdr,
                        item,
                        ref propertiesCreditCard,
                        ref propertiesBankAccount,
                        ref propertiesCreditAccount);
            });

            // Applies the same WellsFargo conversion as GetCustomerPaymentProfile to every row
            // after mapping.
            foreach (var item in items)
            {
                if (item.ProfileType == ProfileType.WellsFargo)
                {
                    item.ACHBankAccount = new BankInformation(item.BankAccount);
                    item.BankAccount = null;
                }
            }

            return items;
        }


        /// <summary>
        /// Saves a new payment profile and returns the int that AddEcPaymentProfile yields as its
        /// scalar result.
        /// </summary>
        public int CreateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile, Action action = null)
        {
            ArgumentNullException.ThrowIfNull(customerPaymentProfile, nameof(customerPaymentProfile));

            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    // ACH details entered through ACHBankAccount are copied into BankAccount so
                    // they are saved through the bank-account parameters.
                    if (customerPaymentProfile.ProfileType == ProfileType.WellsFargo)
                        customerPaymentProfile.BankAccount = new CustomerPaymentProfileBankAccount(customerPaymentProfile.ACHBankAccount);

                    // The full card number, card code and account number are left out of the
                    // property copy, and only their masked forms go in under the procedure's
                    // CardNumber, CardCode and AccountNumber. For ACH profiles the account number
                    // is passed as it is, without masking.
                    var retVal = new SqlCommandBuilder()
                        .AddObject(customerPaymentProfile, "Id", "DefaultPaymentProfile", "IsLocal")
                        .AddObject(customerPaymentProfile.CreditCard, nameof(CustomerPaymentProfileCreditCard.CardNumber), nameof(CustomerPaymentProfileCreditCard.CardCode))
                        .AddObject(customerPaymentProfile.BankAccount, nameof(CustomerPaymentProfileBankAccount.AccountNumber))
                        .AddObject(new
                        {
                            CardNumber = GetMaskedNumValue(customerPaymentProfile.CreditCard?.CardNumber, 4),
                            CardCode = GetMaskedNumValue(customerPaymentProfile.CreditCard?.CardCode, 0),
                            AccountNumber = customerPaymentProfile.ProfileType == ProfileType.WellsFargo ? customerPaymentProfile.BankAccount?.AccountNumber : GetMaskedNumValue(customerPaymentProfile.BankAccount?.AccountNumber, 4),
                            customerPaymentProfile.CreditAccount?.CreditAccountName,
                        })
                        .AddObject(new
                        {
                            userId = userId
                        })
                        .GetProcedureCommand("AddEcPaymentProfile")
                        .ExecuteScalar<int>(transaction);

                    // The callback runs after the insert but before commit, so if it throws, the
                    // new row is not kept.
                    action?.Invoke();

                    transaction.Commit();

                    return retVal;

                }
            }
        }

        /// <summary>
        /// Replaces every character except the last visibleCount with X. For example, "123456789"
        /// with 4 gives "XXXXX6789", and "123" with 0 gives "XXX".
        /// </summary>
        string GetMaskedNumValue(string val, int visibleCount)
        {
            // Null and empty values are returned unchanged, so a missing card or account stays
            // null.
            if (string.IsNullOrEmpty(val))
            {
                return val;
            }

            var visiblePart = string.Join("", val.Reverse().Take(visibleCount).Reverse());
            // When the value is no longer than visibleCount, it is returned whole. For example,
            // "12" with 4 comes back as "12".
            if (visibleCount >= val.Length) return visiblePart;

            var invisibleCount = val.Length - visibleCount;
            return string.Join("", Enumerable.Range(0, invisibleCount).Select(o => "X")) + visiblePart;
        }


        /// <summary>
        /// Updates a payment profile using the same masking rules as CreateCustomerPaymentProfile.
        /// </summary>
        public void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile, Action action = null)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    // Unlike creation, this also clears ACHBankAccount on the caller's object
                    // after copying it into BankAccount.
                    if (customerPaymentProfile.ProfileType == ProfileType.WellsFargo)
                    {
                        customerPaymentProfile.BankAccount = new CustomerPaymentProfileBankAccount(customerPaymentProfile.ACHBankAccount);
                        customerPaymentProfile.ACHBankAccount = null;
                    }


                    // CustomerPaymentProfileId, DefaultPaymentProfile and IsLocal are not taken
                    // from the profile object, and an id parameter set to null is added
                    // separately.
                    new SqlCommandBuilder()
                        .AddObject(customerPaymentProfile, "CustomerPaymentProfileId", "DefaultPaymentProfile", "IsLocal")
                        .AddObject(customerPaymentProfile.CreditCard, nameof(CustomerPaymentProfileCreditCard.CardNumber), nameof(CustomerPaymentProfileCreditCard.CardCode))
                        .AddObject(customerPaymentProfile.BankAccount, nameof(CustomerPaymentProfileBankAccount.AccountNumber))
                        .AddObject(new
                        {
                            CardNumber = GetMaskedNumValue(customerPaymentProfile.CreditCard?.CardNumber, 4),
                            CardCode = GetMaskedNumValue(customerPaymentProfile.CreditCard?.CardCode, 0),
                            AccountNumber = customerPaymentProfile.ProfileType == ProfileType.WellsFargo ? customerPaymentProfile.BankAccount?.AccountNumber : GetMaskedNumValue(customerPaymentProfile.BankAccount?.AccountNumber, 4),
                            customerPaymentProfile.CreditAccount?.CreditAccountName,
                        })
                        .AddObject(new
                        {
                            userId = userId
                        })
                        .AddObject(new
                        {
                            id = (string)null
                        })
                        .GetProcedureCommand("UpdateEcPaymentProfile")
                        .ExecuteNonQuery(transaction);


                    // The callback runs inside the transaction, so if it throws, the profile
                    // update is rolled back.
                    action?.Invoke();

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Archives a payment profile instead of deleting its row, by stamping ArchivedAt with the
        /// server's local time.
        /// </summary>
        public void DeleteCustomerPaymentProfile(int userId, int id, Action action)
        {
            using (UnitOfWork unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
            {
                var connection = unitOfWork.Connection;
                SqlTransaction transaction = unitOfWork.Transaction;

                // The archive is refused with business error -4104 when an EcSubscriptions row
                // matches this userId and id and its ArchivedAt is passed as a database null.
                if (new SqlCommandBuilder()
                        .AddObject(new
                        {
                            userId = userId,
                            id = id,
                            archivedAt = DBNull.Value
                        })
                        .GetSelectCommand("EcSubscriptions")
                        .Any(transaction))
                {
                    throw BusinessErrorCodes.Exception(-4104);
                }

                // The update is keyed on both userId and id, so a profile belonging to another
                // user is left untouched.
                new SqlCommandBuilder()
                    .AddObject(new
                    {
                        userId = userId,
                        id = id,
                        archivedAt = DateTime.Now
                    })
                    .GetUpdateCommand("EcPaymentProfiles", ["userId", "id"])
                    .ExecuteNonQuery(transaction);

                // The callback runs before commit, so a failure in it leaves the profile
                // unarchived.
                action?.Invoke();
                transaction.Commit();
            }
        }


        #endregion

        #region Customer Payment Profile Transactions
        /// <summary>
        /// Builds the base transaction query shared by the paged listing and the count. A null
        /// paymentProfileId returns every transaction of the user. Both public callers pass an int,
        /// so they always filter by one profile.
        /// </summary>
        private SqlCommandBuilder.Command GetPaymentProfileTrransactionsCommand(int userId, int? paymentProfileId)
        {
            var builder = new SqlCommandBuilder();
            builder.AddObject(new { userId = userId, paymentProfileId = paymentProfileId });

            // The profile table variable is declared and filled first, then joined in place of the
            // table. The LEFT JOIN keeps transactions whose profile is missing, and those get a
            // null PaymentProfileName. Transaction type codes 0 to 4 are turned into labels, for
            // example 2 becomes Offline Payment, and any other code shows as a dash.
            return builder.GetCommand($@"
{GetDeclarationsForEcPaymentProfilesDecrypted()}
SELECT 
	transactions.Id, 
	transactions.UserId, 
	transactions.SubscriptionId, 	
	TransactionId, 
	TransactionType,
	CASE 
        WHEN TransactionType =0 THEN 'Credit' 
        WHEN TransactionType =1 THEN 'Payment' 
        WHEN TransactionType =2 THEN 'Offline Payment' 
        WHEN TransactionType =3 THEN 'Adjustment (debit)'
        WHEN TransactionType =4 THEN 'Adjustment (credit)'
        ELSE '-'
    END AS TransactionTypeName,
	transactions.TransactionPaymentProfileId as PaymentProfileId,
	{GetPaymentProfileExpression("EcPaymentProfiles")} as PaymentProfileName,
	transactions.Amount,
	transactions.StartBalance,
	transactions.EndBalance,
	transactions.CreatedAt,
	transactions.Comment
FROM EcPaymentProfileTransactions as transactions
LEFT JOIN @EcPaymentProfiles EcPaymentProfiles ON EcPaymentProfiles.Id = transactions.TransactionPaymentProfileId AND EcPaymentProfiles.UserId = transactions.UserId
WHERE transactions.UserId=@userId AND (@paymentProfileId IS NULL OR transactions.PaymentProfileId=ISNULL(@paymentProfileId,-1))
");
        }

        /// <summary>
        /// Returns SQL that declares a table variable and fills it by running
        /// GetEcPaymentProfilesAll. For INSERT EXEC to succeed, the column list must match that
        /// procedure's result set in order and type.
        /// </summary>
        private string GetDeclarationsForEcPaymentProfilesDecrypted()
        {
            return $@"
                declare @EcPaymentProfiles Table(
	                [UserId] [int] NOT NULL,
	                [CustomerPaymentProfileId] [nvarchar](256) NULL,
	                [CustomerType] [int] NOT NULL,
	                [ProfileType] [int] NOT NULL,
	                [FirstName] [nvarchar](256) NULL,
	                [LastName] [nvarchar](256) NULL,
	                [Company] [nvarchar](256) NULL,
	                [Address] [nvarchar](256) NULL,
	                [City] [nvarchar](256) NULL,
	                [State] [nvarchar](256) NULL,
	                [Zip] [nvarchar](256) NULL,
	                [Country] [nvarchar](256) NULL,
	                [Phone] [nvarchar](256) NULL,
	                [Fax] [nvarchar](256) NULL,
	                [CardNumber] [nvarchar](256) NULL,
	                [ExpirationDateYear] [int] NULL,
	                [ExpirationDateMonth] [int] NULL,
	                [CardCode] [nvarchar](256) NULL,
	                [NameOnAccount] [nvarchar](256) NULL,
	                [AccountType] [int] NULL,
	                [AbaRoutingNumber] [nvarchar](256) NULL,
	                [AccountNumber] [nvarchar](256) NULL,
	                [BankName] [nvarchar](256) NULL,
	                [ArchivedAt] [datetime] NULL,
	                [Id] [int] NOT NULL,
	                [CreditAccountName] [nvarchar](256) NULL
                )
                Insert @EcPaymentProfiles Exec GetEcPaymentProfilesAll
            ";
        }
        private string GetDeclarationsForEcTransactionsDecrypted()
        {
            return $@"
                declare @EcTransactions Table(
	                [Id] [int] NOT NULL,
	                [UserId] [int] NOT NULL,
	                [TransactionId] [nvarchar](256) NULL,
	                [Amount] [decimal](18, 2) NOT NULL,
	                [TransactionType] [int] NOT NULL,
	                [PaymentProfileId] [int] NULL,
	                [SubscriptionId] [int] NOT NULL,
	                [CreatedAt] [datetime] NOT NULL,
	                [StartBalance] [decimal](18, 2) NOT NULL,
	                [EndBalance] [decimal](18, 2) NOT NULL,
	                [Comment] [nvarchar](256) NULL,
	                [CheckNumber] [nvarchar](255) NULL,
                    INDEX IX_EcTransactions_Id CLUSTERED(Id)
                )
                Insert @EcTransactions Exec GetEcTransactionsAll
            ";
        }
        /// <summary>
        /// Same table as the overload above, but it is filled by GetEcTransactionsFromDate. The
        /// date is written into the SQL text as a quoted year/month/day literal, so any time of day
        /// in fromDate is dropped.
        /// </summary>
        private string GetDeclarationsForEcTransactionsDecrypted(DateTime fromDate)
        {
            return $@"
                declare @EcTransactions Table(
	                [Id] [int] NOT NULL,
	                [UserId] [int] NOT NULL,
	                [TransactionId] [nvarchar](256) NULL,
	                [Amount] [decimal](18, 2) NOT NULL,
	                [TransactionType] [int] NOT NULL,
	                [PaymentProfileId] [int] NULL,
	                [SubscriptionId] [int] NOT NULL,
	                [CreatedAt] [datetime] NOT NULL,
	                [StartBalance] [decimal](18, 2) NOT NULL,
	                [EndBalance] [decimal](18, 2) NOT NULL,
	                [Comment] [nvarchar](256) NULL,
	                [CheckNumber] [nvarchar](255) NULL,
                    INDEX IX_EcTransactions_Id CLUSTERED(Id)
                )
                Insert @EcTransactions Exec GetEcTransactionsFromDate '{fromDate:yyyy/MM/dd}'
            ";
        }

        /// <summary>
        /// Returns one page of a profile's transactions, numbered by the requested sort order.
        /// </summary>
        public DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymentProfileId, string sortColumn, int startRow, int maximumRows)
        {
            // An empty sort falls back to CreatedAt DESC. Any other sort gets CreatedAt DESC added
            // as a tie-breaker, so "Amount" becomes "Amount, CreatedAt DESC". The sort text is
            // placed in the SQL, so it must name columns of the base query.
            sortColumn = DataHelper.VerifySorting(sortColumn);
            if (sortColumn.Length == 0) sortColumn = "CreatedAt DESC";
            if (!sortColumn.StartsWith("CreatedAt"))
                sortColumn = sortColumn + ", CreatedAt DESC";

            var command = GetPaymentProfileTrransactionsCommand(userId, paymentProfileId);
            // startRow is zero-based. For example, startRow 20 with maximumRows 10 selects row
            // numbers 21 to 30.
            command.CommandText = $@"SELECT * FROM  (SELECT ROW_NUMBER() OVER (ORDER BY  {sortColumn}) as RowN, T.*  FROM  (
{command.CommandText}
) T)T WHERE T.RowN BETWEEN {startRow + 1} AND {startRow + maximumRows}
";
            return command.FillDataTable(ConnectionString, null);
        }

        /// <summary>
        /// Counts the rows of the same base query used for paging, so the total always matches the
        /// filters of the listing.
        /// </summary>
        public int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymentProfileId)
        {
            var command = GetPaymentProfileTrransactionsCommand(userId, paymentProfileId);
            command.CommandText = $@"SELECT COUNT(*) as Cnt FROM (
{command.CommandText}
) T";
            return command.ExecuteScalar<int>(ConnectionString, null);
        }
        #endregion
    }
}
