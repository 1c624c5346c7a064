/*
 * Recreates GetUserByUsernameInternally, which returns one user's full row from UsersDecrypted by
 * exact username, including Password, Salt, OneTimePasswordState and NeedApproving. Unlike
 * GetUserById, it takes no actor parameter.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2121, "Self Create customers")]
    public class Migration2121 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // OpenCYNEDEXKey is executed before the select and CloseCYNEDEXKey after it,
            // bracketing the read of UsersDecrypted. An unknown username yields an empty result
            // set rather than an error.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByUsernameInternally')
DROP PROCEDURE GetUserByUsernameInternally
GO

CREATE PROCEDURE [dbo].[GetUserByUsernameInternally]
(
	@Username nvarchar(101)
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
		U.Password,
		U.Salt,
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
		U.OneTimePasswordState,
		U.TwoFactorToken,
		U.TwoFactorProvider,
		U.PasswordChanged,
		U.PhotoFileId,
		U.ThumbnailFileId,
		U.RequireExternalLogin,
		U.NeedApproving
	FROM UsersDecrypted AS U
	WHERE U.Username = @Username

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }
    }
}
