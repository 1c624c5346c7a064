/*
 * Adds an IsNotAvailableForPurchase flag to O365Offers and recreates the four offer procedures so
 * they write and return it. Inserting an offer also creates a seat quota for it in the
 * MicrosoftOnlineServices resource group when that group exists, and updating an offer keeps that
 * quota's description in step with the display name. Both writing procedures default the flag to
 * 0, so calls that omit it store 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(31, "New field for Import O365 Offers")]
public class Migration0031 : Migration
{
    /// <summary>
    /// The column is added NOT NULL with a default of 0, which fills existing rows, and only when
    /// the table exists and lacks the column; each procedure is dropped if present and then
    /// created, so the script works whether or not it existed before.
    /// </summary>
    public override void Up()
    {
        // InsertO365Offer names the quota 'Mos.O.' plus the offer ID and describes it as the
        // display name followed by ', seats'. Its ID is the first free one counting up from 60000:
        // if 60000 and 60001 are taken it gets 60002. Its order is one past the group's highest
        // QuotaOrder, or 1 for a group with no quotas, and no quota is added when one with that
        // name already exists. UpdateO365Offer only rewrites the description of an existing quota
        // and never creates one.
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'O365Offers') 
	AND NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND 
		OBJS.name='O365Offers' AND COLS.name='IsNotAvailableForPurchase')
BEGIN
	ALTER TABLE [dbo].[O365Offers] ADD IsNotAvailableForPurchase bit NOT NULL DEFAULT 0;
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'InsertO365Offer')
	DROP PROCEDURE InsertO365Offer
GO
CREATE PROCEDURE [dbo].[InsertO365Offer]
(
	@OfferID  NVARCHAR(200),
	@DisplayName NVARCHAR(300),
	@OfferUrl NVARCHAR(500),
	@LicenseAgreementType INT,
	@IsAddon BIT = 0,
	@UnitType NVARCHAR(50) = NULL,
	@IsNotAvailableForPurchase BIT = 0
)
AS
BEGIN
	INSERT INTO O365Offers 
	(
	OfferId,
	DisplayName,
	OfferUrl,
	LicenseAgreementType,
	IsAddon,
	UnitType,
	IsNotAvailableForPurchase
	)
	VALUES 
	(
	@OfferID,
	@DisplayName,
	@OfferUrl,
	@LicenseAgreementType,
	@IsAddon,
	@UnitType,
	@IsNotAvailableForPurchase
	)

	DECLARE @ResourseGroupID int

	IF EXISTS (SELECT * FROM ResourceGroups WHERE GroupName = 'MicrosoftOnlineServices')
	BEGIN
		DECLARE @QuotaLastID int, @CurQuotaName nvarchar(100), 
			@CurQuotaDescription nvarchar(1000), @QuotaOrderInGroup int

		SET @CurQuotaName = N'Mos.O.' + @OfferID
		SET @CurQuotaDescription = @DisplayName + N', seats'

		SELECT @ResourseGroupID = GroupID FROM ResourceGroups WHERE GroupName = 'MicrosoftOnlineServices'

		SET @QuotaLastID = 60000 
		WHILE ((SELECT 1 FROM Quotas WHERE QuotaID = @QuotaLastID) = 1) 
		BEGIN 
			SET @QuotaLastID = @QuotaLastID + 1 
		END
		
		SELECT @QuotaOrderInGroup = MAX(QuotaOrder) FROM Quotas WHERE GroupID = @ResourseGroupID

		IF @QuotaOrderInGroup IS NULL SET @QuotaOrderInGroup = 0

		IF NOT EXISTS (SELECT * FROM Quotas WHERE QuotaName = @CurQuotaName)
		BEGIN
			INSERT Quotas 
				(QuotaID, 
				GroupID, 
				QuotaOrder, 
				QuotaName, 
				QuotaDescription, 
				QuotaTypeID, 
				ServiceQuota, 
				ItemTypeID) 
			VALUES 
				(@QuotaLastID, 
				@ResourseGroupID, 
				@QuotaOrderInGroup + 1, 
				@CurQuotaName, 
				@CurQuotaDescription,
				4, 
				0, 
				NULL)
		END
	END
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateO365Offer')
	DROP PROCEDURE UpdateO365Offer
GO
CREATE PROCEDURE [dbo].[UpdateO365Offer]
(
	@OfferID  NVARCHAR(200),
	@DisplayName NVARCHAR(300),
	@OfferUrl NVARCHAR(500),
	@LicenseAgreementType INT,
	@IsAddon BIT = 0,
	@UnitType NVARCHAR(50) = NULL,
	@IsNotAvailableForPurchase BIT = 0
)
AS
	UPDATE O365Offers
	SET DisplayName = @DisplayName, OfferUrl = @OfferUrl, LicenseAgreementType=@LicenseAgreementType,
		IsAddon = @IsAddon, UnitType = @UnitType, IsNotAvailableForPurchase = @IsNotAvailableForPurchase
	WHERE OfferId = @OfferID
	DECLARE @ResourseGroupID int
	IF EXISTS (SELECT * FROM ResourceGroups WHERE GroupName = 'MicrosoftOnlineServices')
		BEGIN
			DECLARE @CurQuotaName nvarchar(100), 
				@CurQuotaDescription nvarchar(1000)

			SET @CurQuotaName = N'Mos.O.' + @OfferID
			SET @CurQuotaDescription = @DisplayName + N', seats'

			IF EXISTS (SELECT 1 FROM Quotas WHERE QuotaName = @CurQuotaName)
			BEGIN
				UPDATE Quotas 
				SET	QuotaDescription = @CurQuotaDescription
				WHERE QuotaName = @CurQuotaName
			END
		END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetO365Offers')
	DROP PROCEDURE GetO365Offers
GO
CREATE PROCEDURE [dbo].[GetO365Offers]
AS
SELECT 
	[OfferId],
	[DisplayName] ,
	[OfferUrl],
	[LicenseAgreementType],
	[IsAddon],
	[UnitType],
	[IsNotAvailableForPurchase]
FROM O365Offers
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetO365OfferById')
	DROP PROCEDURE GetO365OfferById
GO
CREATE PROCEDURE [dbo].[GetO365OfferById]
(
@OfferID  NVARCHAR(200)
)
AS
SELECT TOP 1
	[OfferId] ,
	[DisplayName] ,
	[OfferUrl]  ,
	[LicenseAgreementType],
	[IsAddon],
	[UnitType],
	[IsNotAvailableForPurchase]
FROM O365Offers
WHERE [OfferId] = @OfferID
GO
");
    }

    public override void Down()
    {
    }
}
