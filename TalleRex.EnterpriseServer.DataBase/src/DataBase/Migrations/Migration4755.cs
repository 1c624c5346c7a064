/*
 * Applies two SQL batches in order when version 4755 runs. The first sets IsPeer back to 0 on
 * Users rows that meet three conditions: an ExchangeAccounts row names them in PeerId, they hold
 * IsPeer 1, and their OwnerID is NULL or 0. Other columns, PeerRoleId included, stay as stored.
 * The second replaces UpdateUser so that the stored owner, not the incoming one, decides whether
 * peer status may be kept or set. Because migrations run in ascending version order, this reset
 * sees the rows after the 4752 batch has already marked every PeerId-linked user as a peer.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4755, "Fix Migration4752 false-positive IsPeer repair: ExchangeAccounts.PeerId != Users.IsPeer; harden SP guard to require OwnerID")]
    public class Migration4755 : Migration
    {
        /// <summary>
        /// In UpdateUser, a user owned by user 42 and stored as a peer with PeerRoleId 5 keeps
        /// IsPeer 1 and PeerRoleId 5 when called with IsPeer 0. An ownerless account stored with
        /// IsPeer 1 and called with IsPeer 0 passes neither check and is written with 0, so a flag
        /// set on it can still be cleared. Called with IsPeer 1 and PeerRoleID 5, the second check
        /// writes 0 and 0 instead. The two checks cannot both fire in one call, since the first
        /// needs a stored owner and the second needs none.
        /// </summary>
        public override void Up()
        {
            // Step 1: Fix Migration4752 over-reach.
            // Migration4752 set IsPeer=1 for every user linked through ExchangeAccounts.PeerId,
            // including ownerless system accounts. Reset IsPeer=0 for those linked users that
            // have no owner (OwnerID NULL/0).
            Execute.Sql(@"
                UPDATE U
                SET U.IsPeer = 0
                FROM Users U
                INNER JOIN ExchangeAccounts EA ON EA.PeerId = U.UserID
                WHERE U.IsPeer = 1
                  AND (U.OwnerID IS NULL OR U.OwnerID = 0);
            ");

            // Step 2: Harden UpdateUser SP peer guard.
            // The OldIsPeer=1 guard (added in Migration 4752) now only applies to accounts that
            // have an OwnerID, and ownerless system accounts (such as ServerAdmin) can never be
            // set as peers through UpdateUser.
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
                    DECLARE @OldIsPeer bit
                    DECLARE @OldPeerRoleID int
                    SELECT @OldPhotoFileId = PhotoFileId,
                        @OldThumbnailFileId = ThumbnailFileId,
                        @OldOwnerID = OwnerID,
                        @OldIsPeer = IsPeer,
                        @OldPeerRoleID = PeerRoleId
                    FROM Users
                    WHERE UserID = @UserID

                    IF @OwnerID IS NULL OR @OwnerID = 0 SET @OwnerID = @OldOwnerID

                    -- Protect peer status: never accidentally demote an existing peer to a regular user.
                    -- Guard only applies to accounts that have an OwnerID — real peer accounts must have
                    -- an owner. System accounts (OwnerID NULL/0) cannot be peers; excluding them prevents
                    -- a false-positive IsPeer from becoming permanent and unresettable.
                    IF @OldIsPeer = 1 AND @IsPeer = 0 AND @OldOwnerID IS NOT NULL AND @OldOwnerID != 0
                    BEGIN
                        SET @IsPeer = 1
                        SET @PeerRoleID = @OldPeerRoleID
                    END

                    -- Prevent system accounts (no OwnerID) from ever being promoted to a peer account.
                    -- A peer must belong to a customer; ownerless accounts such as ServerAdmin cannot be peers.
                    IF @IsPeer = 1 AND (@OldOwnerID IS NULL OR @OldOwnerID = 0)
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
        /// Down is empty, so rolling back keeps the cleared IsPeer values and leaves the UpdateUser
        /// definition from Up in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
