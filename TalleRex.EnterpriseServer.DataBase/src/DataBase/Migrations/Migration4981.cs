/*
 * Redefines three domain lookup procedures so that each returns the same domain row shape,
 * including the DMARC, DKIM and SPF Cw flags and ExcludeDomainFromDmarcAutoCorrection. Each
 * procedure joins Domains to its package and to optional service items that supply the web site,
 * mail domain and zone names. Only rows whose package passes CheckActorPackageRights for the actor
 * are kept. The three procedures differ only in how they select rows: by name, by domain item, or
 * by zone.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// The script only redefines procedures, so every Domains column it lists must already exist
	/// when it runs. CREATE PROCEDURE does not defer resolution of missing columns on an existing
	/// table.
	/// </summary>
	[Migration(4981, "#13547 DMARC flags in GetDomainByName, GetDomainsByDomainItemID, GetDomainsByZoneID")]
	public class Migration4981 : Migration
	{
        /// <summary>
        /// In all three procedures, the inner join to Packages drops any domain whose PackageID has
        /// no matching package row. The rights check then runs against each remaining PackageID.
        /// </summary>
        public override void Up()
        {
            // When @SearchOnDomainPointer is 1, GetDomainByName also requires IsDomainPointer to
            // equal @IsDomainPointer. When it is 0, @IsDomainPointer is ignored and every
            // accessible domain with that name is returned, pointers included. WebSiteID and
            // MailDomainID come back as 0 when unset, while the joined names stay NULL because
            // those joins are outer joins. GetDomainsByDomainItemID compares its @DomainID
            // parameter with DomainItemID, not DomainID. GetDomainsByZoneID matches on ZoneItemID.
            // The column lists are identical and in the same order, so changing one list alone
            // makes the result shapes differ.
            Execute.Sql(@"
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE OR ALTER PROCEDURE [dbo].[GetDomainByName]
(
	@ActorID int,
	@DomainName nvarchar(100),
	@SearchOnDomainPointer bit,
	@IsDomainPointer bit
)
AS

IF (@SearchOnDomainPointer = 1)
BEGIN
	SELECT
		D.DomainID,
		D.PackageID,
		D.ZoneItemID,
		D.DomainItemID,
		D.DomainName,
		D.HostingAllowed,
		ISNULL(D.WebSiteID, 0) AS WebSiteID,
		WS.ItemName AS WebSiteName,
		ISNULL(D.MailDomainID, 0) AS MailDomainID,
		MD.ItemName AS MailDomainName,
		Z.ItemName AS ZoneName,
		D.IsSubDomain,
		D.IsInstantAlias,
		D.IsDomainPointer,
		D.IsDisableExpirationNotifications,
		D.WhoisLastRefreshedDate,
		D.IsUseForInstanceAliasHostnames,
		D.InstantAliasId,
		D.AllowHypervHostnames,
		D.AllowHypervForAllCustomers,
		D.CwDisableTicketCreationDkimDnsMissing,
		D.CwDisableTicketCreationSpfDnsMissing,
		D.CwDisableTicketCreationDmarcDnsMissing,
		D.CwDisableTicketCreationDkimSignatureNotConfigured,
		D.ExcludeDomainFromDmarcAutoCorrection,
		D.CwDisableTicketCreationDmarcRecordIsNonCompliant
	FROM Domains AS D
	INNER JOIN Packages AS P ON D.PackageID = P.PackageID
	LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
	LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
	LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
	WHERE
		D.DomainName = @DomainName
		AND D.IsDomainPointer = @IsDomainPointer
		AND dbo.CheckActorPackageRights(@ActorID, P.PackageID) = 1
	RETURN
END
ELSE
BEGIN
	SELECT
		D.DomainID,
		D.PackageID,
		D.ZoneItemID,
		D.DomainItemID,
		D.DomainName,
		D.HostingAllowed,
		ISNULL(D.WebSiteID, 0) AS WebSiteID,
		WS.ItemName AS WebSiteName,
		ISNULL(D.MailDomainID, 0) AS MailDomainID,
		MD.ItemName AS MailDomainName,
		Z.ItemName AS ZoneName,
		D.IsSubDomain,
		D.IsInstantAlias,
		D.IsDomainPointer,
		D.IsDisableExpirationNotifications,
		D.WhoisLastRefreshedDate,
		D.IsUseForInstanceAliasHostnames,
		D.InstantAliasId,
		D.AllowHypervHostnames,
		D.AllowHypervForAllCustomers,
		D.CwDisableTicketCreationDkimDnsMissing,
		D.CwDisableTicketCreationSpfDnsMissing,
		D.CwDisableTicketCreationDmarcDnsMissing,
		D.CwDisableTicketCreationDkimSignatureNotConfigured,
		D.ExcludeDomainFromDmarcAutoCorrection,
		D.CwDisableTicketCreationDmarcRecordIsNonCompliant
	FROM Domains AS D
	INNER JOIN Packages AS P ON D.PackageID = P.PackageID
	LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
	LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
	LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
	WHERE
		D.DomainName = @DomainName
		AND dbo.CheckActorPackageRights(@ActorID, P.PackageID) = 1
	RETURN
END
GO

CREATE OR ALTER PROCEDURE [dbo].[GetDomainsByDomainItemID]
(
	@ActorID int,
	@DomainID int
)
AS

SELECT
	D.DomainID,
	D.PackageID,
	D.ZoneItemID,
	D.DomainItemID,
	D.DomainName,
	D.HostingAllowed,
	ISNULL(D.WebSiteID, 0) AS WebSiteID,
	WS.ItemName AS WebSiteName,
	ISNULL(D.MailDomainID, 0) AS MailDomainID,
	MD.ItemName AS MailDomainName,
	Z.ItemName AS ZoneName,
	D.IsSubDomain,
	D.IsInstantAlias,
	D.IsDomainPointer,
	D.IsDisableExpirationNotifications,
	D.WhoisLastRefreshedDate,
	D.IsUseForInstanceAliasHostnames,
	D.InstantAliasId,
	D.AllowHypervHostnames,
	D.AllowHypervForAllCustomers,
	D.CwDisableTicketCreationDkimDnsMissing,
	D.CwDisableTicketCreationSpfDnsMissing,
	D.CwDisableTicketCreationDmarcDnsMissing,
	D.CwDisableTicketCreationDkimSignatureNotConfigured,
	D.ExcludeDomainFromDmarcAutoCorrection,
	D.CwDisableTicketCreationDmarcRecordIsNonCompliant
FROM Domains AS D
INNER JOIN Packages AS P ON D.PackageID = P.PackageID
LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
WHERE
	D.DomainItemID = @DomainID
	AND dbo.CheckActorPackageRights(@ActorID, P.PackageID) = 1
RETURN
GO

CREATE OR ALTER PROCEDURE [dbo].[GetDomainsByZoneID]
(
	@ActorID int,
	@ZoneID int
)
AS

SELECT
	D.DomainID,
	D.PackageID,
	D.ZoneItemID,
	D.DomainItemID,
	D.DomainName,
	D.HostingAllowed,
	ISNULL(D.WebSiteID, 0) AS WebSiteID,
	WS.ItemName AS WebSiteName,
	ISNULL(D.MailDomainID, 0) AS MailDomainID,
	MD.ItemName AS MailDomainName,
	Z.ItemName AS ZoneName,
	D.IsSubDomain,
	D.IsInstantAlias,
	D.IsDomainPointer,
	D.IsDisableExpirationNotifications,
	D.WhoisLastRefreshedDate,
	D.IsUseForInstanceAliasHostnames,
	D.InstantAliasId,
	D.AllowHypervHostnames,
	D.AllowHypervForAllCustomers,
	D.CwDisableTicketCreationDkimDnsMissing,
	D.CwDisableTicketCreationSpfDnsMissing,
	D.CwDisableTicketCreationDmarcDnsMissing,
	D.CwDisableTicketCreationDkimSignatureNotConfigured,
	D.ExcludeDomainFromDmarcAutoCorrection,
	D.CwDisableTicketCreationDmarcRecordIsNonCompliant
FROM Domains AS D
INNER JOIN Packages AS P ON D.PackageID = P.PackageID
LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
WHERE
	D.ZoneItemID = @ZoneID
	AND dbo.CheckActorPackageRights(@ActorID, P.PackageID) = 1
RETURN
GO
");
        }

        /// <summary>
        /// Down throws NotSupportedException, so a rollback through this version fails rather than
        /// changing the procedures.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
