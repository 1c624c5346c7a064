/*
 * Brings the database to version 3065. It adds an integer state column to e-commerce transactions
 * and an integer type column to payment profiles, then rebuilds the decrypted views and the add,
 * update and read procedures so they carry those columns. The column batches run first because the
 * altered views and procedures name the new columns and would fail to compile without them. Writes
 * pass sensitive text through dbo.NewFieldEncrypt and reads go through the decrypted views. Both
 * are bracketed by OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator orders migrations by the number 3065 and records each one it applies, so this
	/// Up runs only on a database that has not yet recorded it; the text after the number is a
	/// description only.
	/// </summary>
	[Migration(3065, "#498. Payment Profile for ACH Payments")]
	public class Migration3065 : Migration
	{
		/// <summary>
		/// Column additions check information_schema first, and each procedure is dropped if
		/// present before it is created, so rerunning those parts gives the same result. NOT NULL
		/// with Default (0) lets the columns be added to tables that already hold rows, and every
		/// existing row gets 0. The two ALTER VIEW statements have no guard and need
		/// EcTransactionsDecrypted and EcPaymentProfilesDecrypted to exist already. The GO lines
		/// split the script into batches, which SQL Server requires because CREATE PROCEDURE and
		/// ALTER VIEW must each open their own batch.
		/// </summary>
		public override void Up()
		{
			// The add procedures read SCOPE_IDENTITY() straight after their INSERT, before
			// CloseCYNEDEXKey, and return it as a one-row result. @TransactionState defaults to 0,
			// but @ProfileType has no default, so callers of the profile procedures must pass it.
			// Expiry integers are stored as encrypted text: str(2027) gives '      2027' (ten
			// characters, right-aligned), ltrim turns it into '2027', and the view's TRY_CONVERT
			// returns NULL rather than an error for text that is not a number. Update and single
			// Get match Id and UserId together, so another user's Id hits no row.
			// GetEcPaymentProfiles with a NULL @ArchivedAt returns unarchived profiles only, and
			// otherwise only profiles archived at exactly that time.
			Execute.Sql(
				 @"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'EcTransactions' AND COLUMN_NAME='TransactionState')
BEGIN
	ALTER TABLE EcTransactions ADD TransactionState int NOT NULL Default (0)
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'EcPaymentProfiles' AND COLUMN_NAME='ProfileType')
BEGIN
	ALTER TABLE EcPaymentProfiles ADD ProfileType int NOT NULL Default (0)
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddEcTransaction')
DROP PROCEDURE AddEcTransaction
GO

CREATE PROCEDURE [dbo].[AddEcTransaction]
(
	@UserId int,
	@Amount decimal(18, 2),
	@TransactionType int,
	@PaymentProfileId int,
	@SubscriptionId int,
	@CreatedAt datetime,
	@StartBalance decimal(18, 2) = 0,
	@EndBalance decimal(18, 2) = 0,
	@Comment nvarchar(256),
	@CheckNumber nvarchar(255),
	@TransactionState int = 0
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	INSERT INTO EcTransactions (
	   [UserId]
      ,[Amount]
      ,[TransactionType]
      ,[PaymentProfileId]
      ,[SubscriptionId]
      ,[CreatedAt]
      ,[StartBalance]
      ,[EndBalance]
      ,[Comment]
      ,[CheckNumber]
	  ,[TransactionState]
    )
	VALUES (
		@UserId,
		@Amount,
		@TransactionType,
		@PaymentProfileId,
		@SubscriptionId,
		@CreatedAt,
		@StartBalance,
		@EndBalance,
		dbo.NewFieldEncrypt(@Comment),
		dbo.NewFieldEncrypt(@CheckNumber),
		@TransactionState
	)

	DECLARE @Id int
	SET @Id = SCOPE_IDENTITY()
	EXEC CloseCYNEDEXKey
	SELECT @Id
END
GO

ALTER VIEW [dbo].[EcTransactionsDecrypted]
AS
SELECT     
	T.Id, 
	T.UserID, 
	T.TransactionId,
	T.Amount,
	T.TransactionType,
	T.PaymentProfileId,
	T.SubscriptionId,
	T.CreatedAt,
	T.StartBalance,
	T.EndBalance,
	T.TransactionState,
	Comment = dbo.NewFieldDecrypt(T.Comment) COLLATE Latin1_General_CI_AS, 
	CheckNumber = dbo.NewFieldDecrypt(T.CheckNumber) COLLATE Latin1_General_CI_AS
FROM dbo.EcTransactions AS T
GO

ALTER VIEW [dbo].[EcPaymentProfilesDecrypted]
AS
SELECT     
	P.Id, 
	P.UserID, 
	P.CustomerPaymentProfileId,
	P.CustomerType,
	P.ProfileType,
	FirstName = dbo.NewFieldDecrypt(P.FirstName) COLLATE Latin1_General_CI_AS, 
	LastName = dbo.NewFieldDecrypt(P.LastName) COLLATE Latin1_General_CI_AS, 
	Company = dbo.NewFieldDecrypt(P.Company) COLLATE Latin1_General_CI_AS, 
	Address = dbo.NewFieldDecrypt(P.Address) COLLATE Latin1_General_CI_AS, 
	City = dbo.NewFieldDecrypt(P.City) COLLATE Latin1_General_CI_AS, 
	State = dbo.NewFieldDecrypt(P.State) COLLATE Latin1_General_CI_AS, 
	Zip = dbo.NewFieldDecrypt(P.Zip) COLLATE Latin1_General_CI_AS, 
	Country = dbo.NewFieldDecrypt(P.Country) COLLATE Latin1_General_CI_AS, 
	Phone = dbo.NewFieldDecrypt(P.Phone) COLLATE Latin1_General_CI_AS, 
	Fax = dbo.NewFieldDecrypt(P.Fax) COLLATE Latin1_General_CI_AS, 
	CardNumber = dbo.NewFieldDecrypt(P.CardNumber) COLLATE Latin1_General_CI_AS, 
	ExpirationDateYear = TRY_CONVERT(int, dbo.NewFieldDecrypt(P.ExpirationDateYearStr)),
	ExpirationDateMonth = TRY_CONVERT(int, dbo.NewFieldDecrypt(P.ExpirationDateMonthStr)),
	CardCode = dbo.NewFieldDecrypt(P.CardCode) COLLATE Latin1_General_CI_AS, 
	NameOnAccount = dbo.NewFieldDecrypt(P.NameOnAccount) COLLATE Latin1_General_CI_AS, 
	P.AccountType,
	AbaRoutingNumber = dbo.NewFieldDecrypt(P.AbaRoutingNumber) COLLATE Latin1_General_CI_AS, 
	AccountNumber = dbo.NewFieldDecrypt(P.AccountNumber) COLLATE Latin1_General_CI_AS, 
	BankName = dbo.NewFieldDecrypt(P.BankName) COLLATE Latin1_General_CI_AS,
	P.ArchivedAt,
	CreditAccountName = dbo.NewFieldDecrypt(P.CreditAccountName) COLLATE Latin1_General_CI_AS
FROM dbo.EcPaymentProfiles AS P
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddEcPaymentProfile')
DROP PROCEDURE AddEcPaymentProfile
GO

CREATE PROCEDURE [dbo].[AddEcPaymentProfile]
(
		@UserId int,
		@CustomerPaymentProfileId nvarchar(256),
		@CustomerType int,
		@FirstName nvarchar(256),
		@LastName nvarchar(256),
		@Company nvarchar(256),
		@Address nvarchar(256),
		@City nvarchar(256),
		@State nvarchar(256),
		@Zip nvarchar(256),
		@Country nvarchar(256),
		@Phone nvarchar(256),
		@Fax nvarchar(256),
		@CardNumber nvarchar(256),
		@ExpirationDateYear int,
		@ExpirationDateMonth int,
		@CardCode nvarchar(256),
		@NameOnAccount nvarchar(256),
		@AccountType int,
		@AbaRoutingNumber nvarchar(256),
		@AccountNumber nvarchar(256),
		@BankName nvarchar(256),
		@CreditAccountName nvarchar(256),
		@ProfileType int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	INSERT INTO EcPaymentProfiles ([UserId]
      ,[CustomerPaymentProfileId]
      ,[CustomerType]
      ,[FirstName]
      ,[LastName]
      ,[Company]
      ,[Address]
      ,[City]
      ,[State]
      ,[Zip]
      ,[Country]
      ,[Phone]
      ,[Fax]
      ,[CardNumber]
      ,[ExpirationDateYearStr]
      ,[ExpirationDateMonthStr]
      ,[CardCode]
      ,[NameOnAccount]
      ,[AccountType]
      ,[AbaRoutingNumber]
      ,[AccountNumber]
      ,[BankName]
      ,[CreditAccountName]
	  ,[ProfileType])
	VALUES (
		@UserId,
		@CustomerPaymentProfileId,
		@CustomerType,
		dbo.NewFieldEncrypt(@FirstName),
		dbo.NewFieldEncrypt(@LastName),
		dbo.NewFieldEncrypt(@Company),
		dbo.NewFieldEncrypt(@Address),
		dbo.NewFieldEncrypt(@City),
		dbo.NewFieldEncrypt(@State),
		dbo.NewFieldEncrypt(@Zip),
		dbo.NewFieldEncrypt(@Country),
		dbo.NewFieldEncrypt(@Phone),
		dbo.NewFieldEncrypt(@Fax),
		dbo.NewFieldEncrypt(@CardNumber),
		dbo.NewFieldEncrypt(ltrim(str(@ExpirationDateYear))),
		dbo.NewFieldEncrypt(ltrim(str(@ExpirationDateMonth))),
		dbo.NewFieldEncrypt(@CardCode),
		dbo.NewFieldEncrypt(@NameOnAccount),
		@AccountType,
		dbo.NewFieldEncrypt(@AbaRoutingNumber),
		dbo.NewFieldEncrypt(@AccountNumber),
		dbo.NewFieldEncrypt(@BankName),
		dbo.NewFieldEncrypt(@CreditAccountName),
		@ProfileType
	)

	DECLARE @Id int
	SET @Id = SCOPE_IDENTITY()
	EXEC CloseCYNEDEXKey
	SELECT @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateEcPaymentProfile')
DROP PROCEDURE UpdateEcPaymentProfile
GO

CREATE PROCEDURE [dbo].[UpdateEcPaymentProfile]
(
		@Id int,
		@UserId int,
		@CustomerType int,
		@FirstName nvarchar(256),
		@LastName nvarchar(256),
		@Company nvarchar(256),
		@Address nvarchar(256),
		@City nvarchar(256),
		@State nvarchar(256),
		@Zip nvarchar(256),
		@Country nvarchar(256),
		@Phone nvarchar(256),
		@Fax nvarchar(256),
		@CardNumber nvarchar(256),
		@ExpirationDateYear int,
		@ExpirationDateMonth int,
		@CardCode nvarchar(256),
		@NameOnAccount nvarchar(256),
		@AccountType int,
		@AbaRoutingNumber nvarchar(256),
		@AccountNumber nvarchar(256),
		@BankName nvarchar(256),
		@CreditAccountName nvarchar(256),
		@ProfileType int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	UPDATE EcPaymentProfiles 
      set [CustomerType] = @CustomerType
      ,[FirstName] = dbo.NewFieldEncrypt(@FirstName)
      ,[LastName] = dbo.NewFieldEncrypt(@LastName)
      ,[Company] = dbo.NewFieldEncrypt(@Company)
      ,[Address] = dbo.NewFieldEncrypt(@Address)
      ,[City] = dbo.NewFieldEncrypt(@City)
      ,[State] = dbo.NewFieldEncrypt(@State)
      ,[Zip] = dbo.NewFieldEncrypt(@Zip)
      ,[Country] = dbo.NewFieldEncrypt(@Country)
      ,[Phone] = dbo.NewFieldEncrypt(@Phone)
      ,[Fax] = dbo.NewFieldEncrypt(@Fax)
      ,[CardNumber] = dbo.NewFieldEncrypt(@CardNumber)
      ,[ExpirationDateYearStr] = dbo.NewFieldEncrypt(ltrim(str(@ExpirationDateYear)))
      ,[ExpirationDateMonthStr] = dbo.NewFieldEncrypt(ltrim(str(@ExpirationDateMonth)))
      ,[CardCode] = dbo.NewFieldEncrypt(@CardCode)
      ,[NameOnAccount] = dbo.NewFieldEncrypt(@NameOnAccount)
      ,[AccountType] = @AccountType
      ,[AbaRoutingNumber] = dbo.NewFieldEncrypt(@AbaRoutingNumber)
      ,[AccountNumber] = dbo.NewFieldEncrypt(@AccountNumber)
      ,[BankName] = dbo.NewFieldEncrypt(@BankName)
      ,[CreditAccountName] = dbo.NewFieldEncrypt(@CreditAccountName)
	  ,[ProfileType] = @ProfileType
	WHERE Id = @Id AND UserId = @UserId

	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcPaymentProfile')
DROP PROCEDURE GetEcPaymentProfile
GO

CREATE PROCEDURE [dbo].[GetEcPaymentProfile]
(
	@Id int,
	@UserId int
)
AS
EXEC OpenCYNEDEXKey

SELECT [UserId]
      ,[CustomerPaymentProfileId]
      ,[CustomerType]
      ,[FirstName]
      ,[LastName]
      ,[Company]
      ,[Address]
      ,[City]
      ,[State]
      ,[Zip]
      ,[Country]
      ,[Phone]
      ,[Fax]
      ,[CardNumber]
      ,[ExpirationDateYear]
      ,[ExpirationDateMonth]
      ,[CardCode]
      ,[NameOnAccount]
      ,[AccountType]
      ,[AbaRoutingNumber]
      ,[AccountNumber]
      ,[BankName]
      ,[ArchivedAt]
      ,[Id]
      ,[CreditAccountName]
	  ,[ProfileType]
FROM [dbo].[EcPaymentProfilesDecrypted]
WHERE Id = @Id AND UserId = @UserId

EXEC CloseCYNEDEXKey
RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcPaymentProfiles')
DROP PROCEDURE GetEcPaymentProfiles
GO

CREATE PROCEDURE [dbo].[GetEcPaymentProfiles]
(
	@UserId int,
	@ArchivedAt datetime = NULL
)
AS
EXEC OpenCYNEDEXKey

SELECT [UserId]
      ,[CustomerPaymentProfileId]
      ,[CustomerType]
      ,[FirstName]
      ,[LastName]
      ,[Company]
      ,[Address]
      ,[City]
      ,[State]
      ,[Zip]
      ,[Country]
      ,[Phone]
      ,[Fax]
      ,[CardNumber]
      ,[ExpirationDateYear]
      ,[ExpirationDateMonth]
      ,[CardCode]
      ,[NameOnAccount]
      ,[AccountType]
      ,[AbaRoutingNumber]
      ,[AccountNumber]
      ,[BankName]
      ,[ArchivedAt]
      ,[Id]
      ,[CreditAccountName]
	  ,[ProfileType]
FROM [dbo].[EcPaymentProfilesDecrypted]
WHERE UserId=@UserId
	AND (@ArchivedAt IS NULL AND ArchivedAt IS NULL OR @ArchivedAt IS NOT NULL AND ArchivedAt = @ArchivedAt)

EXEC CloseCYNEDEXKey
RETURN
GO
"
				);
		}

		/// <summary>
		/// Down makes no changes, so migrating below 3065 leaves the added columns and the rebuilt
		/// views and procedures as Up left them.
		/// </summary>
		public override void Down()
		{
		}
	}
}
