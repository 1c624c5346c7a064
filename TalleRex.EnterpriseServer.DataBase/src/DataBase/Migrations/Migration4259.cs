using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Replaces AddDomain so the new IsDisableExpirationNotifications flag is written to Domains.
	/// Existing callers must pass this parameter by its new name.
	/// </summary>
	[Migration(4259, "#11931 AddDomain procedure rename IsAutoRenew to IsDisableExpirationNotifications")]
	public class Migration4259 : Migration
	{
		public override void Up()
		{
			// An ID of 0 for the zone, web site or mail domain is stored as NULL. The RAISERROR at
			// severity 16 is followed by a RETURN, so the insert does not run when the actor
			// has no rights to the package.
			Execute.Sql(@"
ALTER PROCEDURE [dbo].[AddDomain]
(
	@DomainID int OUTPUT,
	@ActorID int,
	@PackageID int,
	@ZoneItemID int,
	@DomainName nvarchar(200),
	@HostingAllowed bit,
	@WebSiteID int,
	@MailDomainID int,
	@IsSubDomain bit,
	@IsInstantAlias bit,
	@IsDomainPointer bit,
	@IsDisableExpirationNotifications bit,
	@IsUseForInstanceAliasHostnames bit,
	@AllowHypervHostnames bit,
	@AllowHypervForAllCustomers bit
)
AS


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END

IF @ZoneItemID = 0 SET @ZoneItemID = NULL
IF @WebSiteID = 0 SET @WebSiteID = NULL
IF @MailDomainID = 0 SET @MailDomainID = NULL


INSERT INTO Domains
(
	PackageID,
	ZoneItemID,
	DomainName,
	HostingAllowed,
	WebSiteID,
	MailDomainID,
	IsSubDomain,
	IsInstantAlias,
	IsDomainPointer,
	IsDisableExpirationNotifications,
	IsUseForInstanceAliasHostnames,
	AllowHypervHostnames,
	AllowHypervForAllCustomers
)
VALUES
(
	@PackageID,
	@ZoneItemID,
	@DomainName,
	@HostingAllowed,
	@WebSiteID,
	@MailDomainID,
	@IsSubDomain,
	@IsInstantAlias,
	@IsDomainPointer,
	@IsDisableExpirationNotifications,
	@IsUseForInstanceAliasHostnames,
	@AllowHypervHostnames,
	@AllowHypervForAllCustomers
)

SET @DomainID = SCOPE_IDENTITY()
RETURN");
		}

		/// <summary>
		/// Rolling back the procedure rename is not supported.
		/// </summary>
		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
