using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	/// <summary>
	/// The description repeats the one on 2079, but this step only creates the GetUserByEmail
	/// procedure.
	/// </summary>
	[Migration(2080L, "Create personal folder Scheduled Task")]
	public class Migration2080 : Migration
	{
		public override void Up()
		{
			// CREATE PROCEDURE must be the first statement in its batch, so the SET lines end with
			// GO. The procedure keeps the ANSI_NULLS and QUOTED_IDENTIFIER settings in force when
			// it is created. Because of ANSI_NULLS ON, a NULL @Email never equals U.Email and
			// returns no rows. If several users share an address, all of them that pass
			// CanGetUserDetails are returned. Password comes back as '' unless CanGetUserPassword
			// returns 1 for the actor. The SELECT reads UsersDecrypted between the OpenCYNEDEXKey and
			// CloseCYNEDEXKey calls.
			this.Execute.Sql(@"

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
