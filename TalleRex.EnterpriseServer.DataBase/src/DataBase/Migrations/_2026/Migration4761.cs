/*
 * Replaces the body of the UpdateUser stored procedure when FluentMigrator applies this migration.
 * The new body rejects callers for whom dbo.CanUpdateUserDetails returns 0. Otherwise, inside one
 * transaction, it reads the row's current owner, role, peer and photo values. It then adjusts the
 * requested peer settings, writes every column, encrypting the personal fields through
 * dbo.NewFieldEncrypt between OpenCYNEDEXKey and CloseCYNEDEXKey, and deletes Files rows that the
 * new photo or thumbnail ids no longer reference. Any error rolls the transaction back and is
 * raised again with its line number appended.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    /// <summary>
    /// FluentMigrator orders migrations by this number and records it once applied, so Up runs only
    /// on databases that have not yet reached version 4761.
    /// </summary>
    [Migration(4761, "Fix UpdateUser IsPeer guard: allow Admin- and Reseller-owned peers; block only root accounts (ServerAdmin and root Resellers)")]
    public class Migration4761 : Migration
    {
        public override void Up()
        {
            // The root test uses the stored row, not the new @RoleID. Example: the stored row has
            // OwnerID 5, RoleID 3, IsPeer 1, and the caller sends IsPeer 0. The account is not
            // root, so IsPeer stays 1 and the old PeerRoleId is kept. A stored row with no owner,
            // or with RoleID 2 and IsPeer 0, counts as root: a requested IsPeer 1 becomes 0 with
            // PeerRoleId 0. If @UserID matches no row, the old values stay NULL, so the account is
            // treated as root and the UPDATE touches nothing.
            Execute.Sql(@"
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
            @RequireAuthorizationForSendingPasswords bit,
            @UseDocNotesInAI bit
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
                DECLARE @OldIsPeer bit
                DECLARE @OldPeerRoleID int
                DECLARE @OldRoleID int
                SELECT @OldPhotoFileId = PhotoFileId,
                    @OldThumbnailFileId = ThumbnailFileId,
                    @OldOwnerID = OwnerID,
                    @OldIsPeer = IsPeer,
                    @OldPeerRoleID = PeerRoleId,
                    @OldRoleID = RoleID
                FROM Users
                WHERE UserID = @UserID

                IF @OwnerID IS NULL OR @OwnerID = 0 SET @OwnerID = @OldOwnerID

                -- The prime account is a 'root account' iff it has no owner (ServerAdmin)
                -- OR it is itself a root Reseller (RoleID = 2 AND not currently a peer).
                -- A peer-of-a-Reseller has RoleID = 2 AND IsPeer = 1, so it passes.
                DECLARE @PrimeIsRootAccount bit = 0
                IF (@OldOwnerID IS NULL OR @OldOwnerID = 0)
                   OR (@OldRoleID = 2 AND @OldIsPeer = 0)
                    SET @PrimeIsRootAccount = 1

                -- Demotion guard: protect existing peer status unless the prime is a root account.
                IF @OldIsPeer = 1 AND @IsPeer = 0 AND @PrimeIsRootAccount = 0
                BEGIN
                    SET @IsPeer = 1
                    SET @PeerRoleID = @OldPeerRoleID
                END

                -- Promotion guard: never promote a root account to a peer.
                IF @IsPeer = 1 AND @PrimeIsRootAccount = 1
                BEGIN
                    SET @IsPeer = 0
                    SET @PeerRoleID = 0
                END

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
                    RequireAuthorizationForSendingPasswords = @RequireAuthorizationForSendingPasswords,
                    UseDocNotesInAI = @UseDocNotesInAI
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
        }

        /// <summary>
        /// Down does nothing, so migrating below 4761 leaves this version of UpdateUser in the
        /// database.
        /// </summary>
        public override void Down()
        {
        }
    }
}
