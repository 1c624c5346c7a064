/*
 * Replaces the GetUsers stored procedure so its result also includes PeerRoleId. It returns users
 * below @OwnerID, never the owner itself. With @Recursive 1 it returns every user for whom
 * CheckUserParent(@OwnerID, U.UserID) returns 1; otherwise it returns only rows whose OwnerID is
 * @OwnerID. Peers are dropped unless @IncludePeers is 1, and no rows come back unless
 * CanGetUserDetails(@ActorID, @OwnerID) returns 1. OpenCYNEDEXKey and CloseCYNEDEXKey bracket the
 * read of UsersDecrypted.
 */
using FluentMigrator;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4317, "#12339: Fix Peer Users not being able to see tags in Admin Level")]
    public class Migration4317 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetUsers]
(
    @ActorID int,
    @OwnerID int,
    @Recursive bit = 0,
    @IncludePeers bit = 0
)
AS
EXEC OpenCYNEDEXKey

DECLARE @CanGetDetails bit
SET @CanGetDetails = dbo.CanGetUserDetails(@ActorID, @OwnerID)

SELECT
    U.UserID,
    U.RoleID,
    U.StatusID,
    U.SubscriberNumber,
    U.LoginStatusID,
    U.FailedLogins,
    U.OwnerID,
    U.Created,
    U.Changed,
    U.Comments,
    U.IsPeer,
    U.Username,
    U.FirstName,
    U.LastName,
    U.Email,
    U.FullName,
    U.OwnerUsername,
    U.OwnerFirstName,
    U.OwnerLastName,
    U.OwnerRoleID,
    U.OwnerFullName,
    U.PackagesNumber,
    U.CompanyName,
    U.EcommerceEnabled,
    U.NeedApproving,
    U.PAMIdentity,
    U.ConnectWiseCompanyId,
    U.HtmlMail,
	U.PeerRoleId
FROM UsersDecrypted AS U
WHERE U.UserID <> @OwnerID AND
((@Recursive = 1 AND dbo.CheckUserParent(@OwnerID, U.UserID) = 1) OR
(@Recursive = 0 AND U.OwnerID = @OwnerID))
AND (@IncludePeers = 1 OR (@IncludePeers = 0 AND U.IsPeer = 0))
AND @CanGetDetails = 1 

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
