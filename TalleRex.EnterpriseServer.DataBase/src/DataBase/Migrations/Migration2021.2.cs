/*
 * Redefines the AddUser and UpdateUser stored procedures so that the personal fields of the Users
 * table pass through dbo.NewFieldEncrypt when written, then runs EncryptUsers over the existing
 * rows. The C# class only hands one T-SQL script to FluentMigrator, and all of the logic lives in
 * that script. AddUser checks that the name is free and that the actor may create users before it
 * inserts, and it reports the new identity through its OUTPUT parameter. UpdateUser reads the
 * row's current photo, thumbnail and owner before it overwrites them, so it can compare old and
 * new values afterwards. When UpdateUser gets a UserID with no row, the captured old values stay
 * NULL, and the UPDATE and both file deletes change nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// number, so version 2021 runs once per database, after every lower-numbered migration.
    /// </summary>
    [Migration(2021, "Return SQL Encryption for Users table - fix")]
    public class Migration2021 : Migration
    {
        /// <summary>
        /// OpenCYNEDEXKey must run before any NewFieldEncrypt call and CloseCYNEDEXKey after the last
        /// one, so new encrypted columns need to stay between the two calls. AddUser reports a
        /// taken username as UserID -1 and a refused actor as -2, and both return before the key is
        /// opened. UpdateUser keeps the old owner when OwnerID is null or 0, and it deletes the
        /// previous photo or thumbnail file rows once they are replaced or cleared. EncryptUsers
        /// runs last, after both procedures have been redefined.
        /// </summary>
        public override void Up()
        {
            // GO lines split the script into batches, as ALTER PROCEDURE must start its batch.
            // AddUser encrypts only the name, contact, company and TwoFactorToken values;
            // Username, Password, Salt, TwoFactorProvider and ScreenConnect values are stored as
            // passed, and AdditionalParams is written only by UpdateUser. SCOPE_IDENTITY gives the
            // identity from this INSERT, not one from a trigger. UpdateUser returns without error
            // or change for a refused actor, and LoginStatusID 0 also resets FailedLogins. File
            // ids are read before the UPDATE: old photo 5 with new 7 or NULL deletes Files row 5,
            // while new 5 keeps it.
            this.Execute.Sql(
@"
ALTER PROCEDURE [dbo].[AddUser]
(
    @ActorID int,
    @UserID int OUTPUT,
    @OwnerID int,
    @RoleID int,
    @StatusID int,
    @SubscriberNumber nvarchar(32),
    @LoginStatusID int,
    @IsPeer bit,
    @PeerRoleID int,
    @Comments ntext,
    @Username nvarchar(101),
    @Password nvarchar(MAX),
    @Salt nvarchar(100),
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
    @EcommerceEnabled bit,
    @TwoFactorToken NVARCHAR(255),
    @TwoFactorProvider NVARCHAR(255),
	@ScreenConnectUserName NVARCHAR(255),
	@ScreenConnectPassword NVARCHAR(255),
	@PhotoFileId int,
	@ThumbnailFileId int
)
AS

-- check if the user already exists
IF EXISTS(SELECT UserID FROM Users WHERE Username = @Username)
BEGIN
    SET @UserID = -1
    RETURN
END

-- check actor rights
IF dbo.CanCreateUser(@ActorID, @OwnerID) = 0
BEGIN
    SET @UserID = -2
    RETURN
END

exec OpenCYNEDEXKey

INSERT INTO Users
(
    OwnerID,
    RoleID,
    StatusID,
    SubscriberNumber,
    LoginStatusID,
    Created,
    Changed,
    IsPeer,
    PeerRoleId,
    Comments,
    Username,
    Password,
    Salt,
    FirstName,
    LastName,
    Email,
    SecondaryEmail,
    Address,
    City,
    State,
    Country,
    Zip,
    PrimaryPhone,
    SecondaryPhone,
    Fax,
    HtmlMail,
    CompanyName,
    EcommerceEnabled,
    TwoFactorToken,
    TwoFactorProvider,
	ScreenConnectUserName,
	ScreenConnectPassword,
	PhotoFileId,
	ThumbnailFileId
)
VALUES
(
    @OwnerID,
    @RoleID,
    @StatusID,
    @SubscriberNumber,
    @LoginStatusID,
    GetDate(),
    GetDate(),
    @IsPeer,
    @PeerRoleID,
    @Comments,
    @Username,
    @Password,
    @Salt,
    dbo.NewFieldEncrypt(@FirstName),
    dbo.NewFieldEncrypt(@LastName),
    dbo.NewFieldEncrypt(@Email),
    dbo.NewFieldEncrypt(@SecondaryEmail),
    dbo.NewFieldEncrypt(@Address),
    dbo.NewFieldEncrypt(@City),
    dbo.NewFieldEncrypt(@State),
    dbo.NewFieldEncrypt(@Country),
    dbo.NewFieldEncrypt(@Zip),
    dbo.NewFieldEncrypt(@PrimaryPhone),
    dbo.NewFieldEncrypt(@SecondaryPhone),
    dbo.NewFieldEncrypt(@Fax),
    @HtmlMail,
    dbo.NewFieldEncrypt(@CompanyName),
    @EcommerceEnabled,
    dbo.NewFieldEncrypt(@TwoFactorToken),
	@TwoFactorProvider,
	@ScreenConnectUserName,
	@ScreenConnectPassword,
	@PhotoFileId,
	@ThumbnailFileId
)

SET @UserID = SCOPE_IDENTITY()

exec CloseCYNEDEXKey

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
		OwnerID = @OwnerID
	WHERE UserID = @UserID

	IF @OldPhotoFileId IS NOT NULL AND (@PhotoFileId IS NULL OR @OldPhotoFileId != @PhotoFileId)
		DELETE FROM Files 
		WHERE FileId = @OldPhotoFileId

	IF @OldThumbnailFileId IS NOT NULL AND (@ThumbnailFileId IS NULL OR @OldThumbnailFileId != @ThumbnailFileId)
		DELETE FROM Files 
		WHERE FileId = @OldThumbnailFileId

    exec CloseCYNEDEXKey

RETURN
GO

Exec EncryptUsers
GO
");
        }

        /// <summary>
        /// Down is empty, so rolling this migration back leaves the redefined procedures and the
        /// encrypted data as they are.
        /// </summary>
        public override void Down()
        {
        }
    }
}
