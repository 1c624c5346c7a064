/*
 * Recreates GetDomainsForInstantAlias so that it returns distinct domains marked for instance
 * alias hostnames within reach of a package's owner. The scope also counts users owned by user 1
 * as well as users owned by that owner.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3089, "#2978. Domains - Instant Alias upgrade. Bug Fixes 2")]
    public class Migration3089 : Migration
    {
        public override void Up()
        {
			// If the package's user has role 1 or 2, that user is the owner; otherwise the user's
			// OwnerId is. The Users join keeps packages whose user is the owner itself, or whose
			// user is owned by 1 or by the owner and is not role 2. Example: with owner 4, users
			// with OwnerID 1 or 4 count, except role 2 users. SELECT DISTINCT collapses identical
			// result rows.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDomainsForInstantAlias')
DROP PROCEDURE [dbo].[GetDomainsForInstantAlias]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetDomainsForInstantAlias]
(
	@ActorID int,
	@PackageID int
)
AS
BEGIN	
	IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
	RAISERROR('You are not allowed to access this package', 16, 1)

	DECLARE	@OwnerId int 
	DECLARE @UserId int = (SELECT TOP 1 UserId FROM Packages WHERE PackageID = @PackageID) 
	DECLARE	@RoleId int = (SELECT TOP 1 RoleId FROM Users WHERE UserId = @UserId)

	IF (@RoleId = 1 OR @RoleID = 2) 
	BEGIN
		SET	@OwnerId = @UserId
	END
	ELSE
	BEGIN
		SET	@OwnerId = (SELECT TOP 1 OwnerId FROM Users WHERE UserId = @UserId)
	END

	SELECT DISTINCT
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
	WHERE IsUseForInstanceAliasHostnames = 1
END
GO
");
        }

		public override void Down()
		{
		}
	}
}
