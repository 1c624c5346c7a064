/*
 * Recreates GetDomains by dropping any procedure of that name and creating it again with
 * ANSI_NULLS and QUOTED_IDENTIFIER on, so the script runs whether or not the procedure existed.
 * The procedure lists every domain in @PackageID, plus descendant packages through PackagesTree
 * when @Recursive is 1. Each row carries the linked site, mail domain, zone, server and sender
 * routing, plus the per-domain flags.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4657, "[#13527] [Email Routes] Email Security Report Enhancements – Compliance and Synchronization Checks (Task 3)")]
    public class Migration4657 : Migration
    {
        public override void Up()
        {
            // When the rights check fails, RETURN ends the procedure, so the caller gets the error
            // and no rows. Every join except PackagesTree is outer, so domains without a site,
            // mail domain or zone still appear. For those, ISNULL turns the missing IDs into 0 and
            // ServerName into an empty string, while the names stay NULL. The server is reached
            // only through the zone's service, so a domain with no zone item reports ServerId 0.
            // MX and NS come from scalar functions evaluated for each domain row.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDomains')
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
					SBR.RouteId AS EmailSecurityRouteId,
					D.IsDisableExpirationNotifications,
					D.WhoisLastRefreshedDate,
					D.IsUseForInstanceAliasHostnames,
					D.InstantAliasId,
					D.AllowHypervHostnames,
					D.AllowHypervForAllCustomers,
					dbo.GetDomainMXRecords(D.DomainID) AS MX,
					dbo.GetDomainNSRecords(D.DomainID) AS NS,
					ISNULL(SRV.ServerID, 0) AS ServerId,
					ISNULL(SRV.ServerName, '') AS ServerName,
					D.ExcludeDomainFromDmarcAutoCorrection,
					D.CwDisableTicketCreationDkimDnsMissing,
					D.CwDisableTicketCreationSpfDnsMissing,
					D.CwDisableTicketCreationDmarcDnsMissing,
					D.CwDisableTicketCreationDkimSignatureNotConfigured,
					D.CwDisableTicketCreationDmarcRecordIsNonCompliant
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

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
