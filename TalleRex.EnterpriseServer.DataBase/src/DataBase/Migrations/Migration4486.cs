/*
 * Adds a per-user flag, RequireAuthorizationForSendingPasswords, to Users and carries it through
 * the paths that read and write user rows. Up first adds the column and then rebuilds the
 * UsersDecrypted view so the view lists it. It then redefines UpdateUser to accept and store the
 * flag, and finally redefines GetUserById to return it from the view. The order matters: the view
 * cannot name a column that does not exist yet, and GetUserById selects the flag through the view,
 * so each step depends on the one before it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The version number 4486 places this migration among the others. FluentMigrator runs pending
    /// migrations in ascending version order and records each applied version, so Up does not run
    /// twice against the same database.
    /// </summary>
    [Migration(4486, "[Documentation > Passwords]  Add Global and Customer-Specific Setting to Require Authorization for Sending Passwords")]
    public class Migration4486 : FluentMigrator.Migration
    {
        /// <summary>
        /// Each Execute.Sql call runs in the order written. UsersDecrypted names its columns one by
        /// one rather than selecting U.*, so a new Users column stays invisible to every reader of
        /// the view until the view is rebuilt. That is why the view is recreated here. Both
        /// procedures are changed with ALTER PROCEDURE, so each must already exist. UpdateUser
        /// gains one parameter, while GetUserById keeps its two parameters and only gains an output
        /// column.
        /// </summary>
        public override void Up()
        {
            // The existence check lets Up run against a database that already has the column
            // without failing on a duplicate add. The column is NOT NULL with a default of false,
            // so SQL Server fills every existing user row with false. No user requires
            // authorization until the flag is set through UpdateUser.
            if (!Schema.Table("Users").Column("RequireAuthorizationForSendingPasswords").Exists())
            {
                // Add a new Column to Users
                Alter.Table("Users")
                    .AddColumn("RequireAuthorizationForSendingPasswords")
                    .AsBoolean()
                    .NotNullable()
                    .WithDefaultValue(false);
            }

            // Dropping the view when it exists and then creating it lets this batch work whether
            // or not the view is present. CREATE VIEW must be the first statement in its batch,
            // which is why it is wrapped in EXEC. Inside that string literal every quote is
            // doubled, so '' '' becomes ' '. FullName is therefore first name, a space and last
            // name: Ann and Lee give 'Ann Lee'. The LEFT OUTER JOIN keeps users whose OwnerID
            // matches no user and leaves their Owner* columns NULL. PackagesNumber is a correlated
            // COUNT, so a user with no packages gets 0 rather than NULL.
            Execute.Sql(
                @"
                IF OBJECT_ID('dbo.UsersDecrypted', 'V') IS NOT NULL
                    DROP VIEW dbo.UsersDecrypted;

                EXEC('
                CREATE VIEW dbo.UsersDecrypted
                AS
                SELECT 
                    U.UserID,
                    U.RoleID,
                    U.StatusID,
                    U.StatusChanged,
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
                    dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS AS FirstName,
                    dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS AS LastName,
                    dbo.NewFieldDecrypt(U.Email) COLLATE Latin1_General_CI_AS AS Email,
                    U.PeerRoleId,
                    U.PasswordChanged,
                    dbo.NewFieldDecrypt(U.CompanyName) COLLATE Latin1_General_CI_AS AS CompanyName, 
                    dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS + '' '' + dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS AS FullName,
                    dbo.NewFieldDecrypt(U.SecondaryEmail) COLLATE Latin1_General_CI_AS AS SecondaryEmail,
                    dbo.NewFieldDecrypt(U.Address) COLLATE Latin1_General_CI_AS AS Address,
                    dbo.NewFieldDecrypt(U.City) COLLATE Latin1_General_CI_AS AS City,
                    dbo.NewFieldDecrypt(U.State) COLLATE Latin1_General_CI_AS AS State, 
                    dbo.NewFieldDecrypt(U.Country) COLLATE Latin1_General_CI_AS AS Country,
                    dbo.NewFieldDecrypt(U.Zip) COLLATE Latin1_General_CI_AS AS Zip,
                    dbo.NewFieldDecrypt(U.PrimaryPhone) COLLATE Latin1_General_CI_AS AS PrimaryPhone,
                    dbo.NewFieldDecrypt(U.SecondaryPhone) COLLATE Latin1_General_CI_AS AS SecondaryPhone,
                    dbo.NewFieldDecrypt(U.Fax) COLLATE Latin1_General_CI_AS AS Fax,
                    U.HtmlMail,
                    U.AdditionalParams,
                    U.PeerAllLocations, 
                    U.OneTimePasswordState,
                    dbo.NewFieldDecrypt(U.TwoFactorToken) COLLATE Latin1_General_CI_AS AS TwoFactorToken,
                    U.FailedLoginUtc,
                    U.LoginLockedUtc,
                    U.Salt,
                    U.LastLoginDate,
                    U.TwoFactorProvider, 
                    U.ScreenConnectUserName,
                    U.ScreenConnectPassword,
                    U.PhotoFileId,
                    U.ThumbnailFileId,
                    UP.Username AS OwnerUsername,
                    dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS AS OwnerFirstName,
                    dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS AS OwnerLastName,
                    UP.RoleID AS OwnerRoleID,
                    dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS + '' '' + dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS AS OwnerFullName,
                    dbo.NewFieldDecrypt(UP.Email) COLLATE Latin1_General_CI_AS AS OwnerEmail,
                    UP.RoleID AS Expr1,
                    (SELECT COUNT(P.PackageID)
                     FROM dbo.Packages AS P
                     WHERE P.UserID = U.UserID) AS PackagesNumber,
                    U.EcommerceEnabled,
                    U.RequireExternalLogin,
                    U.NeedApproving,
                    dbo.NewFieldDecrypt(U.PAMIdentity) COLLATE Latin1_General_CI_AS AS PAMIdentity, 
                    dbo.NewFieldDecrypt(U.ConnectWiseCompanyId) COLLATE Latin1_General_CI_AS AS ConnectWiseCompanyId,
                    CAST(CASE WHEN U.AuthenticatorOtpSecret IS NULL THEN 0 ELSE 1 END AS bit) AS HasAuthenticatorOtpSecret,
                    U.RequireAuthorizationForSendingPasswords
                FROM dbo.Users AS U
                LEFT OUTER JOIN dbo.Users AS UP ON U.OwnerID = UP.UserID;
                ');
        ");

            // UpdateUser now takes the new flag as its last parameter, so every caller must pass
            // it or the call fails. The permission check runs before the transaction, so a refused
            // update never opens one. An owner of NULL or 0 keeps the existing owner. OpenCYNEDEXKey
            // must run before NewFieldEncrypt is used, and CloseCYNEDEXKey runs only on the success
            // path. Old photo and thumbnail file rows are deleted when the new id differs or is
            // NULL. A NULL old id skips the delete. The catch block rolls back, then re-raises the
            // original message with its line number appended, keeping severity and state.
            Execute.Sql(
                @"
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
                    @RequireExternalLogin bit,
	                @PAMIdentity NVARCHAR(255),
	                @ConnectWiseCompanyId NVARCHAR(255),
                    @RequireAuthorizationForSendingPasswords bit
                )
                AS
                BEGIN
                    IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
                    BEGIN
                        RAISERROR('You are not allowed to update this account', 16, 1);
                        RETURN;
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
                            RequireExternalLogin = @RequireExternalLogin,
                            PAMIdentity = dbo.NewFieldEncrypt(@PAMIdentity),
                            ConnectWiseCompanyId = dbo.NewFieldEncrypt(@ConnectWiseCompanyId),
                            RequireAuthorizationForSendingPasswords = @RequireAuthorizationForSendingPasswords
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
                END
            ");

            // The procedure opens the key before reading UsersDecrypted and closes it afterwards,
            // so the view's NewFieldDecrypt columns are evaluated while the key is open. A refusal
            // here is silent: when CanGetUserDetails returns anything other than 1, the result set
            // is empty, whereas UpdateUser raises an error. Even when details are allowed,
            // Password comes back as an empty string unless CanGetUserPassword returns 1.
            // HasAuthenticatorOtpSecret is only a bit computed in the view, so the secret itself
            // is never selected here. The new flag is the last column returned.
            Execute.Sql(
                @"
                ALTER PROCEDURE [dbo].[GetUserById]
                (
                    @ActorID int,
                    @UserID int
                )
                AS
                BEGIN
                    EXEC OpenCYNEDEXKey

                    SELECT
                        U.UserID,
                        U.RoleID,
                        U.StatusID,
                        U.StatusChanged,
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
                        CASE WHEN dbo.CanGetUserPassword(@ActorID, @UserID) = 1 THEN U.Password ELSE '' END AS Password,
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
                        U.ScreenConnectUserName,
                        U.ScreenConnectPassword,
                        U.PhotoFileId,
                        U.ThumbnailFileId,
                        U.RequireExternalLogin,
                        U.NeedApproving,
                        U.PAMIdentity,
                        U.ConnectWiseCompanyId,
                        U.HasAuthenticatorOtpSecret,
                        U.RequireAuthorizationForSendingPasswords
                    FROM UsersDecrypted AS U
                    WHERE U.UserID = @UserID
                      AND dbo.CanGetUserDetails(@ActorID, @UserID) = 1 

                    EXEC CloseCYNEDEXKey
                END
                ");
        }

        /// <summary>
        /// Down makes no changes, so migrating below 4486 leaves the column, the rebuilt view and
        /// both redefined procedures in place. If Up runs again, its existence check skips the
        /// column, and the view and both procedures are rebuilt.
        /// </summary>
        public override void Down()
        {
        }
    }
}
