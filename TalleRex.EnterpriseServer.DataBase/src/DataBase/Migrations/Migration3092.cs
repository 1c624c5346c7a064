/*
 * Recreates GetDomain, which returns one domain by ID, with its web site, mail domain and zone
 * names and its alias and HyperV flags.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3092, "#2978. Domains - Instant Alias upgrade. Bug Fixes 3")]
    public class Migration3092 : Migration
    {
        public override void Up()
        {
			// With @IgnoreAccessCheck 0, the row is returned only when CheckActorPackageRights
			// gives 1 for the domain's package; otherwise the result is empty and no error is
			// raised. WebSiteID and MailDomainID come from the joined ServiceItems rows, so they
			// are 0 when no such item exists.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDomain')
DROP PROCEDURE [dbo].[GetDomain]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetDomain]
(
	@ActorID int,
	@DomainID int,
	@IgnoreAccessCheck bit = 0
)
AS
BEGIN
	SELECT
		D.DomainID,
		D.PackageID,
		D.ZoneItemID,
		D.DomainItemID,
		D.DomainName,
		D.HostingAllowed,
		ISNULL(WS.ItemID, 0) AS WebSiteID,
		WS.ItemName AS WebSiteName,
		ISNULL(MD.ItemID, 0) AS MailDomainID,
		MD.ItemName AS MailDomainName,
		Z.ItemName AS ZoneName,
		D.IsSubDomain,
		D.IsInstantAlias,
		D.IsDomainPointer,
		D.IsAutoRenew,
		D.IsExpirationDisabled,
		D.WhoisLastRefreshedDate,
		D.IsUseForInstanceAliasHostnames,
		D.InstantAliasId,
		D.AllowHypervHostnames,
		D.AllowHypervForAllCustomers
	FROM Domains AS D
	INNER JOIN Packages AS P ON D.PackageID = P.PackageID
	LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
	LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
	LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
	WHERE
		D.DomainID = @DomainID
		AND (@IgnoreAccessCheck=1 OR dbo.CheckActorPackageRights(@ActorID, P.PackageID) = 1)
END
GO
");
        }

		public override void Down()
		{
		}
	}
}
