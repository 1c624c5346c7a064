using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The licence offers a service level requires of its members (ServiceLevel.LicenseOffers, TalleRex.EnterpriseServer.Base), which
    /// OrganizationController (TalleRex.EnterpriseServer.Code) keeps with the level and checks a member's licences against: Migration4496's
    /// SupportServiceLevelsLicenses rows (LevelId, OfferId), read and replaced through two procedures.
    /// </summary>
    [Migration(5053, "Service level licence offers")]
    public class Migration5053 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"CREATE OR ALTER PROCEDURE [dbo].[GetSupportServiceLevelLicenseOffers]
(
	@LevelID int
)
AS
SELECT DISTINCT [OfferId] FROM [dbo].[SupportServiceLevelsLicenses] WHERE [LevelId] = @LevelID ORDER BY [OfferId]
GO

CREATE OR ALTER PROCEDURE [dbo].[SetSupportServiceLevelLicenseOffers]
(
	@LevelID int,
	@OfferIds nvarchar(max)
)
AS
BEGIN
	DELETE FROM [dbo].[SupportServiceLevelsLicenses] WHERE [LevelId] = @LevelID

	INSERT INTO [dbo].[SupportServiceLevelsLicenses] ([LevelId], [OfferId])
	SELECT DISTINCT @LevelID, LTRIM(RTRIM([value]))
	FROM STRING_SPLIT(ISNULL(@OfferIds, N''), N',')
	WHERE LTRIM(RTRIM([value])) <> N''
END
GO");
        }

        public override void Down()
        {
        }
    }
}
