using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The licence offers a service level requires of its members (ServiceLevel.LicenseOffers, 010), which
    /// OrganizationController (015) keeps with the level and checks a member's licences against: one row per level and
    /// offer, read and replaced through two procedures.
    /// </summary>
    [Migration(5053, "Service level licence offers")]
    public class Migration5053 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF OBJECT_ID(N'[dbo].[SupportServiceLevelLicenseOffers]', N'U') IS NULL
CREATE TABLE [dbo].[SupportServiceLevelLicenseOffers]
(
	[LevelID] int NOT NULL CONSTRAINT [FK_SupportServiceLevelLicenseOffers_SupportServiceLevels]
		FOREIGN KEY REFERENCES [dbo].[SupportServiceLevels] ([LevelID]) ON DELETE CASCADE,
	[OfferId] nvarchar(255) NOT NULL,
	CONSTRAINT [PK_SupportServiceLevelLicenseOffers] PRIMARY KEY CLUSTERED ([LevelID], [OfferId])
)
GO

CREATE OR ALTER PROCEDURE [dbo].[GetSupportServiceLevelLicenseOffers]
(
	@LevelID int
)
AS
SELECT [OfferId] FROM [dbo].[SupportServiceLevelLicenseOffers] WHERE [LevelID] = @LevelID ORDER BY [OfferId]
GO

CREATE OR ALTER PROCEDURE [dbo].[SetSupportServiceLevelLicenseOffers]
(
	@LevelID int,
	@OfferIds nvarchar(max)
)
AS
BEGIN
	DELETE FROM [dbo].[SupportServiceLevelLicenseOffers] WHERE [LevelID] = @LevelID

	INSERT INTO [dbo].[SupportServiceLevelLicenseOffers] ([LevelID], [OfferId])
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
