/*
 * Migration 18 moves personal and payment fields of EcPaymentProfiles, EcTransactions, EcCustomers
 * and EcInvoiceItems to values written through dbo.NewFieldEncrypt and read back through
 * dbo.NewFieldDecrypt. Up runs one multi-batch SQL script. The script widens each affected column
 * to nullable NVARCHAR(MAX) and adds text columns for the card expiry. It then drops and recreates
 * one Decrypted view per table, along with the procedures that read or write those fields. Every
 * recreated procedure calls OpenCYNEDEXKey before touching the fields and CloseCYNEDEXKey
 * afterward.
 */
using System.Linq;

using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	/// <summary>
	/// The number 18 is the version FluentMigrator records once Up succeeds. Renumbering it would
	/// make the runner treat the script as a new migration and run it again on databases that
	/// already hold version 18.
	/// </summary>
	[Migration(18, "Encryption CYNEDEX Subscriptions tables")]
	public class Migration0018 : Migration
	{
		public override void Up()
		{
			// GO separates batches, because SQL Server needs CREATE VIEW and CREATE PROCEDURE to
			// begin a batch. The UPDATE that fills ExpirationDateYearStr must also compile after
			// the batch that adds that column. Each view tags decrypted text with COLLATE
			// Latin1_General_CI_AS, so comparisons on it are case-insensitive. UpdateEcInvoiceItem
			// matches subscriptions whose ParentId is @Id, or whose Id is @Id when they have no
			// parent, and touches only items with no InvoiceId yet. It appends the product
			// description to the old one: 'Setup' plus 'Monthly plan' gives 'Setup Monthly plan',
			// and a NULL old value gives just 'Monthly plan'. GetEcInvoiceItems computes Price as
			// Amount / Quantity and lists items of parentless subscriptions first, then by name.
			Execute.Sql(@"
ALTER TABLE EcPaymentProfiles ALTER COLUMN [FirstName] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [LastName] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [Company] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [Address] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [City] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [State] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [Zip] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [Country] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [Phone] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [Fax] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [CardNumber] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [CardCode] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [NameOnAccount] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [AbaRoutingNumber] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [AccountNumber] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [BankName] NVARCHAR(MAX) NULL;
ALTER TABLE EcPaymentProfiles ALTER COLUMN [CreditAccountName] NVARCHAR(MAX) NULL;
GO

IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND 
	OBJS.name='EcPaymentProfiles' AND COLS.name='ExpirationDateYearStr')
BEGIN
	ALTER TABLE EcPaymentProfiles ADD [ExpirationDateYearStr] NVARCHAR(MAX) NULL;
	ALTER TABLE EcPaymentProfiles ADD [ExpirationDateMonthStr] NVARCHAR(MAX) NULL;
END
GO

UPDATE EcPaymentProfiles SET 
	ExpirationDateYearStr = ltrim(str(ExpirationDateYear)), 
	ExpirationDateMonthStr = ltrim(str(ExpirationDateMonth)),
	ExpirationDateMonth = NULL,
	ExpirationDateYear = NULL
WHERE ExpirationDateMonth IS NOT NULL OR ExpirationDateYear IS NOT NULL
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'EcPaymentProfilesDecrypted')
DROP VIEW EcPaymentProfilesDecrypted
GO
CREATE VIEW [dbo].[EcPaymentProfilesDecrypted]
AS
SELECT     
	P.UserID, 
	P.CustomerPaymentProfileId,
	P.CustomerType,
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
	P.Id, 
	CreditAccountName = dbo.NewFieldDecrypt(P.CreditAccountName) COLLATE Latin1_General_CI_AS
FROM dbo.EcPaymentProfiles AS P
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
FROM [dbo].[EcPaymentProfilesDecrypted]
WHERE UserId=@UserId
	AND (@ArchivedAt IS NULL AND ArchivedAt IS NULL OR @ArchivedAt IS NOT NULL AND ArchivedAt = @ArchivedAt)

EXEC CloseCYNEDEXKey
RETURN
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
		@CreditAccountName nvarchar(256)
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
      ,[CreditAccountName])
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
		dbo.NewFieldEncrypt(@CreditAccountName)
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
		@CreditAccountName nvarchar(256)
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
	WHERE Id = @Id AND UserId = @UserId

	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcPaymentProfilesAll')
DROP PROCEDURE GetEcPaymentProfilesAll
GO
CREATE PROCEDURE [dbo].[GetEcPaymentProfilesAll]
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
FROM [dbo].[EcPaymentProfilesDecrypted]

EXEC CloseCYNEDEXKey
RETURN
GO

ALTER TABLE EcTransactions ALTER COLUMN [Comment] NVARCHAR(MAX) NULL;
ALTER TABLE EcTransactions ALTER COLUMN [CheckNumber] NVARCHAR(MAX) NULL;
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'EcTransactionsDecrypted')
DROP VIEW EcTransactionsDecrypted
GO
CREATE VIEW [dbo].[EcTransactionsDecrypted]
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
	Comment = dbo.NewFieldDecrypt(T.Comment) COLLATE Latin1_General_CI_AS, 
	CheckNumber = dbo.NewFieldDecrypt(T.CheckNumber) COLLATE Latin1_General_CI_AS
FROM dbo.EcTransactions AS T
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcTransactionsAll')
DROP PROCEDURE GetEcTransactionsAll
GO
CREATE PROCEDURE [dbo].[GetEcTransactionsAll]
AS
EXEC OpenCYNEDEXKey

SELECT [Id]
	  ,[UserId]
      ,[TransactionId]
      ,[Amount]
      ,[TransactionType]
      ,[PaymentProfileId]
      ,[SubscriptionId]
      ,[CreatedAt]
      ,[StartBalance]
      ,[EndBalance]
      ,[Comment]
      ,[CheckNumber]
FROM [dbo].[EcTransactionsDecrypted]

EXEC CloseCYNEDEXKey
RETURN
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
	@CheckNumber nvarchar(255)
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
		dbo.NewFieldEncrypt(@CheckNumber)
	)

	DECLARE @Id int
	SET @Id = SCOPE_IDENTITY()
	EXEC CloseCYNEDEXKey
	SELECT @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcTransaction')
DROP PROCEDURE GetEcTransaction
GO
CREATE PROCEDURE [dbo].[GetEcTransaction]
(
	@Id int,
	@UserId int
)
AS
EXEC OpenCYNEDEXKey

SELECT [UserId]
      ,[Id]
      ,[TransactionId]
      ,[Amount]
      ,[TransactionType]
      ,[PaymentProfileId]
      ,[SubscriptionId]
      ,[CreatedAt]
      ,[StartBalance]
      ,[EndBalance]
      ,[Comment]
      ,[CheckNumber]
FROM [dbo].[EcTransactionsDecrypted]
WHERE UserId = @UserId AND Id = @Id

EXEC CloseCYNEDEXKey
RETURN
GO

ALTER TABLE EcCustomers ALTER COLUMN [Description] NVARCHAR(MAX) NULL;
ALTER TABLE EcCustomers ALTER COLUMN [Email] NVARCHAR(MAX) NULL;
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'EcCustomersDecrypted')
DROP VIEW EcCustomersDecrypted
GO
CREATE VIEW [dbo].EcCustomersDecrypted
AS
SELECT     
	C.MerchantCustomerId,
	C.CustomerProfileId,
	Description = dbo.NewFieldDecrypt(C.Description) COLLATE Latin1_General_CI_AS, 
	Email = dbo.NewFieldDecrypt(C.Email) COLLATE Latin1_General_CI_AS
FROM dbo.EcCustomers AS C
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcCustomersAll')
DROP PROCEDURE GetEcCustomersAll
GO
CREATE PROCEDURE [dbo].[GetEcCustomersAll]
AS
EXEC OpenCYNEDEXKey

SELECT MerchantCustomerId,
	CustomerProfileId,
	[Description],
	Email
FROM [dbo].[EcCustomersDecrypted]

EXEC CloseCYNEDEXKey
RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcCustomer')
DROP PROCEDURE GetEcCustomer
GO
CREATE PROCEDURE [dbo].[GetEcCustomer]
(
	@MerchantCustomerId int
)
AS
EXEC OpenCYNEDEXKey

SELECT MerchantCustomerId,
	CustomerProfileId,
	[Description],
	Email
FROM [dbo].[EcCustomersDecrypted]
WHERE MerchantCustomerId = @MerchantCustomerId

EXEC CloseCYNEDEXKey
RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddEcCustomer')
DROP PROCEDURE AddEcCustomer
GO
CREATE PROCEDURE [dbo].[AddEcCustomer]
(
	@MerchantCustomerId int,
	@CustomerProfileId nvarchar(256),
	@Description nvarchar(256),
	@Email nvarchar(256)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	INSERT INTO EcCustomers(
		MerchantCustomerId,
		CustomerProfileId,
		[Description],
		Email
    )
	VALUES (
		@MerchantCustomerId,
		@CustomerProfileId,
		dbo.NewFieldEncrypt(@Description),
		dbo.NewFieldEncrypt(@Email)
	)

	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateEcCustomer')
DROP PROCEDURE UpdateEcCustomer
GO
CREATE PROCEDURE [dbo].[UpdateEcCustomer]
(
	@MerchantCustomerId int,
	@CustomerProfileId nvarchar(256),
	@Description nvarchar(256),
	@Email nvarchar(256)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	UPDATE EcCustomers SET
		CustomerProfileId = @CustomerProfileId,
		[Description] = dbo.NewFieldEncrypt(@Description),
		Email = dbo.NewFieldEncrypt(@Email)
	WHERE
		MerchantCustomerId = @MerchantCustomerId

	EXEC CloseCYNEDEXKey
END
GO

ALTER TABLE EcInvoiceItems ALTER COLUMN [Name] NVARCHAR(MAX) NULL;
ALTER TABLE EcInvoiceItems ALTER COLUMN [Description] NVARCHAR(MAX) NULL;
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'EcInvoiceItemsDecrypted')
DROP VIEW EcInvoiceItemsDecrypted
GO
CREATE VIEW [dbo].EcInvoiceItemsDecrypted
AS
SELECT     
	I.Id,
	I.UserId,
	I.InvoiceId,
	I.TransactionId,
	I.Quantity,
	Name = dbo.NewFieldDecrypt(I.Name) COLLATE Latin1_General_CI_AS, 
	Description = dbo.NewFieldDecrypt(I.Description) COLLATE Latin1_General_CI_AS,
	I.Amount,
	I.StartDateTime,
	I.EndDateTime,
	I.TaxCode
FROM dbo.EcInvoiceItems AS I
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddEcInvoiceItem')
DROP PROCEDURE AddEcInvoiceItem
GO
CREATE PROCEDURE [dbo].[AddEcInvoiceItem]
(
		@UserId int,
		@InvoiceId int,
		@TransactionId int,
		@Quantity int,
		@Name nvarchar(256),
		@Description nvarchar(512),
		@Amount decimal(18,2),
		@StartDateTime datetime,
		@EndDateTime datetime,
		@TaxCode nvarchar(10)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	INSERT INTO EcInvoiceItems(
		UserId,
		InvoiceId,
		TransactionId,
		Quantity,
		Name,
		Description,
		Amount,
		StartDateTime,
		EndDateTime,
		TaxCode
    )
	VALUES (
		@UserId,
		@InvoiceId,
		@TransactionId,
		@Quantity,
		dbo.NewFieldEncrypt(@Name),
		dbo.NewFieldEncrypt(@Description),
		@Amount,
		@StartDateTime,
		@EndDateTime,
		@TaxCode
	)

	DECLARE @Id int
	SET @Id = SCOPE_IDENTITY()
	EXEC CloseCYNEDEXKey
	SELECT @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateEcInvoiceItem')
DROP PROCEDURE UpdateEcInvoiceItem
GO
CREATE PROCEDURE [dbo].[UpdateEcInvoiceItem]
(
	@Id int,
	@UserId int,
	@InvoiceId int,
	@TransactionType int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

    UPDATE EcInvoiceItems
    SET InvoiceId = @InvoiceId,
        Name = dbo.NewFieldEncrypt(EcProducts.Name),
	    Description = dbo.NewFieldEncrypt(COALESCE(dbo.NewFieldDecrypt(EcInvoiceItems.Description) + ' ', '') + COALESCE(EcProducts.Description, ''))
    FROM EcTransactions
		JOIN EcInvoiceItems ON EcInvoiceItems.TransactionId=EcTransactions.Id AND EcInvoiceItems.UserId=EcTransactions.UserId 
		JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId AND EcSubscriptions.UserId = EcTransactions.UserId
		JOIN EcProductPrices ON EcProductPrices.PriceId = EcSubscriptions.PriceId
		JOIN EcProducts ON EcProducts.PlanId = EcProductPrices.PlanId
    WHERE 
	    EcTransactions.TransactionType=@TransactionType
	    AND EcInvoiceItems.InvoiceId IS NULL
	    AND ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id)=@Id
	    AND EcTransactions.UserId=@UserId;

	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEcInvoiceItems')
DROP PROCEDURE GetEcInvoiceItems
GO
CREATE PROCEDURE [dbo].[GetEcInvoiceItems]
(
	@UserId int,
	@InvoiceId int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

    SELECT [EcInvoiceItems].[Name]
        ,[EcInvoiceItems].[Description]
	    ,CAST([EcInvoiceItems].[Quantity] AS decimal(18,0)) AS Quantity
        ,[EcInvoiceItems].[Amount]
	    ,[EcInvoiceItems].[Amount]/[EcInvoiceItems].[Quantity] AS Price
        ,[EcInvoiceItems].[StartDateTime]
        ,[EcInvoiceItems].[EndDateTime]
	    , NULL AS Unit
    FROM EcInvoiceItemsDecrypted EcInvoiceItems
        JOIN EcTransactions ON EcInvoiceItems.TransactionId=EcTransactions.Id AND EcInvoiceItems.UserId=EcTransactions.UserId 
        JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId AND EcSubscriptions.UserId = EcTransactions.UserId
    WHERE EcInvoiceItems.UserId = @UserId AND EcInvoiceItems.InvoiceId = @InvoiceId
    ORDER BY CASE WHEN EcSubscriptions.ParentId IS NULL THEN 0 ELSE 1 END, EcInvoiceItems.Name

	EXEC CloseCYNEDEXKey
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
