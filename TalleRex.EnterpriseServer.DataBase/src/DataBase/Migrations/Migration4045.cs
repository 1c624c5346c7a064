/*
 * Replaces UpdateUser with a version that raises an error when the actor lacks rights. Up passes
 * the script in the constant to Execute.Sql, which drops the existing procedure and then creates
 * the new one in a separate batch. Inside a transaction the procedure reads the user's current
 * photo, thumbnail and owner, and writes the new values, encrypting the name, email, address,
 * phone, company and identity fields through dbo.NewFieldEncrypt. It then deletes the image files
 * that were replaced.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4045, "#11042 Stored procedure UpdateUser now call RAISERROR instead of RETURN")]
    public class Migration4045 : Migration
    {
        private const string Sql = @"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateUser')
DROP PROCEDURE [dbo].[UpdateUser]
GO

CREATE PROCEDURE [dbo].[UpdateUser]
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
	@OwnerID int,
    @RequireExternalLogin bit,
	@PAMIdentity NVARCHAR(255),
	@ConnectWiseCompanyId NVARCHAR(255)
)
AS

IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
BEGIN
	RAISERROR('You are not allowed to update this account', 16, 1);
	RETURN
END

BEGIN TRY
	BEGIN TRAN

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

    exec OpenCYNEDEXKey

	UPDATE Users SET
		RoleID = @RoleID,
		StatusID = @StatusID,
		SubscriberNumber = @SubscriberNumber,
		LoginStatusID = @LoginStatusID,
		Changed = GetDate(),
		IsPeer = @IsPeer,
		PeerRoleId = @PeerRoleID,
		Comments = @Comments,
		FirstName = dbo.NewFieldEncrypt(@FirstName),
		LastName = dbo.NewFieldEncrypt(@LastName),
		Email = dbo.NewFieldEncrypt(@Email),
		SecondaryEmail = dbo.NewFieldEncrypt(@SecondaryEmail),
		Address = dbo.NewFieldEncrypt(@Address),
		City = dbo.NewFieldEncrypt(@City),
		State = dbo.NewFieldEncrypt(@State),
		Country = dbo.NewFieldEncrypt(@Country),
		Zip = dbo.NewFieldEncrypt(@Zip),
		PrimaryPhone = dbo.NewFieldEncrypt(@PrimaryPhone),
		SecondaryPhone = dbo.NewFieldEncrypt(@SecondaryPhone),
		Fax = dbo.NewFieldEncrypt(@Fax),
		HtmlMail = @HtmlMail,
		CompanyName = dbo.NewFieldEncrypt(@CompanyName),
		EcommerceEnabled = @EcommerceEnabled,
		[AdditionalParams] = @AdditionalParams,
		TwoFactorProvider = @TwoFactorProvider,
		ScreenConnectUserName = @ScreenConnectUserName,
		ScreenConnectPassword = @ScreenConnectPassword,
		PhotoFileId = @PhotoFileId,
	    ThumbnailFileId = @ThumbnailFileId,
		OwnerID = @OwnerID,
        RequireExternalLogin=@RequireExternalLogin,
		PAMIdentity = dbo.NewFieldEncrypt(@PAMIdentity),
		ConnectWiseCompanyId = dbo.NewFieldEncrypt(@ConnectWiseCompanyId)
	WHERE UserID = @UserID

	IF @OldPhotoFileId IS NOT NULL AND (@PhotoFileId IS NULL OR @OldPhotoFileId != @PhotoFileId)
		DELETE FROM Files 
		WHERE FileId = @OldPhotoFileId

	IF @OldThumbnailFileId IS NOT NULL AND (@ThumbnailFileId IS NULL OR @OldThumbnailFileId != @ThumbnailFileId)
		DELETE FROM Files 
		WHERE FileId = @OldThumbnailFileId

    exec CloseCYNEDEXKey

	COMMIT TRAN
END TRY
BEGIN CATCH
	ROLLBACK TRANSACTION

	DECLARE @ErrorMessage NVARCHAR(4000);
	DECLARE @ErrorSeverity INT;
	DECLARE @ErrorState INT;
	SELECT
	 @ErrorMessage = ERROR_MESSAGE() + N' Error Line: ' + CAST(ERROR_LINE() as nvarchar(10)),
	 @ErrorSeverity = ERROR_SEVERITY(),
	 @ErrorState = ERROR_STATE();
	RAISERROR (@ErrorMessage, @ErrorSeverity, @ErrorState);
END CATCH;
RETURN
GO
";

        public override void Up()
        {
            // Runs the whole script; its GO lines split it into the DROP batch and the CREATE
            // PROCEDURE batch.
            Execute.Sql(Sql);
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
