/*
 * Creates the stored procedure dbo.GetUserByEmail, which finds users whose Email equals the given
 * value and returns their account, contact and sign-in columns from UsersDecrypted. Rows come back
 * only for users the actor may see, and the password only where the actor may read it.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2080, "Create personal folder Scheduled Task")]
    public class Migration2080 : Migration
    {
        public override void Up()
        {
            // The SET statements sit in their own batches because CREATE PROCEDURE must start a
            // batch, and SQL Server stores these two settings with the procedure. No GO follows,
            // so CloseCYNEDEXKey and RETURN belong to the procedure body. Where CanGetUserPassword
            // gives anything but 1, Password comes back as an empty string.
            Execute.Sql(@"

            /****** Object:  StoredProcedure [dbo].[GetUserByEmail]    Script Date: 5/21/2019 2:16:32 AM ******/
            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER ON
            GO
            CREATE PROCEDURE [dbo].GetUserByEmail
            (
             @ActorID int,
             @Email nvarchar(101)
            )
            AS
            EXEC OpenCYNEDEXKey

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
              U.PeerRoleId,
              U.Username,
              CASE WHEN dbo.CanGetUserPassword(@ActorID, UserID) = 1 THEN U.Password
              ELSE '' END AS Password,
              U.FirstName,
              U.LastName,
              U.Email,
              U.SecondaryEmail,
              U.Address,
              U.City,
              U.State,
              U.Country,
              U.Zip,
              U.PrimaryPhone,
              U.SecondaryPhone,
              U.Fax,
              U.HtmlMail,
              U.CompanyName,
              U.EcommerceEnabled,
              U.[AdditionalParams],
              U.TwoFactorToken,
              U.TwoFactorProvider,
              U.PasswordChanged,
              U.PhotoFileId,
              U.ThumbnailFileId,
              U.RequireExternalLogin
             FROM UsersDecrypted AS U
             WHERE U.Email = @Email
             AND dbo.CanGetUserDetails(@ActorID, UserID) = 1 

            EXEC CloseCYNEDEXKey
            RETURN
            ");
        }

        public override void Down()
        {
        }
    }
}
