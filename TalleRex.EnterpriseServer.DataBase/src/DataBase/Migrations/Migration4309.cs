/*
 * Redefines the GetUserPeers procedure so it also returns each peer's PeerRoleId and the name of
 * that role.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4309, "#12465: [Peer Permissions] Peers Selector uses PeerRoles Issues")]
    public class Migration4309 : Migration
    {
        public override void Up()
        {
            // A @UserID of 0 runs the permission check against user 1 and drops the owner filter,
            // so every peer comes back. A @UserID of 5 checks user 5 and returns only the peers
            // that user owns. If the actor fails CanGetUserDetails, the result set is empty. The
            // LEFT JOIN keeps peers without a role and gives them a NULL role name.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetUserPeers]
(
	@ActorID int,
	@UserID int
)
AS
EXEC OpenCYNEDEXKey

DECLARE @CanGetDetails bit

DECLARE @RealUserId int = CASE WHEN @UserID = 0 THEN 1 ELSE @UserID END
SET @CanGetDetails = dbo.CanGetUserDetails(@ActorID, @RealUserId)

SELECT
	U.UserID,
	U.RoleID,
	U.PeerRoleId,
	PR.Name as PeerRoleName,
	U.StatusID,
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
	U.HtmlMail,
	U.FullName,
	(U.FirstName + ' ' + U.LastName) AS FullName,
	U.CompanyName,
	U.EcommerceEnabled,
	U.PasswordChanged,
	U.TwoFactorProvider,
	U.LastLoginDate,
	U.ThumbnailFileId,
	U.RequireExternalLogin,
	U.PAMIdentity,
	U.ConnectWiseCompanyId
FROM UsersDecrypted AS U
LEFT JOIN PeerRoles PR ON U.PeerRoleId = PR.Id
WHERE (@UserID = 0 OR U.OwnerID = @RealUserId)
AND IsPeer = 1
AND @CanGetDetails = 1 
ORDER BY U.Username

EXEC CloseCYNEDEXKey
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
