/*
 * Adds the Boolean INCLUDE_DOMAINS_WITH_INCORRECT_MX_RECORDS parameter, defaulting to false, to
 * the SCHEDULE_TASK_DOMAIN_EXPIRATION scheduled task. It also replaces the GetDomains stored
 * procedure with a version that returns each domain's MX and NS records and its zone's server ID
 * and name. Up sends the whole script through one Execute.Sql call, and the GO lines split it into
 * batches that run in order. Down is empty, so rolling back leaves the parameter and the new
 * procedure in place.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations // Do not change!
{
    /// <summary>
    /// Migration 4646
    /// </summary>
    [Migration(4646, "[#13526] [Email Routes] Domain List Enhancements – MX Validation and Shield Logic (Task 2)")]
    public class Migration4646 : Migration
    {
        /// <summary>
        /// Migrate Up
        /// </summary>
        public override void Up()
        {
            // The INSERT has no column list, so its values must follow the table's column order:
            // task, parameter, data type, default value, and parameter order (here 12). The
            // existence checks let the script run again without adding a duplicate row or hitting
            // an "already exists" error on the procedure. CREATE PROCEDURE must open its own
            // batch, so the drop and the SET options each end with GO. Left joins keep domains
            // that have no web site, mail domain, zone or server, and ISNULL turns their missing
            // IDs into 0.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_DOMAIN_EXPIRATION' AND ParameterID = 'INCLUDE_DOMAINS_WITH_INCORRECT_MX_RECORDS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_DOMAIN_EXPIRATION', 'INCLUDE_DOMAINS_WITH_INCORRECT_MX_RECORDS', 'Boolean', 'false', 12)
END
GO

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
				RAISERROR('You are not allowed to access this package', 16, 1)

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
					D.IsDisableExpirationNotifications,
					D.WhoisLastRefreshedDate,
					D.IsUseForInstanceAliasHostnames,
					D.InstantAliasId,
					D.AllowHypervHostnames,
					D.AllowHypervForAllCustomers,
					dbo.GetDomainMXRecords(D.DomainID) AS MX,
					dbo.GetDomainNSRecords(D.DomainID) AS NS,
					ISNULL(SRV.ServerID, 0) AS ServerId,
					ISNULL(SRV.ServerName, '''') AS ServerName,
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

        /// <summary>
        /// Migrate Down
        /// </summary>
        public override void Down()
        {
        }
    }
}
