/*
 * Adds an encrypted PAMIdentity value to users and adds storage for privileged access requests, by
 * running one T-SQL script against SQL Server. The script adds the column, then drops and
 * recreates AddUser, UpdateUser, the UsersDecrypted view and the user read procedures so each one
 * carries PAMIdentity. Writers store it through NewFieldEncrypt, the view returns it through
 * NewFieldDecrypt, and each procedure that reads the view or encrypts does so between
 * OpenCYNEDEXKey and CloseCYNEDEXKey. The script then recreates GetServicesPropertiesByProperty.
 * It ends by creating the PrivilegedAccessManagementRequest table if it is missing, along with
 * procedures that add, update, fetch and delete its rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator runs migrations in ascending number order and records 3135 once it is
    /// applied, so Up runs once per database; the number must stay unique among the migrations.
    /// </summary>
    [MigrationAttribute(3135, "#3496. Privileged Access Management.")]
    public class Migration3135 : Migration
    {
        public override void Up()
        {
            // UpdateUser keeps the current owner when @OwnerID is NULL or 0 and resets
            // FailedLogins when @LoginStatusID is 0. When a photo or thumbnail is cleared or
            // changed, it deletes the old Files row. GetUsersPaged splits a sort such as 'Username
            // DESC' into column Username and direction DESC. A filter or sort column not found in
            // UsersDecrypted raises an error and closes the key. GetUserPeers with @UserID 0
            // checks rights against user 1 and lists peers of every owner.
            // GetPrivilegedAccessManagementRequestByAccessUserId returns only the request with the
            // highest Id.
            Execute.Sql(@"--add new column to table
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'PAMIdentity' AND Object_ID = Object_ID(N'dbo.Users'))
BEGIN
	ALTER TABLE [dbo].[Users]
	ADD PAMIdentity NVARCHAR(255) NULL
END


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddUser')
DROP PROCEDURE [dbo].[AddUser]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[AddUser]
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
    @RequireExternalLogin bit,
	@NeedApproving bit,
	@PAMIdentity NVARCHAR(255)
)
AS

IF EXISTS(SELECT UserID FROM Users WHERE Username = @Username)
BEGIN
    SET @UserID = -1
    RETURN
END

IF @NeedApproving = 0 and dbo.CanCreateUser(@ActorID, @OwnerID) = 0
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
    RequireExternalLogin,
	NeedApproving,
	PAMIdentity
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
    @RequireExternalLogin,
	@NeedApproving,
	dbo.NewFieldEncrypt(@PAMIdentity)
)

SET @UserID = SCOPE_IDENTITY()

exec CloseCYNEDEXKey

RETURN
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateUser')
DROP PROCEDURE [dbo].[UpdateUser]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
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
	@PAMIdentity NVARCHAR(255)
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
        RequireExternalLogin=@RequireExternalLogin,
		PAMIdentity = dbo.NewFieldEncrypt(@PAMIdentity)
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


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'UsersDecrypted')
BEGIN
	DROP VIEW [dbo].[UsersDecrypted]
END
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE VIEW [dbo].[UsersDecrypted]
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
		U.RequireExternalLogin,
		U.NeedApproving,
		PAMIdentity = dbo.NewFieldDecrypt(U.PAMIdentity) COLLATE Latin1_General_CI_AS
	FROM dbo.Users AS U 
		LEFT OUTER JOIN dbo.Users AS UP ON U.OwnerID = UP.UserID
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByEmail')
DROP PROCEDURE [dbo].[GetUserByEmail]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetUserByEmail]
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
    U.RequireExternalLogin,
	U.PAMIdentity
    FROM UsersDecrypted AS U
    WHERE U.Email = @Email
    AND dbo.CanGetUserDetails(@ActorID, UserID) = 1 

EXEC CloseCYNEDEXKey
RETURN
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'EncryptUsers')
DROP PROCEDURE [dbo].[EncryptUsers]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[EncryptUsers]
AS
BEGIN
	EXEC OpenCYNEDEXKey
	
	UPDATE [dbo].[Users]
	SET [FirstName] = dbo.CYNEDEXEncryptString(FirstName),
	    [LastName] = dbo.CYNEDEXEncryptString(LastName),
		[Email] = dbo.CYNEDEXEncryptString(Email),
		[SecondaryEmail] = dbo.CYNEDEXEncryptString(SecondaryEmail),
		[Address] = dbo.CYNEDEXEncryptString(Address),
		[City] = dbo.CYNEDEXEncryptString(City),
		[State] = dbo.CYNEDEXEncryptString(State),
		[Country] = dbo.CYNEDEXEncryptString(Country),
		[Zip] = dbo.CYNEDEXEncryptString(Zip),
		[PrimaryPhone] = dbo.CYNEDEXEncryptString(PrimaryPhone),
		[SecondaryPhone] = dbo.CYNEDEXEncryptString(SecondaryPhone),
		[Fax] = dbo.CYNEDEXEncryptString(Fax),
		[CompanyName] = dbo.CYNEDEXEncryptString(CompanyName),
		[PAMIdentity] = dbo.CYNEDEXEncryptString(PAMIdentity)
	WHERE dbo.CYNEDEXDecryptString(FirstName) is NULL AND 
		 dbo.CYNEDEXDecryptString(LastName) is NULL AND 
		 dbo.CYNEDEXDecryptString(Email) is NULL AND 
		 dbo.CYNEDEXDecryptString(SecondaryEmail) is NULL AND 
		 dbo.CYNEDEXDecryptString(Address) is NULL AND 
		 dbo.CYNEDEXDecryptString(City) is NULL AND 
		 dbo.CYNEDEXDecryptString(State) is NULL AND 
		 dbo.CYNEDEXDecryptString(Country) is NULL AND 
		 dbo.CYNEDEXDecryptString(Zip) is NULL AND 
		 dbo.CYNEDEXDecryptString(PrimaryPhone) is NULL AND 
		 dbo.CYNEDEXDecryptString(SecondaryPhone) is NULL AND 
		 dbo.CYNEDEXDecryptString(Fax) is NULL AND  
		 dbo.CYNEDEXDecryptString(CompanyName) is NULL AND
		 dbo.CYNEDEXDecryptString(PAMIdentity) is NULL 
		
	EXEC CloseCYNEDEXKey
RETURN

END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserById')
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
  U.[AdditionalParams],
  U.TwoFactorToken,
  U.TwoFactorProvider,
  U.ScreenConnectUserName,
  U.ScreenConnectPassword,
  U.PhotoFileId,
  U.ThumbnailFileId,
  U.RequireExternalLogin,
  U.NeedApproving,
  U.PAMIdentity
 FROM UsersDecrypted AS U
 WHERE U.UserID = @UserID
 AND dbo.CanGetUserDetails(@ActorID, @UserID) = 1 

EXEC CloseCYNEDEXKey
RETURN
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUsers')
DROP PROCEDURE [dbo].[GetUsers]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetUsers]
(
	@ActorID int,
	@OwnerID int,
	@Recursive bit = 0,
	@IncludePeers bit = 0
)
AS
EXEC OpenCYNEDEXKey

DECLARE @CanGetDetails bit
SET @CanGetDetails = dbo.CanGetUserDetails(@ActorID, @OwnerID)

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
	U.PAMIdentity
FROM UsersDecrypted AS U
WHERE U.UserID <> @OwnerID AND
((@Recursive = 1 AND dbo.CheckUserParent(@OwnerID, U.UserID) = 1) OR
(@Recursive = 0 AND U.OwnerID = @OwnerID))
AND (@IncludePeers = 1 OR (@IncludePeers = 0 AND U.IsPeer = 0))
AND @CanGetDetails = 1 

EXEC CloseCYNEDEXKey
RETURN
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByUsernameInternally')
DROP PROCEDURE [dbo].[GetUserByUsernameInternally]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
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
		U.NeedApproving,
		U.PAMIdentity
	FROM UsersDecrypted AS U
	WHERE U.Username = @Username

EXEC CloseCYNEDEXKey
RETURN
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUsersPaged')
DROP PROCEDURE [dbo].[GetUsersPaged]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetUsersPaged]
(
	@ActorID int,
	@UserID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@StatusID int,
	@RoleID int,
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Recursive bit
)
AS
EXEC OpenCYNEDEXKey


DECLARE @sql nvarchar(2000)

SET @sql = '

DECLARE @HasUserRights bit
SET @HasUserRights = dbo.CheckActorUserRights(@ActorID, @UserID)

DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows
DECLARE @Users TABLE
(
	ItemPosition int IDENTITY(0,1),
	UserID int
)
INSERT INTO @Users (UserID)
SELECT
	U.UserID
FROM UsersDecrypted AS U
WHERE 
	U.UserID <> @UserID AND U.IsPeer = 0 AND
	(
		(@Recursive = 0 AND OwnerID = @UserID) OR
		(@Recursive = 1 AND dbo.CheckUserParent(@UserID, U.UserID) = 1)
	)
	AND ((@StatusID = 0) OR (@StatusID > 0 AND U.StatusID = @StatusID))
	AND ((@RoleID = 0) OR (@RoleID > 0 AND U.RoleID = @RoleID))
	AND @HasUserRights = 1 '

IF @FilterValue <> ''
BEGIN
	IF @FilterColumn <> ''
	BEGIN
		DECLARE @FilterColumnName sysname
		SET @FilterColumnName = PARSENAME(LTRIM(RTRIM(@FilterColumn)), 1)
		IF @FilterColumnName IS NULL OR NOT EXISTS (SELECT 1 FROM sys.columns WHERE object_id = OBJECT_ID(N'dbo.UsersDecrypted') AND name = @FilterColumnName)
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			EXEC CloseCYNEDEXKey
			RETURN
		END
		SET @sql = @sql + ' AND U.' + QUOTENAME(@FilterColumnName) + ' LIKE @FilterValue '
	END
	ELSE
		SET @sql = @sql + '
			AND (Username LIKE @FilterValue
			OR FullName LIKE @FilterValue
			OR CompanyName LIKE @FilterValue
			OR Email LIKE @FilterValue) '
END

IF @SortColumn <> '' AND @SortColumn IS NOT NULL
BEGIN
	DECLARE @SortName nvarchar(50)
	DECLARE @SortDirection nvarchar(5)
	SET @SortName = LTRIM(RTRIM(@SortColumn))
	SET @SortDirection = ''
	IF @SortName LIKE '% DESC'
		SELECT @SortDirection = ' DESC', @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
	ELSE IF @SortName LIKE '% ASC'
		SELECT @SortDirection = ' ASC', @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
	SET @SortName = PARSENAME(@SortName, 1)
	IF @SortName IS NULL OR NOT EXISTS (SELECT 1 FROM sys.columns WHERE object_id = OBJECT_ID(N'dbo.UsersDecrypted') AND name = @SortName)
	BEGIN
		RAISERROR('Invalid sort column', 16, 1)
		EXEC CloseCYNEDEXKey
		RETURN
	END
	SET @sql = @sql + ' ORDER BY U.' + QUOTENAME(@SortName) + @SortDirection + ' '
END

SET @sql = @sql + ' SELECT COUNT(UserID) FROM @Users;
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
	dbo.GetItemComments(U.UserID, ''USER'', @ActorID) AS Comments,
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
	U.OwnerEmail,
	U.PackagesNumber,
	U.CompanyName,
	U.EcommerceEnabled,
	U.PAMIdentity
FROM @Users AS TU
INNER JOIN UsersDecrypted AS U ON TU.UserID = U.UserID
WHERE TU.ItemPosition BETWEEN @StartRow AND @EndRow'

exec sp_executesql @sql, N'@StartRow int, @MaximumRows int, @UserID int, @FilterValue nvarchar(50), @ActorID int, @Recursive bit, @StatusID int, @RoleID int',
@StartRow, @MaximumRows, @UserID, @FilterValue, @ActorID, @Recursive, @StatusID, @RoleID

EXEC CloseCYNEDEXKey
RETURN
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByExchangeOrganizationIdInternally')
DROP PROCEDURE [dbo].[GetUserByExchangeOrganizationIdInternally]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetUserByExchangeOrganizationIdInternally]
(
	@ItemID int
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
		U.Username,
		U.Password,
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
		U.PAMIdentity
	FROM UsersDecrypted AS U
	WHERE U.UserID IN (SELECT UserID FROM Packages WHERE PackageID IN (
	SELECT PackageID FROM ServiceItems WHERE ItemID = @ItemID))
	
EXEC CloseCYNEDEXKey
RETURN
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByIdInternally')
DROP PROCEDURE [dbo].[GetUserByIdInternally]
GO

CREATE PROCEDURE [dbo].[GetUserByIdInternally]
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
		U.RequireExternalLogin,
		U.PAMIdentity
	FROM UsersDecrypted AS U
	WHERE U.UserID = @UserID

EXEC CloseCYNEDEXKey
RETURN
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserByUsername')
DROP PROCEDURE [dbo].[GetUserByUsername]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetUserByUsername]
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
  U.RequireExternalLogin,
  U.PAMIdentity
 FROM UsersDecrypted AS U
 WHERE U.Username = @Username
 AND dbo.CanGetUserDetails(@ActorID, UserID) = 1 

EXEC CloseCYNEDEXKey
RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserParents')
DROP PROCEDURE [dbo].[GetUserParents]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetUserParents]
(
	@ActorID int,
	@UserID int
)
AS
EXEC OpenCYNEDEXKey


IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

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
	U.CompanyName,
	U.EcommerceEnabled,
	U.PAMIdentity
FROM UserParents(@ActorID, @UserID) AS UP
INNER JOIN UsersDecrypted AS U ON UP.UserID = U.UserID
ORDER BY UP.UserOrder DESC

EXEC CloseCYNEDEXKey
RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserPeers')
DROP PROCEDURE [dbo].[GetUserPeers]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetUserPeers]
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
	U.RequireExternalLogin,
	U.PAMIdentity
FROM UsersDecrypted AS U
WHERE (@UserID = 0 OR U.OwnerID = @RealUserId)
AND IsPeer = 1
AND @CanGetDetails = 1 
ORDER BY U.Username

EXEC CloseCYNEDEXKey
RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetServicesPropertiesByProperty')
DROP PROCEDURE [dbo].[GetServicesPropertiesByProperty]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetServicesPropertiesByProperty]
(
	@PropertyName nvarchar(50),
	@PropertyValue nvarchar(max)
)
AS

SELECT s.ServiceID, s.PropertyName, s.PropertyValue 
FROM ServiceProperties s
INNER JOIN (
	SELECT ServiceID, PropertyName, PropertyValue
	FROM ServiceProperties
	WHERE
		PropertyName = @PropertyName
		AND PropertyValue = @PropertyValue
) a ON a.ServiceId = s.ServiceID

RETURN
GO

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'PrivilegedAccessManagementRequest')
BEGIN
	CREATE TABLE [dbo].[PrivilegedAccessManagementRequest](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[AccessTokenGuid] [uniqueidentifier] NOT NULL,
		[CustomerId] [int] NOT NULL,
		[AccessUserId] [int] NOT NULL,
		[TimeToLeave] [int] NOT NULL,
		[AccessStatus] [int] NOT NULL,
		[Comment] [nvarchar](max) NULL,
		[CreatedDate] [datetime] NOT NULL,
		[UpdatedDate] [datetime] NULL,
		[UpdatedBy] [int] NULL,
	 CONSTRAINT [PK_PrivilegedAccessManagementRequest] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

	ALTER TABLE [dbo].[PrivilegedAccessManagementRequest] ADD  CONSTRAINT [DF_PrivilegedAccessManagementRequest_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddPrivilegedAccessManagementRequest')
DROP PROCEDURE [dbo].[AddPrivilegedAccessManagementRequest]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[AddPrivilegedAccessManagementRequest]
(
	@AccessTokenGuid uniqueidentifier,
	@CustomerId int,
	@AccessUserId int,
	@TimeToLeave int,
	@AccessStatus int,
	@Id INT OUTPUT
)
AS
BEGIN
	INSERT INTO [dbo].[PrivilegedAccessManagementRequest]
           ([AccessTokenGuid]
		   ,[CustomerId]
           ,[AccessUserId]
		   ,[TimeToLeave] 
           ,[AccessStatus]
           ,[Comment]
           ,[CreatedDate]
           ,[UpdatedDate]
           ,[UpdatedBy])
     VALUES
           (@AccessTokenGuid
		   ,@CustomerId
           ,@AccessUserId
		   ,@TimeToLeave
           ,@AccessStatus
           ,NULL
           ,GETDATE()
           ,NULL
           ,NULL)

	SET @Id = SCOPE_IDENTITY()
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdatePrivilegedAccessManagementRequest')
DROP PROCEDURE [dbo].[UpdatePrivilegedAccessManagementRequest]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[UpdatePrivilegedAccessManagementRequest]
(
	@Id int,
	@AccessStatus int,
	@Comment nvarchar(max),
	@UpdatedBy int
)
AS
BEGIN
	UPDATE [dbo].[PrivilegedAccessManagementRequest]
    SET AccessStatus = @AccessStatus,
		Comment = @Comment,
		UpdatedDate = GETDATE(),
		UpdatedBy = @UpdatedBy
    WHERE Id = @Id
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPrivilegedAccessManagementRequestByGuid')
DROP PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByGuid]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByGuid]
(
	@AccessTokenGuid uniqueidentifier
)
AS
BEGIN
	SELECT [Id]
		,[AccessTokenGuid]
		,[CustomerId]
        ,[AccessUserId]
		,[TimeToLeave]
        ,[AccessStatus]
        ,[Comment]
        ,[CreatedDate]
        ,[UpdatedDate]
        ,[UpdatedBy]
	FROM [dbo].[PrivilegedAccessManagementRequest]
	WHERE AccessTokenGuid = @AccessTokenGuid
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPrivilegedAccessManagementRequestByAccessUserId')
DROP PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByAccessUserId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByAccessUserId]
(
	@AccessUserId int
)
AS
BEGIN
	SELECT TOP 1 [Id]
		,[AccessTokenGuid]
		,[CustomerId]
        ,[AccessUserId]
		,[TimeToLeave]
        ,[AccessStatus]
        ,[Comment]
        ,[CreatedDate]
        ,[UpdatedDate]
        ,[UpdatedBy]
	FROM [dbo].[PrivilegedAccessManagementRequest]
	WHERE AccessUserId = @AccessUserId
	ORDER BY 1 DESC
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeletePrivilegedAccessManagementRequestByUserId')
DROP PROCEDURE [dbo].[DeletePrivilegedAccessManagementRequestByUserId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[DeletePrivilegedAccessManagementRequestByUserId]
(
	@AccessUserId int
)
AS
BEGIN
	DELETE FROM [dbo].[PrivilegedAccessManagementRequest]
    WHERE [AccessUserId] = @AccessUserId
END
GO");
        }

        /// <summary>
        /// Down makes no changes, so rolling back this migration leaves the PAMIdentity column, the
        /// new table and every recreated procedure and view as Up left them.
        /// </summary>
        public override void Down()
        {
        }
    }
}
