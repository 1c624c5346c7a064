/*
 * Moves existing Mos.O.% quotas in group 50 from type 4 to type 2, then recreates InsertO365Offer
 * so that the quotas it adds use type 2. The procedure always inserts the offer row. It adds a
 * Mos.O. quota for the offer only when the MicrosoftOnlineServices group exists and no quota
 * already has that name.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2261, "Issue with O365 quotas type")]
    public class Migration2261 : Migration
    {
        public override void Up()
        {
            // The quota id is found by scanning upward from 60000 to the first unused id. For
            // example, with 60000 and 60001 taken, the new quota gets 60002, and a gap below taken
            // ids is filled first. QuotaOrder is one past the group's current maximum, or 1 when
            // the group has no quotas. The quota description is the offer's display name followed
            // by ', seats'.
            Execute.Sql(@"
update  Quotas set QuotaTypeID = 2 where GroupID = 50 and QuotaName like 'Mos.O.%' and QuotaTypeID = 4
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
				2, 
				0, 
				NULL)
		END
	END
END
GO
");
        }

        /// <summary>
        /// Empty, so the quota type changes and the recreated procedure remain after a rollback.
        /// </summary>
        public override void Down()
        {
        }

    }
}
