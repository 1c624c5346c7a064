/*
 * Adds ChangeUserTwoFactorToken, which sets Users.TwoFactorToken for one user, and redefines
 * UpdateUser, which rewrites the user's profile columns. UpdateUser leaves TwoFactorToken
 * untouched, so the token changes only through the new procedure. ALTER PROCEDURE needs UpdateUser
 * to exist already, unlike the DROP-and-CREATE used for the new procedure.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(27, "Change User Two Factor Token")]
    public class Migration0027 : Migration
    {
        public override void Up()
        {
            // UpdateUser returns without changes when CanUpdateUserDetails gives 0, and a
            // @LoginStatusID of 0 resets FailedLogins. Old photo, thumbnail and owner ids are read
            // before the UPDATE overwrites them, and a NULL or 0 @OwnerID keeps the old owner.
            // Afterwards an old file is deleted from Files when it was replaced or cleared. For
            // example, an old photo 12 with a new value of 15 or NULL deletes file 12, while a new
            // value of 12 keeps it.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'ChangeUserTwoFactorToken')
DROP PROCEDURE ChangeUserTwoFactorToken
GO
CREATE PROCEDURE [dbo].[ChangeUserTwoFactorToken]
(
	@UserID int,
	@Token nvarchar(255)
)
AS

UPDATE Users
SET TwoFactorToken = @Token
WHERE UserID = @UserID

RETURN 
GO

ALTER PROCEDURE [dbo].[UpdateUser]
(
	@ActorID int,
	@UserID int,
	@RoleID int,
	@StatusID int,
	@SubscriberNumber nvarchar(32),
	@LoginStatusID int,
	@IsPeer bit,
	@PeerRoleID int,
	@Comments ntext,
	@FirstName nvarchar(50),
	@LastName nvarchar(50),
	@Email nvarchar(255),
	@SecondaryEmail nvarchar(255),
	@Address nvarchar(200),
	@City nvarchar(50),
	@State nvarchar(50),
	@Country nvarchar(50),
	@Zip varchar(20),
	@PrimaryPhone varchar(30),
	@SecondaryPhone varchar(30),
	@Fax varchar(30),
	@HtmlMail bit,
	@CompanyName nvarchar(100),
	@EcommerceEnabled BIT,
	@AdditionalParams NVARCHAR(max),
	@TwoFactorProvider NVARCHAR(255),
	@ScreenConnectUserName NVARCHAR(255),
	@ScreenConnectPassword NVARCHAR(255),
	@PhotoFileId int,
	@ThumbnailFileId int,
	@OwnerID int
)
AS

	
	IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
	BEGIN
		RETURN
	END

	IF @LoginStatusID = 0
	BEGIN
		UPDATE Users SET
			FailedLogins = 0
		WHERE UserID = @UserID
	END

	DECLARE @OldPhotoFileId int
	DECLARE @OldThumbnailFileId int
	DECLARE @OldOwnerID int
	SELECT @OldPhotoFileId = PhotoFileId,
		@OldThumbnailFileId = ThumbnailFileId,
		@OldOwnerID = OwnerID
	FROM Users
	WHERE UserID = @UserID

	IF @OwnerID IS NULL OR @OwnerID = 0 SET @OwnerID = @OldOwnerID 

	UPDATE Users SET
		RoleID = @RoleID,
		StatusID = @StatusID,
		SubscriberNumber = @SubscriberNumber,
		LoginStatusID = @LoginStatusID,
		Changed = GetDate(),
		IsPeer = @IsPeer,
		PeerRoleId = @PeerRoleID,
		Comments = @Comments,
		FirstName = @FirstName,
		LastName = @LastName,
		Email = @Email,
		SecondaryEmail = @SecondaryEmail,
		Address = @Address,
		City = @City,
		State = @State,
		Country = @Country,
		Zip = @Zip,
		PrimaryPhone = @PrimaryPhone,
		SecondaryPhone = @SecondaryPhone,
		Fax = @Fax,
		HtmlMail = @HtmlMail,
		CompanyName = @CompanyName,
		EcommerceEnabled = @EcommerceEnabled,
		[AdditionalParams] = @AdditionalParams,
		TwoFactorProvider = @TwoFactorProvider,
		ScreenConnectUserName = @ScreenConnectUserName,
		ScreenConnectPassword = @ScreenConnectPassword,
		PhotoFileId = @PhotoFileId,
	    ThumbnailFileId = @ThumbnailFileId,
		OwnerID = @OwnerID
	WHERE UserID = @UserID

	IF @OldPhotoFileId IS NOT NULL AND (@PhotoFileId IS NULL OR @OldPhotoFileId != @PhotoFileId)
		DELETE FROM Files 
		WHERE FileId = @OldPhotoFileId

	IF @OldThumbnailFileId IS NOT NULL AND (@ThumbnailFileId IS NULL OR @OldThumbnailFileId != @ThumbnailFileId)
		DELETE FROM Files 
		WHERE FileId = @OldThumbnailFileId

RETURN
GO
");
        }

        /// <summary>
        /// Empty, so rolling back leaves both procedures in their new form.
        /// </summary>
        public override void Down()
        {
        }
    }
}
