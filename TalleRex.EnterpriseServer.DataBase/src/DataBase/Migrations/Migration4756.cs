/*
 * Replaces UpdateUser again, with no data repair, so that whether an account may be or stay a peer
 * depends on the RoleID of its stored owner. The procedure reads that owner's row from Users only
 * when the stored OwnerID is neither NULL nor 0. If it is, or if no such row exists, the owner
 * role stays NULL and is compared as 0. Rows that already hold IsPeer 1 under an owner whose
 * RoleID is not 3 are left as stored until UpdateUser next writes them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Both peer checks now compare the owner's RoleID with 3 and no longer test OwnerID itself.
    /// The first keeps IsPeer 1 and the stored PeerRoleId when a stored peer is called with IsPeer
    /// 0 and the owner role is 3. The second clears IsPeer and sets PeerRoleId to 0 whenever the
    /// result so far is IsPeer 1 and the owner role is anything else. When the first fires the
    /// second cannot, since the first needs role 3. The remaining steps match those in
    /// Migration4755.
    /// </summary>
    [Migration(4756, "Harden UpdateUser IsPeer guards: block Reseller accounts from being set as peers by checking owner role")]
    public class Migration4756 : Migration
    {
        /// <summary>
        /// In UpdateUser, an account whose stored owner 12 has RoleID 1 and that is called with
        /// IsPeer 1 and PeerRoleID 5 is written with IsPeer 0 and PeerRoleId 0. If the same account
        /// is stored as a peer and called with IsPeer 0, nothing protects it and it is written as
        /// 0. An account owned by a RoleID 3 user and stored as a peer with PeerRoleId 5 keeps 1
        /// and 5 when called with IsPeer 0, and it can be promoted when called with 1. The role
        /// comes from the stored owner, so a new OwnerID passed in the same call only counts from
        /// the next call.
        /// </summary>
        public override void Up()
        {
            // Harden UpdateUser SP peer guard to use owner's RoleID instead of OwnerID != 0.
            // The previous guard (Migration 4755) prevented ServerAdmin from becoming a peer but
            // still allowed Resellers (who have OwnerID = ServerAdmin_UserID) to be set as peers.
            // Fix: check the owner's RoleID directly — a valid peer account must be owned by a
            // Customer account (RoleID = 3 / UserRole.User). ServerAdmin has no OwnerID (NULL);
            // Resellers are owned by an Administrator (RoleID = 1). Neither can be a peer.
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
                    DECLARE @OwnerRoleID int
                    SELECT @OldPhotoFileId = PhotoFileId,
                        @OldThumbnailFileId = ThumbnailFileId,
                        @OldOwnerID = OwnerID,
                        @OldIsPeer = IsPeer,
                        @OldPeerRoleID = PeerRoleId
                    FROM Users
                    WHERE UserID = @UserID

                    IF @OwnerID IS NULL OR @OwnerID = 0 SET @OwnerID = @OldOwnerID

                    -- Resolve the role of this account's owner. A valid peer account must be owned by
                    -- a Customer (RoleID = 3 / UserRole.User). ServerAdmin has no owner (NULL); Resellers
                    -- are owned by an Administrator (RoleID = 1) — neither can be a peer.
                    IF @OldOwnerID IS NOT NULL AND @OldOwnerID != 0
                        SELECT @OwnerRoleID = RoleID FROM Users WHERE UserID = @OldOwnerID

                    -- Protect peer status: never accidentally demote a legitimate peer to a regular user.
                    -- Only applies when the owner is a Customer — the only valid peer-account owner.
                    IF @OldIsPeer = 1 AND @IsPeer = 0 AND ISNULL(@OwnerRoleID, 0) = 3
                    BEGIN
                        SET @IsPeer = 1
                        SET @PeerRoleID = @OldPeerRoleID
                    END

                    -- Prevent promotion to peer for any account not owned by a Customer.
                    -- Covers ServerAdmin (no owner) and Resellers (owner is an Administrator, RoleID = 1).
                    IF @IsPeer = 1 AND ISNULL(@OwnerRoleID, 0) != 3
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
        /// Down is empty, so rolling back leaves this UpdateUser definition in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
