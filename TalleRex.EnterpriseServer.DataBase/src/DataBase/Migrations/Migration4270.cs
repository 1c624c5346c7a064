/*
 * Migration step 4270 redefines the GetDomainsForInstantAlias stored procedure through
 * FluentMigrator's raw SQL execution. The procedure first checks the actor's rights on the
 * package. It then picks an owner user from the package's user and returns the domains flagged for
 * instance alias hostnames that fall under that owner's users.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4270, "#12150: GetDomainsForInstantAlias")]
    public class Migration4270 : Migration
    {
        public override void Up()
        {
            // The owner depends on the package's user. If that user has RoleId 1 or 2, the user is
            // the owner; otherwise the user's OwnerId is. For example, user 50 with RoleId 3 and
            // OwnerId 10 gives owner 10. Domains then qualify if their package belongs to user 10,
            // or to a non-role-2 user owned by 10 or by 1. They are kept only if they sit in
            // @PackageID or have DomainItemID 0, and DISTINCT removes duplicate rows produced by
            // the joins.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetDomainsForInstantAlias]
(
    @ActorID int,
    @PackageID int
)
AS
BEGIN
    IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
    BEGIN
        RAISERROR('You are not allowed to access this package', 16, 1)
        RETURN
    END

    DECLARE @OwnerId int 
    DECLARE @UserId int = (SELECT TOP 1 UserId FROM Packages WHERE PackageID = @PackageID) 
    DECLARE @RoleId int = (SELECT TOP 1 RoleId FROM Users WHERE UserId = @UserId)

    IF (@RoleId = 1 OR @RoleID = 2) 
    BEGIN
        SET @OwnerId = @UserId
    END
    ELSE
    BEGIN
        SET @OwnerId = (SELECT TOP 1 OwnerId FROM Users WHERE UserId = @UserId)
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
        D.IsDisableExpirationNotifications,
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
    WHERE IsUseForInstanceAliasHostnames = 1 AND (D.PackageID = @PackageID OR D.DomainItemID = 0)
END
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
