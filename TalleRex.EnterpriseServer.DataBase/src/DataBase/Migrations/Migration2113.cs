/*
 * Adds a NeedApproving flag to users and replaces AddUser so accounts awaiting approval can be
 * created without the usual creator permission check.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Version 2113 in FluentMigrator's ordering; once it is recorded as applied, the script does
    /// not run again.
    /// </summary>
    [Migration(2113, "Self Customer create")]
    public class Migration2113 : Migration
    {
        public override void Up()
        {
            // The column is added only if it is missing, with default 0, so existing users read as
            // not needing approval; it is added in a batch before the procedure that writes it.
            // Names, email addresses, the postal address, phones, fax, company and the two-factor
            // token pass through dbo.NewFieldEncrypt inside the OpenCYNEDEXKey/CloseCYNEDEXKey
            // pair. The other values are stored as passed, and Created and Changed both get the
            // current time.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns  
 WHERE TABLE_NAME = 'Users' AND COLUMN_NAME='NeedApproving')
	ALTER TABLE Users ADD NeedApproving bit NOT NULL DEFAULT 0
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddUser')
DROP PROCEDURE AddUser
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
	@NeedApproving bit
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
	NeedApproving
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
	@NeedApproving
)

SET @UserID = SCOPE_IDENTITY()

exec CloseCYNEDEXKey

RETURN
GO
");
        }

        /// <summary>
        /// Down throws, so neither the column nor the old AddUser can be restored by rollback.
        /// </summary>
        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
