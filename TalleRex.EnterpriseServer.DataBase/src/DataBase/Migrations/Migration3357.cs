/*
 * Recreates GetUserById so it returns one user's full row from UsersDecrypted, but only when
 * CanGetUserDetails allows the actor. Password comes back empty unless CanGetUserPassword returns
 * 1. Down is not supported.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3357, "#10644: Fix for Unchangeable Password Expiry Date for Peer")]
	public class Migration3357 : Migration
	{
		public override void Up()
		{
			// GO splits the script into batches because CREATE PROCEDURE must start its own batch.
			// The ANSI_NULLS and QUOTED_IDENTIFIER settings before it are stored with the
			// procedure. When the detail check fails, the result set is empty rather than an
			// error.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserById')
DROP PROCEDURE [dbo].[GetUserById]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetUserById]
(
 @ActorID int,
 @UserID int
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
  CASE WHEN dbo.CanGetUserPassword(@ActorID, @UserID) = 1 THEN U.Password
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
  U.AdditionalParams,
  U.TwoFactorToken,
  U.TwoFactorProvider,
  U.PasswordChanged,
  U.ScreenConnectUserName,
  U.ScreenConnectPassword,
  U.PhotoFileId,
  U.ThumbnailFileId,
  U.RequireExternalLogin,
  U.NeedApproving,
  U.PAMIdentity,
  U.ConnectWiseCompanyId
 FROM UsersDecrypted AS U
 WHERE U.UserID = @UserID
 AND dbo.CanGetUserDetails(@ActorID, @UserID) = 1 

EXEC CloseCYNEDEXKey
RETURN
GO");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
