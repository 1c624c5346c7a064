/*
 * Recreates GetDomainsForHyperV, which lists domains usable for HyperV hostnames for a package. It
 * covers domains allowed in the package or its subtree, plus domains shared with all customers
 * within the package owner's scope. The two queries are joined with UNION.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3090, "#2989: Domains - HyperV Shared Domain - fix1")]
    public class Migration3090 : Migration
    {
        public override void Up()
        {
			// The first SELECT walks PackagesTree(@PackageID, @Recursive) and keeps domains with
			// AllowHypervHostnames=1. The second ignores the tree and also requires
			// AllowHypervForAllCustomers=1. It keeps packages of the owner, or of users owned by 1
			// or by the owner that are not role 2. Here @OwnerId is always the package user's
			// OwnerId, with no role check. Both SELECTs must list the same columns in the same
			// order for UNION, which also removes a domain found by both. With no SET options in
			// this script, the session's ANSI_NULLS and QUOTED_IDENTIFIER settings are stored with
			// the procedure.
			Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDomainsForHyperV')
DROP PROCEDURE [dbo].[GetDomainsForHyperV]
GO

CREATE PROCEDURE [dbo].[GetDomainsForHyperV]
(
	@ActorID int,
	@PackageID int,
	@Recursive bit = 1
)
AS


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @UserId int = (SELECT TOP 1 UserId FROM Packages WHERE PackageID = @PackageID);
DECLARE @OwnerId int = (SELECT TOP 1 OwnerId FROM Users WHERE @UserId = UserId);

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
	D.CreationDate,
	D.ExpirationDate,
	D.LastUpdateDate,
	D.IsDomainPointer,
	D.RegistrarName,
	SBR.RouteId,
	D.IsAutoRenew,
	D.IsExpirationDisabled,
	D.WhoisLastRefreshedDate,
	D.IsUseForInstanceAliasHostnames,
	D.InstantAliasId,
	D.AllowHypervHostnames,
	D.AllowHypervForAllCustomers
FROM Domains AS D
INNER JOIN PackagesTree(@PackageID, @Recursive) AS PT ON D.PackageID = PT.PackageID
LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
LEFT OUTER JOIN [SenderBasedRoutingDomains] AS SBR ON SBR.DomainId = D.DomainID
WHERE
	D.AllowHypervHostnames=1
UNION SELECT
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
	D.CreationDate,
	D.ExpirationDate,
	D.LastUpdateDate,
	D.IsDomainPointer,
	D.RegistrarName,
	SBR.RouteId,
	D.IsAutoRenew,
	D.IsExpirationDisabled,
	D.WhoisLastRefreshedDate,
	D.IsUseForInstanceAliasHostnames,
	D.InstantAliasId,
	D.AllowHypervHostnames,
	D.AllowHypervForAllCustomers
FROM Domains AS D
INNER JOIN Packages AS P ON D.PackageID = P.PackageID 
INNER JOIN Users  AS U ON  P.UserId = u.UserId AND (((u.OwnerID = 1 OR u.OwnerID = @OwnerId) AND u.RoleId <> 2) OR u.UserID = @OwnerId)
LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
LEFT OUTER JOIN [SenderBasedRoutingDomains] AS SBR ON SBR.DomainId = D.DomainID
WHERE AllowHypervHostnames = 1 AND AllowHypervForAllCustomers=1
RETURN
GO
");
        }

		public override void Down()
		{
		}
	}
}
