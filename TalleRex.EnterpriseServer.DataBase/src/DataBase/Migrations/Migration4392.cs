/*
 * Replaces the GetUsers stored procedure, which lists the users under an owner from the
 * UsersDecrypted view, running between OpenCYNEDEXKey and CloseCYNEDEXKey. Any existing procedure
 * is dropped first, and the new one is created in its own batch after GO, because SQL Server
 * requires CREATE PROCEDURE to start a batch.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4392, "#11844: [Account Home] When unsuspend an reseller account, the subaccounts remain suspended")]
    public class Migration4392 : Migration
    {
        private const string Sql = @"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUsers')
    DROP PROCEDURE [dbo].[GetUsers]
GO

CREATE PROCEDURE [dbo].[GetUsers]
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
    U.StatusChanged,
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
	U.PeerRoleId,
    U.AuthenticatorOtpSecret
FROM UsersDecrypted AS U
WHERE U.UserID <> @OwnerID AND
((@Recursive = 1 AND dbo.CheckUserParent(@OwnerID, U.UserID) = 1) OR
(@Recursive = 0 AND U.OwnerID = @OwnerID))
AND (@IncludePeers = 1 OR (@IncludePeers = 0 AND U.IsPeer = 0))
AND @CanGetDetails = 1 

EXEC CloseCYNEDEXKey
RETURN
GO";

        public override void Up()
        {
            Execute.Sql(Sql);
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
