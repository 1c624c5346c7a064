/*
 * Replaces the stored procedure GetUnallottedIPAddresses, which lists candidate IP addresses for a
 * package and picks its source by branch. Pool 6 returns addresses already linked in
 * PackageIPAddresses. Packages whose ParentPackageID is 1, or pool 4, return free addresses on a
 * server. Any other package gets its parent's reserved addresses on the child's server, or free
 * addresses on that server when the parent has none there. Every branch returns the same seven
 * columns ordered by DefaultGateway then ExternalIP, so callers can read any branch alike.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4810, "Fix GetUnallottedIPAddresses for subaccounts on different web server than parent reseller")]
public class Migration4810 : Migration
{
	public override void Up()
	{
		// In the last branch @ServerID is overwritten with the server of @ServiceID; if no
		// Services row matches, the assignment leaves the package's own ServerID. Example: parent
		// 5, service on server 12, parent's ItemID-null addresses all on server 7, so EXISTS finds
		// nothing on 12 and free addresses on server 12 (in no PackageIPAddresses row) are
		// returned. @PoolID 0 disables every pool filter, and since AND binds tighter than OR, the
		// OrgID test means 0 or a matching pip.OrgID. A missing package leaves @ParentPackageID
		// NULL, so unless the pool is 6 or 4 the parent lookup matches nothing and the fallback
		// runs.
		Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUnallottedIPAddresses')
DROP PROCEDURE [dbo].[GetUnallottedIPAddresses]
GO

CREATE PROCEDURE [dbo].[GetUnallottedIPAddresses]
	@PackageID int,
	@ServiceID int,
	@PoolID int = 0,
	@OrgID int = 0
AS
BEGIN

	DECLARE @ParentPackageID int
	DECLARE @ServerID int

	SELECT
		@ParentPackageID = ParentPackageID,
		@ServerID = ServerID
	FROM Packages
	WHERE PackageID = @PackageID

	IF(@PoolID = 6)
	BEGIN
		SELECT
			IP.AddressID,
			IP.ExternalIP,
			IP.InternalIP,
			IP.ServerID,
			IP.PoolID,
			IP.SubnetMask,
			IP.DefaultGateway
		FROM dbo.IPAddresses AS IP
		INNER JOIN dbo.PackageIPAddresses AS PIP ON IP.AddressID = PIP.AddressID
		WHERE
			(IP.ServerID IS NULL OR IP.ServerID = @ServerID)
			AND IP.PoolID = @PoolID
			AND (@OrgID = 0 OR @OrgID<>0 AND pip.OrgID = @OrgID)
			AND LocationID is null
		ORDER BY IP.DefaultGateway, IP.ExternalIP
	END
	ELSE IF (@ParentPackageID = 1 OR @PoolID = 4)
	BEGIN
		IF EXISTS(SELECT * FROM Servers WHERE ServerID = @ServerID AND VirtualServer = 0)
		BEGIN
			SELECT
				IP.AddressID,
				IP.ExternalIP,
				IP.InternalIP,
				IP.ServerID,
				IP.PoolID,
				IP.SubnetMask,
				IP.DefaultGateway
			FROM dbo.IPAddresses AS IP
			WHERE
				IP.ServerID = @ServerID
				AND IP.AddressID NOT IN (SELECT PIP.AddressID FROM dbo.PackageIPAddresses AS PIP)
				AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
			ORDER BY IP.DefaultGateway, IP.ExternalIP
		END
		ELSE
		BEGIN
			DECLARE @GroupID int
			SELECT @GroupID = P.GroupID FROM Services AS S
			INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
			WHERE S.ServiceID = @ServiceID

			SELECT
				IP.AddressID,
				IP.ExternalIP,
				IP.InternalIP,
				IP.ServerID,
				IP.PoolID,
				IP.SubnetMask,
				IP.DefaultGateway
			FROM dbo.IPAddresses AS IP
			WHERE
				IP.ServerID IN (
					SELECT SVC.ServerID FROM [dbo].[Services] AS SVC
					INNER JOIN [dbo].[Providers] AS P ON SVC.ProviderID = P.ProviderID
					WHERE [SVC].[ServiceID] = @ServiceID AND P.GroupID = @GroupID
				)
				AND IP.AddressID NOT IN (SELECT PIP.AddressID FROM dbo.PackageIPAddresses AS PIP)
				AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
			ORDER BY IP.DefaultGateway, IP.ExternalIP
		END
	END
	ELSE
	BEGIN
		-- get the child's web service server
		SELECT @ServerID = S.ServerID FROM Services AS S
		WHERE S.ServiceID = @ServiceID

		-- Use parent's pre-allocated IPs on the child's server when available.
		-- When the parent reseller is on a different web server than the subaccount,
		-- the parent has no IPs for this server in PackageIPAddresses, so fall back
		-- to the global pool for this server (same logic as the top-level branch).
		IF EXISTS (
			SELECT 1 FROM dbo.PackageIPAddresses AS PIP
			INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
			WHERE PIP.PackageID = @ParentPackageID
				AND PIP.ItemID IS NULL
				AND IP.ServerID = @ServerID
				AND (@PoolID = 0 OR IP.PoolID = @PoolID)
		)
		BEGIN
			SELECT
				IP.AddressID,
				IP.ExternalIP,
				IP.InternalIP,
				IP.ServerID,
				IP.PoolID,
				IP.SubnetMask,
				IP.DefaultGateway
			FROM dbo.PackageIPAddresses AS PIP
			INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
			WHERE
				PIP.PackageID = @ParentPackageID
				AND PIP.ItemID IS NULL
				AND (@PoolID = 0 OR IP.PoolID = @PoolID)
				AND IP.ServerID = @ServerID
			ORDER BY IP.DefaultGateway, IP.ExternalIP
		END
		ELSE
		BEGIN
			SELECT
				IP.AddressID,
				IP.ExternalIP,
				IP.InternalIP,
				IP.ServerID,
				IP.PoolID,
				IP.SubnetMask,
				IP.DefaultGateway
			FROM dbo.IPAddresses AS IP
			WHERE
				IP.ServerID = @ServerID
				AND IP.AddressID NOT IN (SELECT PIP.AddressID FROM dbo.PackageIPAddresses AS PIP)
				AND (@PoolID = 0 OR IP.PoolID = @PoolID)
			ORDER BY IP.DefaultGateway, IP.ExternalIP
		END
	END
END");
	}

	/// <summary>
	/// Down is empty, so migrating below this version leaves the recreated procedure in place.
	/// </summary>
	public override void Down()
	{
	}
}
