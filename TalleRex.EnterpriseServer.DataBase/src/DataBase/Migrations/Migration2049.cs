/*
 * Adds a RequireExternalLogin bit to Users and carries it through the user writers, the
 * UsersDecrypted view and the user readers, all in one SQL script run by Up. AddUser and
 * UpdateUser store the flag exactly as passed, while the personal fields go through
 * NewFieldEncrypt. The view exposes the flag next to its NewFieldDecrypt output, and the GetUser
 * procedures select it from that view. Each of these procedures wraps its work in OpenCYNEDEXKey
 * and CloseCYNEDEXKey. EncryptUsers is executed once, between the writers and the view.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version. So this Up runs once per database, before 2050. The description text is only a
    /// label.
    /// </summary>
    [Migration(2049, "Require Microsoft Login")]
    public class Migration2049 : Migration
    {
        public override void Up()
        {
            // GO splits the string into batches, which T-SQL needs because ALTER PROCEDURE and
            // ALTER VIEW must each start a batch. The sys.columns check lets the column add be
            // rerun, and NOT NULL with DEFAULT(0) fills 0 into existing rows. UsersDecrypted lists
            // RequireExternalLogin explicitly, and its LEFT JOIN keeps users without an owner,
            // with null owner columns. The actor-checked readers blank Password unless
            // CanGetUserPassword gives 1, and return no rows unless CanGetUserDetails gives 1. The
            // Internally variants skip both checks and also return Salt. In GetUserPeers, @UserID
            // 0 checks rights against user 1 yet lists every peer.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns 
            WHERE Name = N'RequireExternalLogin' AND Object_ID = Object_ID(N'Users'))
BEGIN
    ALTER TABLE Users ADD RequireExternalLogin bit NOT NULL DEFAULT(0);
END
GO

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
	@ThumbnailFileId int,
    @RequireExternalLogin bit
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
	ThumbnailFileId,
    RequireExternalLogin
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
	@ThumbnailFileId,
    @RequireExternalLogin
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
	@OwnerID int,
    @RequireExternalLogin bit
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
		OwnerID = @OwnerID,
        RequireExternalLogin=@RequireExternalLogin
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

ALTER VIEW [dbo].[UsersDecrypted]
AS
SELECT     
	U.UserID, 
	U.RoleID, 
	U.StatusID, 
	U.LoginStatusID, 
	U.SubscriberNumber, 
	U.FailedLogins, 
	U.OwnerID, 
	U.Created, 
	U.Changed, 
	U.Comments, 
	U.IsPeer, 
	U.Username, 
	U.Password,
	FirstName = dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS, 
	LastName = dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS, 
	Email = dbo.NewFieldDecrypt(U.Email) COLLATE Latin1_General_CI_AS, 
	U.PeerRoleId, 
	U.PasswordChanged,
    CompanyName = dbo.NewFieldDecrypt(U.CompanyName) COLLATE Latin1_General_CI_AS, 
	FullName = dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS + ' ' + dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS, 
	[SecondaryEmail] = dbo.NewFieldDecrypt(U.SecondaryEmail) COLLATE Latin1_General_CI_AS,
	[Address] = dbo.NewFieldDecrypt(U.Address) COLLATE Latin1_General_CI_AS,
	[City] = dbo.NewFieldDecrypt(U.City) COLLATE Latin1_General_CI_AS,
	[State] = dbo.NewFieldDecrypt(U.[State]) COLLATE Latin1_General_CI_AS,
	[Country] = dbo.NewFieldDecrypt(U.Country) COLLATE Latin1_General_CI_AS,
	[Zip] = dbo.NewFieldDecrypt(U.Zip) COLLATE Latin1_General_CI_AS,
	[PrimaryPhone] = dbo.NewFieldDecrypt(U.PrimaryPhone) COLLATE Latin1_General_CI_AS,
	[SecondaryPhone] = dbo.NewFieldDecrypt(U.SecondaryPhone) COLLATE Latin1_General_CI_AS,
	[Fax] = dbo.NewFieldDecrypt(U.Fax) COLLATE Latin1_General_CI_AS,
	U.[HtmlMail],
	U.[AdditionalParams],
	U.[PeerAllLocations],
	U.[OneTimePasswordState],
	[TwoFactorToken] = dbo.NewFieldDecrypt(U.TwoFactorToken) COLLATE Latin1_General_CI_AS,
	U.[FailedLoginUtc],
	U.[LoginLockedUtc],
	U.[Salt],
	U.LastLoginDate, 
	U.TwoFactorProvider,
	U.ScreenConnectUserName,
	U.ScreenConnectPassword,
    U.PhotoFileId,
    U.ThumbnailFileId,		
	UP.Username AS OwnerUsername, 
	OwnerFirstName = dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS, 
    OwnerLastName = dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS, 
	UP.RoleID AS OwnerRoleID, 
	dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS + ' ' + dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS AS OwnerFullName, 
	OwnerEmail = dbo.NewFieldDecrypt(UP.Email) COLLATE Latin1_General_CI_AS, 
	UP.RoleID AS Expr1,
    PackagesNumber =(SELECT COUNT(PackageID) AS Expr1 FROM dbo.Packages AS P WHERE (UserID = U.UserID)), 
	U.EcommerceEnabled,
	U.RequireExternalLogin
FROM dbo.Users AS U 
	LEFT OUTER JOIN dbo.Users AS UP ON U.OwnerID = UP.UserID			  

GO

ALTER PROCEDURE [dbo].[GetUserById]
(
 @ActorID int,
 @UserID int
)
AS
EXEC OpenCYNEDEXKey

 -- user can retrieve his own account, his users accounts
 -- and his reseller account (without pasword)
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
  U.[AdditionalParams],
  U.TwoFactorToken,
  U.TwoFactorProvider,
  U.ScreenConnectUserName,
  U.ScreenConnectPassword,
  U.PhotoFileId,
  U.ThumbnailFileId,
  U.RequireExternalLogin
 FROM UsersDecrypted AS U
 WHERE U.UserID = @UserID
 AND dbo.CanGetUserDetails(@ActorID, @UserID) = 1 -- actor user rights

EXEC CloseCYNEDEXKey
RETURN
GO

ALTER PROCEDURE [dbo].[GetUserByUsername]
(
 @ActorID int,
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
 WHERE U.Username = @Username
 AND dbo.CanGetUserDetails(@ActorID, UserID) = 1 -- actor user rights

EXEC CloseCYNEDEXKey
RETURN
GO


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
	U.RequireExternalLogin
FROM UsersDecrypted AS U
WHERE (@UserID = 0 OR U.OwnerID = @RealUserId)
AND IsPeer = 1
AND @CanGetDetails = 1 -- actor rights
ORDER BY U.Username

EXEC CloseCYNEDEXKey
RETURN
GO

ALTER PROCEDURE [dbo].[GetUserByUsernameInternally]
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
		U.RequireExternalLogin
	FROM UsersDecrypted AS U
	WHERE U.Username = @Username

EXEC CloseCYNEDEXKey
RETURN
GO	

 ALTER PROCEDURE [dbo].[GetUserByIdInternally]
(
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
		U.PhotoFileId,
		U.ThumbnailFileId,
		U.RequireExternalLogin
	FROM UsersDecrypted AS U
	WHERE U.UserID = @UserID

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        public override void Down()
        {
        }
    }
}
