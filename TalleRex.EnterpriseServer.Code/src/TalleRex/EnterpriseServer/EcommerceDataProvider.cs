/*
 * Reads and writes e-commerce customers, payment profiles, the payment-profile transaction ledger
 * and product categories through SqlCommandBuilder, using both stored procedures and generated
 * table commands. Each write method opens its own connection and transaction, runs its commands,
 * and commits last; several also run a caller-supplied callback inside that transaction first, so
 * a throw from any step leaves the work uncommitted. A payment profile is read into one of three
 * shapes, chosen per row by which number column is filled, and card and account numbers are masked
 * before they are stored. A profile's balance is the sum of its ledger rows. Each new row stores
 * that sum as its start balance, read inside a Serializable transaction. Transaction lists, counts
 * and single rows all wrap one base query, so they filter the same way.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TalleRex.Providers.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using System;
using System.Data.SqlClient;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        /// <summary>
        /// Returns the first service id that DataProvider finds for the "Ecommerce" group, or null
        /// when it finds none.
        /// </summary>
        public int? GetFirstServiceId()
        {
            return DataProvider.GetFirstServiceId("Ecommerce");
        }
        /// <summary>
        /// Loads a customer by user id through the GetEcCustomer procedure, mapping the first
        /// result row onto a CustomerProfile.
        /// </summary>
        public CustomerProfile GetCustomerProfile(int userid)
        {
            return new SqlCommandBuilder()
                .AddObject(new { UserId = userid }).GetProcedureCommand("GetEcCustomer").First<CustomerProfile>(ConnectionString, null);
        }

        /// <summary>
        /// Passes every property of the customer to AddEcCustomer as a procedure parameter.
        /// </summary>
        public void CreateCustomer(CustomerProfile customer, Action act = null)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(customer).GetProcedureCommand("AddEcCustomer").ExecuteNonQuery(trans);
                    // The callback runs on the still-open transaction before Commit. If it throws,
                    // Commit is skipped, and disposing an uncommitted SqlTransaction rolls the
                    // insert back.
                    act?.Invoke();
                    trans.Commit();

                }
            }
        }

        /// <summary>
        /// Follows the same pattern as CreateCustomer, but calls UpdateEcCustomer. The optional
        /// callback again runs before Commit, so its failure undoes the update.
        /// </summary>
        public void UpdateCustomer(CustomerProfile customer, Action act = null)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(customer).GetProcedureCommand("UpdateEcCustomer").ExecuteNonQuery(trans);
                    act?.Invoke();
                    trans.Commit();

                }
            }
        }

        /// <summary>
        /// Removes a customer's EcCustomers row unless the payment-profile check below finds rows.
        /// Any error code raised here reaches the caller before anything is deleted.
        /// </summary>
        public void DeleteCustomer(int merchantCustomerId, Action act = null)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // RepeatableRead keeps shared locks on the payment-profile rows read by the check
                // until commit, so those rows cannot be changed between the check and the delete.
                using (var trans = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // Selects EcPaymentProfiles rows matching this user and the AccountNumber
                    // value given. If any row comes back, the customer is not deleted.
                    if (
                        new SqlCommandBuilder()
                            .AddObject(new
                            {
                                UserId = merchantCustomerId,
                                AccountNumber = DBNull.Value
                            })
                            .GetSelectCommand("EcPaymentProfiles")
                            .Any(trans))
                    {
                        throw BusinessErrorCodes.Throw(-4106, false);
                    }
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            UserId = merchantCustomerId,
                        })
                        .GetDeleteCommand("EcCustomers")
                        .ExecuteNonQuery(trans);
                    // The callback runs after the delete but before Commit, so a throw from it
                    // rolls the delete back.
                    act?.Invoke();
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Returns every customer from the GetEcCustomersAll procedure, with no filtering or
        /// paging.
        /// </summary>
        public IEnumerable<CustomerProfile> GetAllCustomers()
        {
            return new SqlCommandBuilder().GetProcedureCommand("GetEcCustomersAll").All<CustomerProfile>(ConnectionString, null);
        }

        /// <summary>
        /// Reads one payment profile by id and owner. The optional transaction lets callers that
        /// already hold one read inside it.
        /// </summary>
        public EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id, SqlTransaction transaction = null)
        {
            // These start null and are passed by ref into the per-row filler. Whatever
            // GetInstanceFromReader stores in them stays for the rest of this one query.
            PropertyInfo[] propertiesCreditCard = null;
            PropertyInfo[] propertiesBankAccount = null;
            PropertyInfo[] propertiesCreditAccount = null;
            return new SqlCommandBuilder()
                .AddObject(new { Id = id, UserId = userId }).GetProcedureCommand("GetEcPaymentProfile")
                .First<EsCustomerPaymentProfile>(ConnectionString, transaction, (cmd, rdr, item) =>
                {
                    FillCustomerPaymentProfileItem(cmd, rdr, item, ref propertiesCreditCard, ref propertiesBankAccount, ref propertiesCreditAccount);
                });
        }

        /// <summary>
        /// Attaches exactly one detail object per row, checking the columns in a fixed order. A
        /// filled CardNumber gives a credit card, even if AccountNumber is also set. Otherwise a
        /// filled AccountNumber gives a bank account. If neither is filled, the row becomes a
        /// credit account.
        /// </summary>
        private static void FillCustomerPaymentProfileItem(SqlCommandBuilder.Command cmd, SqlDataReader rdr, EsCustomerPaymentProfile item, ref PropertyInfo[] propertiesCreditCard, ref PropertyInfo[] propertiesBankAccount, ref PropertyInfo[] propertiesCreditAccount)
        {
            if (rdr["CardNumber"] != DBNull.Value)
            {
                item.CreditCard = cmd.GetInstanceFromReader<CustomerPaymentProfileCreditCard>(rdr, ref propertiesCreditCard);
            }
            else if (rdr["AccountNumber"] != DBNull.Value)
            {
                item.BankAccount = cmd.GetInstanceFromReader<CustomerPaymentProfileBankAccount>(rdr, ref propertiesBankAccount);
            }
            else
            {
                item.CreditAccount = cmd.GetInstanceFromReader<CustomerPaymentProfileCeditAccount>(rdr, ref propertiesCreditAccount);
            }
        }

        /// <summary>
        /// Lists all of a user's payment profiles. The three property caches are shared across
        /// every row of this call.
        /// </summary>
        public List<EsCustomerPaymentProfile> GetCustomerPaymentProfiles(int userId)
        {
            PropertyInfo[] propertiesCreditCard = null;
            PropertyInfo[] propertiesBankAccount = null;
            PropertyInfo[] propertiesCreditAccount = null;
            return new SqlCommandBuilder()
                .AddObject(new { UserId = userId, AccountNumber = DBNull.Value }).GetProcedureCommand("GetEcPaymentProfiles")
                .All<EsCustomerPaymentProfile>(ConnectionString, null, (cmd, rdr, item) =>
                {
                    FillCustomerPaymentProfileItem(cmd, rdr, item, ref propertiesCreditCard, ref propertiesBankAccount, ref propertiesCreditAccount);
                });
        }

        /// <summary>
        /// Adds a payment profile and returns the scalar that AddEcPaymentProfile selects, after
        /// the transaction commits.
        /// </summary>
        public int CreateCustomePaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile, Action action = null)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    // Besides Id and DefaultPaymentProfile, the call names CardNumber, CardCode
                    // and AccountNumber on the nested objects. Those three are supplied again in
                    // the anonymous object through GetMaskedNumValue, so the procedure gets the
                    // masked text. The card shows its last 4 digits, the account its last 4, and
                    // the card code none. A null CreditCard or BankAccount gives null for its
                    // fields.
                    var result = new SqlCommandBuilder()
                        .AddObject(customerPaymentProfile, "Id", "DefaultPaymentProfile")
                        .AddObject(customerPaymentProfile.CreditCard, "CardNumber", "CardCode")
                        .AddObject(customerPaymentProfile.BankAccount, "AccountNumber")
                        .AddObject(customerPaymentProfile.CreditAccount)
                        .AddObject(new
                        {
                            CardNumber = GetMaskedNumValue(customerPaymentProfile.CreditCard?.CardNumber, 4),
                            CardCode = GetMaskedNumValue(customerPaymentProfile.CreditCard?.CardCode, 0),
                            AccountNumber = GetMaskedNumValue(customerPaymentProfile.BankAccount?.AccountNumber, 4)
                        })
                        .AddObject(new { UserId = userId })
                        .GetProcedureCommand("AddEcPaymentProfile")
                        .ExecuteScalar<int>(trans);
                    // The callback runs before Commit, so a throw from it also discards the new
                    // profile.
                    action?.Invoke();
                    trans.Commit();
                    return result;
                }
            }
        }

        /// <summary>
        /// Replaces all but the last visibleCount characters with X. For example, "123456789" with
        /// 4 becomes "XXXXX6789", and "123" with 0 becomes "XXX". When visibleCount is at least the
        /// length, the value comes back whole, so "12" with 4 stays "12". Null or empty input is
        /// returned as given, so a missing number stays null.
        /// </summary>
        private string GetMaskedNumValue(string val, int visibleCount)
        {
            if (String.IsNullOrEmpty(val))
            {
                return val;
            }
            // Reverses the string, takes visibleCount characters, and reverses back to get the
            // trailing part. With 0 this gives an empty string.
            string end = string.Join("", val.Reverse().Take(visibleCount).Reverse());
            if (visibleCount >= val.Length)
            {
                return end;
            }
            // Builds one "X" per hidden character and joins them, then appends the visible end.
            return string.Join("", Enumerable.Range(0, val.Length - visibleCount).Select(o => "X")) + end;
        }

        /// <summary>
        /// Sends the profile fields, all three nested detail objects and the masked number values
        /// to UpdateEcPaymentProfile. As in the create path, card, code and account numbers get
        /// masks of 4, 0 and 4 visible characters.
        /// </summary>
        public void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile, Action action = null)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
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
                            AccountNumber = GetMaskedNumValue(customerPaymentProfile.BankAccount?.AccountNumber, 4)
                        })
                        .AddObject(new { UserId = userId })
                        .GetProcedureCommand("UpdateEcPaymentProfile")
                        .ExecuteNonQuery(trans);
                    action?.Invoke();
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Archives a payment profile instead of deleting it, and refuses with an error code when a
        /// subscription still uses it. The action parameter has no default value here, but a null
        /// is still tolerated.
        /// </summary>
        public void DeleteCustomerPaymentProfile(int userId, int id, Action action)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // Looks for EcSubscriptions rows for this user and profile whose DeleteDate is
                    // null. If any exist, the error is thrown before the profile is touched.
                    if (
                        new SqlCommandBuilder()
                            .AddObject(new
                            {
                                EcUserId = userId,
                                EcPaymentProfileId = id,
                                DeleteDate = DBNull.Value
                            })
                            .GetSelectCommand("EcSubscriptions")
                            .Any(trans))
                    {
                        throw BusinessErrorCodes.Throw(-4104, false);
                    }
                    // Sets ArchivedAt to the local time on the profile row matched by the user and
                    // id columns named in GetUpdateCommand. The row stays in EcPaymentProfiles.
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            UserId = userId,
                            Id = id,
                            ArchivedAt = DateTime.Now
                        })
                        .GetUpdateCommand("EcPaymentProfiles", "userId", "id")
                        .ExecuteNonQuery(trans);
                    action?.Invoke();
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Builds the base ledger query that the list, count and single-row readers all wrap. A
        /// null paymentProfileId makes the WHERE clause return every transaction of the user. A
        /// value limits the result to that profile.
        /// </summary>
        private SqlCommandBuilder.Command GetPaymentProfileTrransactionsCommand(int userId, int? paymentProfileId)
        {
            SqlCommandBuilder cmd = new SqlCommandBuilder();
            cmd.AddObject(new { UserId = userId, PaymentProfileId = paymentProfileId });
            // The table variable is declared and filled first in the same batch, so the LEFT JOIN
            // can use it like a table. Transactions whose TransactionPaymentProfileId matches no
            // profile of the user still appear, with null profile columns. TransactionType codes 0
            // to 4 get fixed names, and any other code shows "-".
            return cmd.GetCommand(@"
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
        /// Returns one page of a profile's transactions, ordered by a caller-chosen column, with
        /// CreatedAt DESC added as a tiebreaker.
        /// </summary>
        public DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymentProfileId, string sortColumn, int startRow, int maximumRows)
        {
            // sortColumn is placed directly into the SQL text, so it must be a single word,
            // optionally followed by ASC or DESC. Anything else, including an empty value, falls
            // back to "CreatedAt DESC".
            if (string.IsNullOrEmpty(sortColumn) || !Regex.IsMatch(sortColumn, @"^\w+(\s+(ASC|DESC))?$", RegexOptions.IgnoreCase))
            {
                sortColumn = "CreatedAt DESC";
            }
            else if (!sortColumn.StartsWith("CreatedAt"))
            {
                // For example, "Amount desc" becomes "Amount desc, CreatedAt DESC". A value that
                // already starts with CreatedAt is used as it is.
                sortColumn += ", CreatedAt DESC";
            }

            SqlCommandBuilder.Command cmd = GetPaymentProfileTrransactionsCommand(userId, paymentProfileId);

            // ROW_NUMBER is 1-based while startRow is 0-based. With startRow 20 and maximumRows
            // 10, rows 21 through 30 are returned.
            cmd.CommandText = $@"SELECT * FROM  (SELECT ROW_NUMBER() OVER (ORDER BY  {sortColumn}) as RowN, T.*  FROM  (
{cmd.CommandText}
) T)T WHERE T.RowN BETWEEN {startRow + 1} AND {startRow + maximumRows}
";

            return cmd.FillDataTable(ConnectionString);
        }

        /// <summary>
        /// Counts over the same base query used for paging, so the total matches the pages returned
        /// for the same user and profile.
        /// </summary>
        public int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymentProfileId)
        {
            SqlCommandBuilder.Command cmd = GetPaymentProfileTrransactionsCommand(userId, paymentProfileId);
            cmd.CommandText = @"SELECT COUNT(*) as Cnt FROM (
" + cmd.CommandText + @"
) T";

            return cmd.ExecuteScalar<int>(ConnectionString);
        }


        /// <summary>
        /// Returns one transaction by id from all of the user's transactions, with an added
        /// Attachments column listing its file ids.
        /// </summary>
        public DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId)
        {
            SqlCommandBuilder.Command cmd = GetPaymentProfileTrransactionsCommand(userId, null);
            cmd.CommandText = @"SELECT * FROM (
" + cmd.CommandText + @"
) T WHERE T.Id=@id
";
            // @id is added to the parameters that were already bound, because the outer filter is
            // written after the base command is built.
            cmd.Parameters.Add(new SqlParameter("@id", SqlDbType.Int)
            {
                Value = transactionId
            });

            DataTable table = cmd.FillDataTable(ConnectionString);
            // Attachments are read through a separate command on the connection string, outside
            // any transaction. Each FileId is read as an int.
            var attachments = new SqlCommandBuilder()
                .AddObject(new { TransactionId = transactionId, userId })
                .GetSelectCommand("EcPaymentProfileTransactionAttachments")
                .Execute(ConnectionString, null, command =>
                {
                    var list = new List<int>();
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add((int)reader["FileId"]);
                        }
                    }
                    return list;
                });

            table.Columns.Add("Attachments");
            // Row 0 is read directly, so the transaction id must exist for this user. File ids 3,
            // 7 and 12 are stored as "3,7,12", and no attachments give an empty string.
            table.Rows[0]["Attachments"] = string.Join<int>(",", attachments);
            return table;
        }

        /// <summary>
        /// Sums Amount over the profile's ledger rows, optionally limited to the given types.
        /// Passing the caller's transaction lets the Serializable writers read the balance under
        /// their own locks.
        /// </summary>
        public decimal GetPaymentProfileTransactionsSum(int userId, int paymentProfileId,
            SqlTransaction transaction = null, params EsTransactionType[] types)
        {
            // No types adds no filter. Two types whose integer values are 1 and 3 add "AND
            // TransactionType IN (1, 3)". The values are numbers from enum casts, so they can go
            // straight into the SQL text.
            string types_str = types.Length == 0 ? "" : "AND TransactionType IN (" + string.Join(", ", types.Select(o => ((int)o).ToString())) + ")";
            return
                new SqlCommandBuilder().AddObject(new { UserId = userId, PaymentProfileId = paymentProfileId })
                    .GetCommand(@"SELECT SUM(Amount) as val
FROM EcPaymentProfileTransactions t
WHERE t.UserId = @userId AND t.PaymentProfileId=@paymentProfileId " + types_str)
                    .ExecuteScalar<decimal>(ConnectionString, transaction);
        }

        /// <summary>
        /// Writes a manual adjustment entry whose start balance is the current ledger sum and whose
        /// end balance adds the amount.
        /// </summary>
        public void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // Serializable keeps range locks on the rows read for the balance until commit,
                // so no row can change or be added between reading the sum and writing the new row.
                using (var trans = conn.BeginTransaction(IsolationLevel.Serializable))
                {
                    decimal curentBalance = GetPaymentProfileTransactionsSum(userId, id, trans);
                    // With a balance of 100 and an amount of -30, the row stores a start of 100,
                    // an end of 70 and the debit type. A zero amount also counts as a debit, and
                    // only a positive amount is a credit.
                    CratePaymentProfileTransaction(new PaymentProfileTransaction
                    {
                        Id = 0,
                        Amount = amount,
                        AttachmentId = attachmentId,
                        Comment = comment,
                        CreatedAt = DateTime.Now,
                        StartBalance = curentBalance,
                        EndBalance = curentBalance + amount,
                        UserId = userId,
                        PaymentProfileId = id,
                        SubscriptionId = null,
                        TransactionId = null,
                        TransactionType = (amount <= 0
                            ? PaymentProfileTransactionType.AdjustmentDebitOnPaymentProfile
                            : PaymentProfileTransactionType.AdjustmentCreditOnPaymentProfile),
                        TransactionPaymentProfileId = null
                    }, trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Inserts one ledger row and links its attachments, all on the caller's transaction, and
        /// returns the new row's identity.
        /// </summary>
        private int CratePaymentProfileTransaction(PaymentProfileTransaction item, SqlTransaction trans)
        {
            // AttachmentId is left out of the insert columns, and Id is given to GetInsertCommand.
            // SelectScopeIdentity then returns the identity generated by this insert.
            int id = new SqlCommandBuilder()
                        .AddObject(item, "AttachmentId")
                        .GetInsertCommand("EcPaymentProfileTransactions", "Id")
                        .SelectScopeIdentity(SqlDbType.Int)
                        .ExecuteScalar<int>(trans);
            // A null array links nothing. Each file id gets one
            // EcPaymentProfileTransactionAttachments row that carries the new transaction id and
            // the same user.
            if (item.AttachmentId != null)
            {
                foreach (var attachmentId in item.AttachmentId)
                {
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            FileId = attachmentId,
                            TransactionId = id,
                            UserId = item.UserId
                        })
                        .GetInsertCommand("EcPaymentProfileTransactionAttachments")
                        .ExecuteNonQuery(ConnectionString, trans);
                }
            }
            return id;
        }

        /// <summary>
        /// Records an offline payment against profile id. paymentProfileId may be null, and then
        /// the listing query shows no profile name for this row. The type is OfflinePayment
        /// whatever the sign of the amount.
        /// </summary>
        public void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction(IsolationLevel.Serializable))
                {
                    // The balance is read inside the Serializable transaction, so the stored start
                    // balance matches the rows as they are at commit.
                    decimal curentBalance = GetPaymentProfileTransactionsSum(userId, id, trans);
                    CratePaymentProfileTransaction(new PaymentProfileTransaction
                    {
                        Id = 0,
                        Amount = amount,
                        AttachmentId = attachmentId,
                        Comment = comment,
                        CreatedAt = DateTime.Now,
                        StartBalance = curentBalance,
                        EndBalance = curentBalance + amount,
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

        /// <summary>
        /// Records a payment, then lets the callback perform the external step inside the same
        /// transaction. A throw from the callback rolls back the ledger row too.
        /// </summary>
        public void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment, Func<int, SqlTransaction, string> act)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction(IsolationLevel.Serializable))
                {
                    decimal curentBalance = GetPaymentProfileTransactionsSum(userId, id, trans);
                    int tranId = CratePaymentProfileTransaction(new PaymentProfileTransaction
                    {
                        Id = 0,
                        Amount = amount,
                        AttachmentId = null,
                        Comment = comment,
                        CreatedAt = DateTime.Now,
                        StartBalance = curentBalance,
                        EndBalance = curentBalance + amount,
                        UserId = userId,
                        PaymentProfileId = id,
                        SubscriptionId = null,
                        TransactionId = null,
                        TransactionType = PaymentProfileTransactionType.Payment,
                        TransactionPaymentProfileId = paymentProfileId
                    }, trans);
                    // The callback receives the profile id (id), not the new row's id, together
                    // with the open transaction. A non-null string it returns is saved as the
                    // row's TransactionId. A null callback or null result leaves TransactionId
                    // null.
                    string transactionId = act?.Invoke(id, trans);
                    if (transactionId != null)
                    {
                        // The update is keyed on both Id and UserId, so it touches only the row
                        // inserted above.
                        new SqlCommandBuilder().AddObject(new { UserId = userId, Id = tranId, TransactionId = transactionId })
                            .GetUpdateCommand("EcPaymentProfileTransactions", "Id", "UserId")
                            .ExecuteNonQuery(trans);
                    }

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Inserts a category from its properties. Id is given to GetInsertCommand so the database
        /// supplies it.
        /// </summary>
        public void CreateEcProductCategory(ProductCategory category)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    new SqlCommandBuilder()
                            .AddObject(category)
                            .GetInsertCommand("EcProductCategories", "Id")
                            .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Walks up the ancestor chain from the proposed parent and rejects the move if it meets
        /// the category itself. For example, moving category 5 under 8, when 8's parent is 5,
        /// returns false. The walk ends with true at a category whose ParentId is null. A null
        /// parentid returns true at once.
        /// </summary>
        private bool AllowUpdateParentProductCategory(int id, int? parentid, SqlTransaction trans = null)
        {
            while (parentid != null)
            {
                if (parentid == id)
                {
                    return false;
                }
                parentid = GetEcProductCategory(parentid.Value, trans).ParentId;
            }
            return true;
        }

    }
}
