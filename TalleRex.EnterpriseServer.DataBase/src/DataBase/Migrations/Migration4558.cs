/*
 * Adds an EnforceLicenseAssignment flag to SupportServiceLevels and an index on
 * Office365OfferReferences.ParentOfferId, and makes UpdateSupportServiceLevel save the flag.
 * Existence checks let the first two steps be rerun without error.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[FluentMigrator.Migration(4558, "[#13306] Service Levels licenses management improvements")]
	public class Migration4558 : FluentMigrator.Migration
	{
		public override void Up()
		{
			// ALTER PROCEDURE must start its own batch, and the column it writes must already
			// exist, which is why GO follows the ADD. Every existing row gets 0. Callers that omit
			// @EnforceLicenseAssignment still work, but each update writes 0 back.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SupportServiceLevels' and COLUMN_NAME='EnforceLicenseAssignment')
BEGIN
	ALTER TABLE [dbo].[SupportServiceLevels] ADD EnforceLicenseAssignment bit NOT NULL DEFAULT 0
END
GO

IF NOT EXISTS (
    SELECT 1
    FROM sys.indexes
    WHERE name = 'O365OfferReferences_IX'
      AND object_id = OBJECT_ID('Office365OfferReferences')
)
BEGIN
	CREATE INDEX O365OfferReferences_IX on Office365OfferReferences (ParentOfferId);
END
GO

ALTER PROCEDURE [dbo].[UpdateSupportServiceLevel]
(
	@LevelID int,
	@LevelName nvarchar(100),
	@LevelDescription nvarchar(1000),
	@Color nvarchar(6),
	@ConnectWiseContactTypeName nvarchar(255),
	@ConnectWiseContactsSyncDisabled bit,
	@EnforceLicenseAssignment bit = 0
)
AS
BEGIN

	DECLARE @PrevQuotaName nvarchar(100), @PrevLevelName nvarchar(100)

	SELECT @PrevLevelName = LevelName FROM SupportServiceLevels WHERE LevelID = @LevelID

	SET @PrevQuotaName = N'ServiceLevel.' + @PrevLevelName

	UPDATE SupportServiceLevels
	SET LevelName = @LevelName,
		LevelDescription = @LevelDescription,
		Color = @Color,
		ConnectWiseContactTypeName = @ConnectWiseContactTypeName,
		ConnectWiseContactsSyncDisabled = @ConnectWiseContactsSyncDisabled,
		EnforceLicenseAssignment = @EnforceLicenseAssignment
	WHERE LevelID = @LevelID

	IF EXISTS (SELECT * FROM Quotas WHERE QuotaName = @PrevQuotaName)
	BEGIN
		DECLARE @QuotaID INT

		SELECT @QuotaID = QuotaID FROM Quotas WHERE QuotaName = @PrevQuotaName
		 
		UPDATE Quotas
		SET QuotaName = N'ServiceLevel.' + @LevelName,
			QuotaDescription = @LevelName + ', users'
		WHERE QuotaID = @QuotaID
	END

END

RETURN
GO
");
		}



		public override void Down()
		{
			// Rollback past this version throws, and the column and index remain.
			throw new System.NotSupportedException();
		}
	}
}
