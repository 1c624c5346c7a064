/*
 * Recreates the GetDomains procedure so each domain row also carries the id and name of the server
 * hosting its DNS zone. The procedure checks package rights through CheckActorPackageRights. It
 * then lists domains in the package tree of @PackageID, recursively by default, with their web
 * site, mail domain, zone, routing and NS record data.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4121, "#11457. Domain Expiration Report - Part 2. Add server name")]
    public class Migration4121 : Migration
    {
        /// <summary>
        /// The old procedure is dropped when present and created anew. A missing web site or mail
        /// domain gives id 0 with a null name. A domain matched by several
        /// SenderBasedRoutingDomains rows is returned once per matching row.
        /// </summary>
        public override void Up()
        {
            // The server is reached through zone item, then service, then server, all with outer
            // joins. A domain without a zone still appears, with ServerId 0 and an empty
            // ServerName. A failed rights check raises error 16 and returns before the SELECT runs.
            this.Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDomains')
DROP PROCEDURE [dbo].[GetDomains]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetDomains]
(
	@ActorID int,
	@PackageID int,
	@Recursive bit = 1
)
AS

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END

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
	D.AllowHypervForAllCustomers,
    dbo.GetDomainNSRecords(D.DomainID) AS NS,
	ISNULL(SRV.ServerID, 0) AS ServerId,
    ISNULL(SRV.ServerName, '') AS ServerName
FROM Domains AS D
INNER JOIN PackagesTree(@PackageID, @Recursive) AS PT ON D.PackageID = PT.PackageID
LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
LEFT OUTER JOIN [SenderBasedRoutingDomains] AS SBR ON SBR.DomainId = D.DomainID
LEFT OUTER JOIN Services AS S ON Z.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
RETURN
GO
");
        }

        /// <summary>
        /// Down throws, so rolling back below version 4121 fails.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
