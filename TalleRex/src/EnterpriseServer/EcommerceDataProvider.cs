/*
 * Reads and writes the Ecommerce customer, payment profile and payment profile transaction data in
 * SQL Server, mostly through SqlCommandBuilder chains that bind anonymous or model objects as
 * parameters to stored procedures or generated table commands. Each write method opens its own
 * connection and transaction, runs its commands, invokes an optional callback, and commits only if
 * nothing threw. A payment profile's balance is not stored: it is the sum of its transaction
 * amounts, and each new adjustment or offline payment records the balance before and after.
 * Transaction listings share one SQL text, which later methods wrap for paging, counting or
 * single-row lookup.
 */
using TalleRex.Core.Common.Providers.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider :
        DataProviderBase<EcommerceDataProvider>
    {
        /// <summary>
        /// Reading Value creates the lazily built provider if it does not exist yet, then asks it
        /// for the first service id under the "Ecommerce" key.
        /// </summary>
        public int? GetFirstServiceId(Lazy<IDataProvider> dataProvider)
        {
            return dataProvider.Value.GetFirstServiceId("Ecommerce");
        }

        public CustomerProfile GetCustomerProfile(int userid)
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    userId = userid
                })
                .GetProcedureCommand("GetEcCustomer")
                .First<CustomerProfile>(ConnectionString, null);
        }

        /// <summary>
        /// The callback runs inside the open transaction, after the insert and before Commit. If it
        /// throws, Commit is skipped and disposing the uncommitted transaction rolls the insert
        /// back. UpdateCustomer follows the same pattern.
        /// </summary>
        public void CreateCustomer(CustomerProfile customer, Action act = null)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var trans = cn.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(customer)
                        .GetProcedureCommand("AddEcCustomer")
                        .ExecuteNonQuery(trans);
                    if (act != null)
                        act();
                    trans.Commit();
                }
            }
        }

        public void UpdateCustomer(CustomerProfile customer, Action act = null)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var trans = cn.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(customer)
                        .GetProcedureCommand("UpdateEcCustomer")
                        .ExecuteNonQuery(trans);
                    if (act != null)
                        act();
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// The same id is matched as userId in EcPaymentProfiles and as id in EcCustomers. The
        /// check and the delete run in one RepeatableRead transaction, so rows read by the check
        /// stay locked until commit.
        /// </summary>
        public void DeleteCustomer(int merchantCustomerId, Action act = null)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var trans = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {

                    // Any payment profile with no ArchivedAt value blocks the delete with business
                    // error -4106. The throw leaves the transaction uncommitted, so nothing is
                    // deleted.
                    if (new SqlCommandBuilder()
                        .AddObject(new {
                            userId = merchantCustomerId,
                            ArchivedAt = DBNull.Value
                        })
                        .GetSelectCommand("EcPaymentProfiles")
                        .Any(trans))
                        throw BusinessErrorCodes.Throw(-4106);

                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            id = merchantCustomerId,
                        })
                        .GetDeleteCommand("EcCustomers")
                        .ExecuteNonQuery(trans);
                    if (act != null)
                        act();
                    trans.Commit();
                }
            }
        }

        public IEnumerable<CustomerProfile> GetAllCustomers()
        {
            return new SqlCommandBuilder()
                .GetProcedureCommand("GetEcCustomersAll")
                .All<CustomerProfile>(ConnectionString, null);
        }

        /// <summary>
        /// The three PropertyInfo arrays start null and are passed by ref into every fill call of
        /// this query, so whatever GetInstanceFromReader stores in them on one row is still there
        /// for later rows. An optional transaction lets the read join a caller's transaction.
        /// </summary>
        public EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id, SqlTransaction transaction = null)
        {
            PropertyInfo[] propertiesCreditCard = null;
            PropertyInfo[] propertiesBankAccount = null;
            PropertyInfo[] propertiesCreditAccount = null;

            return new SqlCommandBuilder()
                .AddObject(new
                {
                    @userId = userId,
                    id = id,
                })
                .GetProcedureCommand("GetEcPaymentProfile")
                .First<EsCustomerPaymentProfile>(ConnectionString, transaction, (cmd, rdr, item) => FillCustomerPaymentProfileItem(cmd, rdr, item, ref propertiesCreditCard, ref propertiesBankAccount, ref propertiesCreditAccount));
        }

        /// <summary>
        /// Decides which one of the three nested payment objects to fill from the row. A non-null
        /// CardNumber makes it a credit card; otherwise a non-null AccountNumber makes it a bank
        /// account; otherwise it becomes a credit account. Only one of the three properties is set
        /// on each item.
        /// </summary>
        private static void FillCustomerPaymentProfileItem(
            SqlCommandBuilder.Command cmd, 
            SqlDataReader rdr,
            EsCustomerPaymentProfile item,
            ref PropertyInfo[] propertiesCreditCard, ref PropertyInfo[] propertiesBankAccount, ref PropertyInfo[] propertiesCreditAccount)
        {
            if (rdr["CardNumber"] != DBNull.Value)
                item.CreditCard = cmd.GetInstanceFromReader<CustomerPaymentProfileCreditCard>(rdr, ref propertiesCreditCard);
            else
            if (rdr["AccountNumber"] != DBNull.Value)
                item.BankAccount = cmd.GetInstanceFromReader<CustomerPaymentProfileBankAccount>(rdr, ref propertiesBankAccount);
            else
                item.CreditAccount = cmd.GetInstanceFromReader<CustomerPaymentProfileCeditAccount>(rdr, ref propertiesCreditAccount);
        }

        /// <summary>
        /// Passing ArchivedAt as DBNull limits the procedure's input to unarchived profiles. The
        /// rows share one set of cached property arrays, as in GetCustomerPaymentProfile.
        /// </summary>
        public List<EsCustomerPaymentProfile> GetCustomerPaymentProfiles(int userId)
        {
            PropertyInfo[] propertiesCreditCard = null;
            PropertyInfo[] propertiesBankAccount = null;
            PropertyInfo[] propertiesCreditAccount = null;

            return new SqlCommandBuilder()
                .AddObject(new
                {
                    @userId = userId,
                    @ArchivedAt = DBNull.Value,
                })
                .GetProcedureCommand("GetEcPaymentProfiles")
                .All<EsCustomerPaymentProfile>(ConnectionString, null, (cmd, rdr, item) => FillCustomerPaymentProfileItem(cmd, rdr, item, ref propertiesCreditCard, ref propertiesBankAccount, ref propertiesCreditAccount));
        }

        /// <summary>
        /// The anonymous object supplies CardNumber, CardCode and AccountNumber in masked form.
        /// Card and account numbers keep their last four characters, and the card code is fully
        /// masked. The procedure's scalar result is returned as the new profile's id, after the
        /// callback has run and the transaction has committed.
        /// </summary>
        public int CreateCustomePaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile, Action action = null)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var trans = cn.BeginTransaction())
                {
                    var res = new SqlCommandBuilder()
                        .AddObject(customerPaymentProfile, "Id", "DefaultPaymentProfile")
                        .AddObject(customerPaymentProfile.CreditCard, "CardNumber", "CardCode")
                        .AddObject(customerPaymentProfile.BankAccount, "AccountNumber")
                        .AddObject(customerPaymentProfile.CreditAccount)
                        .AddObject(new
                        {
                            CardNumber = GetMaskedNumValue(customerPaymentProfile.CreditCard?.CardNumber, 4),
                            CardCode = GetMaskedNumValue(customerPaymentProfile.CreditCard?.CardCode, 0),
                            AccountNumber = GetMaskedNumValue(customerPaymentProfile.BankAccount?.AccountNumber, 4),
                        })
                        .AddObject(new
                        {
                            userId = userId,
                        })
                        .GetProcedureCommand("AddEcPaymentProfile")
                        .ExecuteScalar<int>(trans);
                    if (action != null)
                        action();
                    trans.Commit();
                    return res;
                }
            }
        }

        /// <summary>
        /// Returns null or empty input unchanged. Otherwise it keeps the last visibleCount
        /// characters and puts one X in place of each earlier character. For example,
        /// "4111222233334444" with 4 gives twelve X's and then "4444". "123" with 0 gives "XXX".
        /// When visibleCount is at least the length, the whole value comes back, so "12" with 4
        /// stays "12".
        /// </summary>
        private string GetMaskedNumValue(string val, int visibleCount)
        {
            if (string.IsNullOrEmpty(val))
                return val;
            string visiblePartString = string.Join("", val.Reverse().Take(visibleCount).Reverse());
            if (visibleCount >= val.Length)
                return visiblePartString;
            return string.Join("", Enumerable.Range(0, val.Length - visibleCount).Select(o => "X")) + visiblePartString;
        }

        /// <summary>
        /// Sends the masked CardNumber, CardCode and AccountNumber values in the same way as
        /// creation. The callback runs before commit, and an exception from it rolls the update
        /// back.
        /// </summary>
        public void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile, Action action = null)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var trans = cn.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(customerPaymentProfile, "CustomerPaymentProfileId")
                        .AddObject(customerPaymentProfile.CreditCard)
                        .AddObject(customerPaymentProfile.BankAccount)
                        .AddObject(customerPaymentProfile.CreditAccount)
                        .AddObject(new
                        {
                            CardNumber = GetMaskedNumValue(customerPaymentProfile.CreditCard?.CardNumber, 4),
                            CardCode = GetMaskedNumValue(customerPaymentProfile.CreditCard?.CardCode, 0),
                            AccountNumber = GetMaskedNumValue(customerPaymentProfile.BankAccount?.AccountNumber, 4),
                        })
                        .AddObject(new
                        {
                            userId = userId,
                        })
                        .GetProcedureCommand("UpdateEcPaymentProfile")
                        .ExecuteNonQuery(trans);
                    if (action != null)
                        action();
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// This is a soft delete. The row is kept and ArchivedAt is set to the local current time,
        /// so unarchived-only reads such as GetCustomerPaymentProfiles no longer return it.
        /// </summary>
        public void DeleteCustomerPaymentProfile(int userId, int id, Action action)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var trans = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {

                    // If the profile backs any subscription whose EndDate is still null, the
                    // method throws business error -4104 before archiving. The RepeatableRead
                    // transaction keeps the rows read by the check locked until commit.
                    if (new SqlCommandBuilder()
                        .AddObject(new
                         {
                             userId = userId,
                             paymentProfileId = id,
                             EndDate = DBNull.Value,
                         })
                        .GetSelectCommand("EcSubscriptions")
                        .Any(trans))
                        throw BusinessErrorCodes.Throw(-4104);

                    // The update command is keyed on userId and id, so the profile is only
                    // archived when it belongs to the given user.
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            userId = userId,
                            id = id,
                            ArchivedAt = DateTime.Now,
                        })
                        .GetUpdateCommand("EcPaymentProfiles", nameof(userId), nameof(id))
                        .ExecuteNonQuery(trans);
                    if (action != null)
                        action();
                    trans.Commit();
                }
            }
        }
        /// <summary>
        /// Builds the shared transaction listing. A table variable is filled from
        /// GetEcPaymentProfilesAll and left-joined on the paying profile
        /// (TransactionPaymentProfileId) to obtain a display name. Rows are filtered on the ledger
        /// profile (PaymentProfileId). A null paymentProfileId returns every transaction of the
        /// user. TransactionType codes 0 to 4 get readable names, and any other code shows "-".
        /// </summary>
        private SqlCommandBuilder.Command GetPaymentProfileTrransactionsCommand(int userId, int? paymentProfileId)
        {
            var sqlCommandBuilder = new SqlCommandBuilder();
            sqlCommandBuilder.AddObject(new { userId = userId, paymentProfileId = paymentProfileId });
            return sqlCommandBuilder.GetCommand(@"
" + GetDeclarationsForEcPaymentProfilesDecrypted() + @"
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
	" + GetPaymentProfileExpression("EcPaymentProfiles") + @" as PaymentProfileName,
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
        /// INSERT ... EXEC maps the procedure's result columns by position, so the order and types
        /// of these columns must match GetEcPaymentProfilesAll's output.
        /// </summary>
        private string GetDeclarationsForEcPaymentProfilesDecrypted()
        {
            return @"
                declare @EcPaymentProfiles Table(
	                [UserId] [int] NOT NULL,
	                [CustomerPaymentProfileId] [nvarchar](256) NULL,
	                [CustomerType] [int] NOT NULL,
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
            return @"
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
        /// Same table as the parameterless overload, filled from GetEcTransactionsFromDate. The
        /// date is inlined with its time part dropped, and the "/" in the custom format is written
        /// as the current culture's date separator.
        /// </summary>
        private string GetDeclarationsForEcTransactionsDecrypted(DateTime fromDate)
        {
            return string.Format(@"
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
                Insert @EcTransactions Exec GetEcTransactionsFromDate '{0:yyyy/MM/dd}'
            ", fromDate);
        }

        /// <summary>
        /// An empty sort, or one that is not a single word optionally followed by ASC or DESC,
        /// falls back to "CreatedAt DESC". Any other accepted sort gets ", CreatedAt DESC" appended
        /// as a tiebreaker, so "Amount asc" becomes "Amount asc, CreatedAt DESC".
        /// </summary>
        public DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymentProfileId, string sortColumn, int startRow, int maximumRows)
        {
            if (string.IsNullOrEmpty(sortColumn))
                sortColumn = "CreatedAt DESC";
            else
            if (!Regex.IsMatch(sortColumn, @"^\s*\w+(\s+(ASC|DESC))?\s*$", RegexOptions.IgnoreCase))
                sortColumn = "CreatedAt DESC";
            else
            if (!sortColumn.StartsWith("CreatedAt"))
                sortColumn = sortColumn + ", CreatedAt DESC";

            var cmd = GetPaymentProfileTrransactionsCommand(userId, paymentProfileId);

            // startRow is zero-based and ROW_NUMBER is one-based. With startRow 20 and maximumRows
            // 10, the filter is RowN BETWEEN 21 AND 30. The sort text is placed directly into
            // ORDER BY, which is why it is reduced to the pattern above.
            cmd.CommandText = string.Format(@"SELECT * FROM  (SELECT ROW_NUMBER() OVER (ORDER BY  {0}) as RowN, T.*  FROM  (
{1}
) T)T WHERE T.RowN BETWEEN {2} AND {3}
", sortColumn, cmd.CommandText, startRow + 1, startRow + maximumRows);

            return cmd.FillDataTable(ConnectionString, null);
        }

        /// <summary>
        /// Wraps the same listing text in COUNT(*), so the total matches the rows the paged method
        /// numbers.
        /// </summary>
        public int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymentProfileId)
        {
            var cmd = GetPaymentProfileTrransactionsCommand(userId, paymentProfileId);

            cmd.CommandText = "SELECT COUNT(*) as Cnt FROM (\n" + cmd.CommandText + "\n) T";

            return cmd.ExecuteScalar<int>(ConnectionString, null);
        }

        public DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId)
        {
            var cmd = GetPaymentProfileTrransactionsCommand(userId, null);

            cmd.CommandText = @"SELECT * FROM (
" + cmd.CommandText + @"
) T WHERE T.Id=@id
";

            cmd.Parameters.Add(new SqlParameter
            {
                ParameterName = "@id",
                SqlDbType = SqlDbType.Int,
                Value = transactionId,
            });

            var res = cmd.FillDataTable(ConnectionString, null);

            // Attachment file ids are read on a separate command outside any transaction, filtered
            // by both transactionId and userId.
            var fileids =
                new SqlCommandBuilder()
                    .AddObject(new
                    {
                        transactionId = transactionId,
                        userId = userId
                    })
                    .GetSelectCommand("EcPaymentProfileTransactionAttachments")
                    .Execute(ConnectionString, null, c =>
                    {
                        var res1 = new List<int>();
                        using (var rdr = c.ExecuteReader())
                        {
                            while (rdr.Read())
                                res1.Add((int)rdr["FileId"]);
                        }
                        return res1;
                    });


            // The ids are joined with commas into a new Attachments column on the first row, for
            // example [5, 9] becomes "5,9", and no ids give an empty string. Rows[0] requires the
            // lookup to have returned at least one row.
            res.Columns.Add("Attachments");
            res.Rows[0]["Attachments"] = string.Join(",", fileids);


            return res;
        }

        /// <summary>
        /// Type codes are written into the SQL as integers, so passing types 1 and 3 adds "AND
        /// TransactionType IN (1, 3)". With no types every transaction counts, and the result is
        /// the profile's balance. Because types is a params array after the optional transaction,
        /// callers must pass the transaction positionally in order to filter by type.
        /// </summary>
        public decimal GetPaymentProfileTransactionsSum(int userId, int paymentProfileId, SqlTransaction transaction = null, params EsTransactionType[] types)
        {
            var typesExpr = types.Length == 0 ? "" : "AND TransactionType IN (" + string.Join(", ", types.Select(o => ((int)o).ToString())) + ")";
            return
                new SqlCommandBuilder()
                .AddObject(new
                {
                    userId = userId,
                    paymentProfileId = paymentProfileId,
                })
                .GetCommand(@"SELECT SUM(Amount) as val
FROM EcPaymentProfileTransactions t
WHERE t.UserId = @userId AND t.PaymentProfileId=@paymentProfileId " + typesExpr)
                .ExecuteScalar<decimal>(ConnectionString, transaction);
        }

        /// <summary>
        /// Reading the balance and inserting the new transaction share one RepeatableRead
        /// transaction. For example, with a sum of 100 and an amount of -30, the row gets
        /// StartBalance 100 and EndBalance 70. Zero and negative amounts are recorded as
        /// AdjustmentDebit, and positive amounts as AdjustmentCredit.
        /// </summary>
        public void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var trans = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    var sum = GetPaymentProfileTransactionsSum(userId, id, trans);
                    CratePaymentProfileTransaction(new PaymentProfileTransaction()
                    {
                        Id = 0,
                        Amount = amount,
                        AttachmentId = attachmentId,
                        Comment = comment,
                        CreatedAt = DateTime.Now,
                        StartBalance = sum,
                        EndBalance = sum + amount,
                        UserId = userId,
                        PaymentProfileId = id,
                        SubscriptionId = null,
                        TransactionId = null,
                        TransactionType = amount <= 0 ? PaymentProfileTransactionType.AdjustmentDebit : PaymentProfileTransactionType.AdjustmentCredit,
                        TransactionPaymentProfileId = null
                    }, trans);
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Runs only inside the caller's transaction and returns the new row's identity. Each
        /// attachment id becomes one link row that points at that identity and the item's UserId. A
        /// null array adds no links, and repeated ids are inserted once per occurrence.
        /// </summary>
        private int CratePaymentProfileTransaction(PaymentProfileTransaction item, SqlTransaction trans)
        {
            var res =
                new SqlCommandBuilder()
                    .AddObject(item, "AttachmentId")
                    .GetInsertCommand("EcPaymentProfileTransactions", "Id")
                    .SelectScopeIdentity(SqlDbType.Int)
                    .ExecuteScalar<int>(trans);

            if (item.AttachmentId != null)
                foreach (var t in item.AttachmentId)
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            FileId = t,
                            transactionId = res,
                            userId = item.UserId
                        })
                        .GetInsertCommand("EcPaymentProfileTransactionAttachments")
                        .ExecuteNonQuery(ConnectionString, trans);

            return res;
        }

        /// <summary>
        /// id is the ledger profile whose balance changes. paymentProfileId is stored as
        /// TransactionPaymentProfileId, the profile the transaction listing shows as the payer, and
        /// may be null. The balance arithmetic matches the adjustment method: with a sum of 50 and
        /// an amount of 20, the row gets StartBalance 50 and EndBalance 70.
        /// </summary>
        public void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var trans = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    var sum = GetPaymentProfileTransactionsSum(userId, id, trans);
                    CratePaymentProfileTransaction(new PaymentProfileTransaction()
                    {
                        Id = 0,
                        Amount = amount,
                        AttachmentId = attachmentId,
                        Comment = comment,
                        CreatedAt = DateTime.Now,
                        StartBalance = sum,
                        EndBalance = sum + amount,
                        UserId = userId,
                        PaymentProfileId = id,
                        SubscriptionId = null,
                        TransactionId = null,
                        TransactionType = PaymentProfileTransactionType.OfflinePayment,
                        TransactionPaymentProfileId = paymentProfileId
                    }, trans);
                    trans.Commit();
                }
            }
        }
    }
}
