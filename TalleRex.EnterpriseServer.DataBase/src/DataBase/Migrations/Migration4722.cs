/*
 * Uses ALTER to redefine two existing stored procedures, GetUsers and GetUserPeers, so that both
 * return StatusChanged alongside StatusID. Each procedure calls OpenCYNEDEXKey, reads from the
 * UsersDecrypted source and then calls CloseCYNEDEXKey. Each gates its rows on
 * dbo.CanGetUserDetails, so an actor without rights gets an empty result that still has all its
 * columns. Down is empty.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// This version must stay above any migration that creates or last redefined these procedures,
    /// because ALTER PROCEDURE fails if the procedure does not exist yet.
    /// </summary>
    [Migration(4722, "#14255: Add StatusChanged to GetUsers and GetUserPeers SPs for cascade reactivation")]
    public class Migration4722 : Migration
    {
        /// <summary>
        /// The two Execute.Sql calls each carry one ALTER PROCEDURE. Each call runs as its own
        /// statement, so the scripts need no GO separators.
        /// </summary>
        public override void Up()
        {
            // BaseUsers excludes the owner itself. With @Recursive=1 it takes every user for which
            // CheckUserParent holds; otherwise it takes direct children, and drops peers unless
            // @IncludePeers=1. RecursiveUsers only expands when @IncludeChildCustomers=1 and
            // @Recursive=0. For example, if owner 5 owns 8 and 8 owns 12, the result is 8 and 12;
            // without that flag it is only 8. UNION ALL matches columns by position, so
            // StatusChanged must sit at the same place in both member lists. MAXRECURSION 0
            // removes the default limit of 100 levels.
            Execute.Sql(@"
                ALTER PROCEDURE [dbo].[GetUsers]
                (
                    @ActorID int = 1,
                    @OwnerID int = 1,
                    @Recursive bit = 0,
                    @IncludePeers bit = 0,
                    @IncludeChildCustomers bit = 0
                )
                AS
                BEGIN
                    EXEC OpenCYNEDEXKey;

                    DECLARE @CanGetDetails bit;
                    SET @CanGetDetails = dbo.CanGetUserDetails(@ActorID, @OwnerID);

                    ;WITH BaseUsers AS (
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
                            U.HasAuthenticatorOtpSecret
                        FROM UsersDecrypted AS U
                        WHERE
                            U.UserID <> @OwnerID
                            AND (
                                (@Recursive = 1 AND dbo.CheckUserParent(@OwnerID, U.UserID) = 1)
                                OR (@Recursive = 0 AND U.OwnerID = @OwnerID)
                            )
                            AND (@IncludePeers = 1 OR (@IncludePeers = 0 AND U.IsPeer = 0))
                    ),
                    RecursiveUsers AS (
                        SELECT
                            UserID,
                            RoleID,
                            StatusID,
                            StatusChanged,
                            SubscriberNumber,
                            LoginStatusID,
                            FailedLogins,
                            OwnerID,
                            Created,
                            Changed,
                            Comments,
                            IsPeer,
                            Username,
                            FirstName,
                            LastName,
                            Email,
                            FullName,
                            OwnerUsername,
                            OwnerFirstName,
                            OwnerLastName,
                            OwnerRoleID,
                            OwnerFullName,
                            PackagesNumber,
                            CompanyName,
                            EcommerceEnabled,
                            NeedApproving,
                            PAMIdentity,
                            ConnectWiseCompanyId,
                            HtmlMail,
                            PeerRoleId,
                            HasAuthenticatorOtpSecret
                        FROM BaseUsers
                        UNION ALL
                        SELECT
                            C.UserID,
                            C.RoleID,
                            C.StatusID,
                            C.StatusChanged,
                            C.SubscriberNumber,
                            C.LoginStatusID,
                            C.FailedLogins,
                            C.OwnerID,
                            C.Created,
                            C.Changed,
                            C.Comments,
                            C.IsPeer,
                            C.Username,
                            C.FirstName,
                            C.LastName,
                            C.Email,
                            C.FullName,
                            C.OwnerUsername,
                            C.OwnerFirstName,
                            C.OwnerLastName,
                            C.OwnerRoleID,
                            C.OwnerFullName,
                            C.PackagesNumber,
                            C.CompanyName,
                            C.EcommerceEnabled,
                            C.NeedApproving,
                            C.PAMIdentity,
                            C.ConnectWiseCompanyId,
                            C.HtmlMail,
                            C.PeerRoleId,
                            C.HasAuthenticatorOtpSecret
                        FROM UsersDecrypted AS C
                        INNER JOIN RecursiveUsers P ON C.OwnerID = P.UserID
                        WHERE @IncludeChildCustomers = 1
                        AND @Recursive = 0
                        AND (@IncludePeers = 1 OR C.IsPeer = 0)
                    )
                    SELECT *
                    FROM RecursiveUsers
                    WHERE @CanGetDetails = 1
                    OPTION (MAXRECURSION 0);

                    EXEC CloseCYNEDEXKey;
                    RETURN;
                END
            ");

            // When @UserID is 0, the permission check uses user 1 and the owner filter is skipped,
            // so every peer is returned; otherwise only peers owned by @UserID are returned. The
            // LEFT JOIN keeps peers with no matching PeerRoles row, whose PeerRoleName is then
            // NULL. Rows are sorted by Username.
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
                    U.StatusChanged,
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
                    U.ConnectWiseCompanyId,
                    U.HasAuthenticatorOtpSecret
                FROM UsersDecrypted AS U
                LEFT JOIN PeerRoles PR ON U.PeerRoleId = PR.Id
                WHERE (@UserID = 0 OR U.OwnerID = @RealUserId)
                AND IsPeer = 1
                AND @CanGetDetails = 1
                ORDER BY U.Username

                EXEC CloseCYNEDEXKey
                RETURN
            ");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves both procedures returning StatusChanged.
        /// </summary>
        public override void Down()
        {
        }
    }
}
