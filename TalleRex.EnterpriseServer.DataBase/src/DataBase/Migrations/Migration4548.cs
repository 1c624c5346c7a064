/*
 * Up replaces the body of the existing GetUsers stored procedure with ALTER PROCEDURE, so the
 * procedure must already exist. The new body can also return users owned by the matched users, at
 * any depth. Down is empty, so migrating down leaves this body in place.
 */
using System.Collections.Generic;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Parameters default to ActorID and OwnerID 1 with all flags 0. A call with no arguments
    /// therefore asks for the direct non-peer children of user 1, as long as CanGetUserDetails
    /// allows it. SELECT * returns the 30 columns in the order BaseUsers lists them.
    /// </summary>
    [Migration(4548, "#13510: [Customers] Add Option to Display Reseller Customers in Server Admin’s Customer List (Reseller Policy)")]
    public class Migration4548 : Migration
    {
        public override void Up()
        {
            // OpenCYNEDEXKey runs before any read of UsersDecrypted, and CloseCYNEDEXKey runs before
            // RETURN. BaseUsers never contains @OwnerID itself. With @Recursive = 1 it takes every
            // user for which CheckUserParent returns 1; with 0 it takes only direct children.
            // RecursiveUsers starts from BaseUsers and follows OwnerID down one level per step,
            // but only when @IncludeChildCustomers = 1. The peer filter is applied at every level.
            // Both branches of the UNION ALL must list the same columns in the same order.
            // MAXRECURSION 0 lifts SQL Server's default cap of 100 levels, so ownership chains of
            // any depth are walked. When @CanGetDetails is 0, the result set has the same columns
            // but no rows, and no error is raised.
            this.Execute.Sql(@"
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
        }

        /// <summary>
        /// Down is empty, so the ALTER in Up is not reversed.
        /// </summary>
        public override void Down()
        {
        }
    }
}
