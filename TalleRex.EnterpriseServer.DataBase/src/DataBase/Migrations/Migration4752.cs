/*
 * Runs three SQL batches, in order, when version 4752 is applied. The first sets IsPeer to 1 on
 * every Users row that some ExchangeAccounts row names in PeerId and that still holds 0, leaving
 * PeerRoleId as stored. The second replaces UpdateUser so that a stored peer is never written back
 * with IsPeer 0. The third replaces GetPackageAvailableQuota, which works out how much of a
 * package's quota its child packages leave free. The batches share no variables and only act on
 * the same database, and both ALTER statements need the procedure and the function to exist
 * already.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// UpdateUser as defined here refuses the call with a severity 16 error when
    /// CanUpdateUserDetails returns 0, then does all its writes in one transaction. A LoginStatusID
    /// of 0 resets FailedLogins. An OwnerID of NULL or 0 keeps the stored owner. A stored IsPeer of
    /// 1 with an incoming 0 keeps IsPeer 1 and the stored PeerRoleId, while a change from 0 to 1 is
    /// written as passed. A replaced or cleared photo or thumbnail deletes its old Files row, so
    /// old PhotoFileId 7 with new 9 deletes file 7. An error caught in the TRY block rolls back and
    /// is raised again with its line number appended.
    /// </summary>
    [Migration(4752, "Peer account permissions: restore corrupted IsPeer data, protect IsPeer/PeerRoleId in UpdateUser SP, fix GetPackageAvailableQuota premature RETURN")]
    public class Migration4752 : Migration
    {
        /// <summary>
        /// GetPackageAvailableQuota returns -1 when GetPackageAllocatedQuota gives -1. Otherwise it
        /// subtracts three amounts taken by direct child packages: plan quotas of children with
        /// OverrideQuotas 0, PackageQuotas of children with OverrideQuotas 1, and add-ons with
        /// StatusID 1, each add-on value times its Quantity. An empty set gives NULL and counts as
        /// 0. For example, allocated 100, plan children at 10 and 20, an override child at 15 and
        /// one add-on of 5 with Quantity 2 give used 30 + 15 + 10 = 55, so 45 is available. For
        /// QuotaTypeID 4 each amount is the largest single value and add-on quantity is ignored, so
        /// the same data gives 100 - (20 + 15 + 5) = 60.
        /// </summary>
        public override void Up()
        {
            // Step 1: Repair peer status corrupted by the old UpdateUser bug.
            // This repair restores IsPeer=1 for any user that has a linked ExchangeAccount row
            // (PeerId) but is still marked as a regular user.
            Execute.Sql(@"
                UPDATE U
                SET U.IsPeer = 1
                FROM Users U
                INNER JOIN ExchangeAccounts EA ON EA.PeerId = U.UserID
                WHERE U.IsPeer = 0;
            ");

            // Step 2: Protect peer status in UpdateUser.
            // If the account is an existing peer (@OldIsPeer=1) and the caller passes @IsPeer=0,
            // the SP preserves the original IsPeer and PeerRoleId values. This prevents any caller
            // that passes the wrong @IsPeer value from demoting a peer.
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
                    -- Any code path that passes IsPeer=0 while the user is already a peer is a bug;
                    -- this guard prevents data corruption until the caller is fixed.
                    IF @OldIsPeer = 1 AND @IsPeer = 0
                    BEGIN
                        SET @IsPeer = 1
                        SET @PeerRoleID = @OldPeerRoleID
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

			// Step 3: Redefine GetPackageAvailableQuota.
			// An unlimited allocation (-1) returns -1; otherwise the result is the allocated quota
			// minus what child packages take through plans, overrides and add-ons.
			Execute.Sql(@"
				ALTER FUNCTION [dbo].[GetPackageAvailableQuota]
				(
					@PackageID int,
					@QuotaID int,
					@QuotaTypeID int
				)
				RETURNS int
				AS
				BEGIN
					DECLARE @Allocated int
					DECLARE @Used int
					DECLARE @Available int

					SET @Allocated = dbo.GetPackageAllocatedQuota(@PackageID, @QuotaID)

					IF @Allocated = -1
					BEGIN
						RETURN -1
					END

					DECLARE @UsedPlans int
					DECLARE @UsedOverrides int
					DECLARE @UsedAddons int

					SELECT @UsedPlans = CASE WHEN @QuotaTypeID = 4 THEN MAX(HPQ.QuotaValue) ELSE SUM(HPQ.QuotaValue) END
					FROM Packages AS P
					INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
					WHERE HPQ.QuotaID = @QuotaID
						AND P.ParentPackageID = @PackageID
						AND P.OverrideQuotas = 0

					SELECT @UsedOverrides = CASE WHEN @QuotaTypeID = 4 THEN MAX(PQ.QuotaValue) ELSE SUM(PQ.QuotaValue) END
					FROM Packages AS P
					INNER JOIN PackageQuotas AS PQ ON P.PackageID = PQ.PackageID AND PQ.QuotaID = @QuotaID
					WHERE P.ParentPackageID = @PackageID
						AND P.OverrideQuotas = 1

					SELECT @UsedAddons = CASE WHEN @QuotaTypeID = 4 THEN MAX(HPQ.QuotaValue) ELSE SUM(HPQ.QuotaValue * PA.Quantity) END
					FROM Packages AS P
					INNER JOIN PackageAddons AS PA ON P.PackageID = PA.PackageID
					INNER JOIN HostingPlanQuotas AS HPQ ON PA.PlanID = HPQ.PlanID
					WHERE P.ParentPackageID = @PackageID AND HPQ.QuotaID = @QuotaID AND PA.StatusID = 1

					SET @Used = isnull(@UsedPlans, 0) + isnull(@UsedOverrides, 0) + isnull(@UsedAddons, 0)

					SET @Available = @Allocated - isnull(@Used, 0)

					RETURN @Available
				END
			");
		}

		/// <summary>
		/// Down makes no changes, so rolling back past 4752 keeps the repaired IsPeer values and
		/// the UpdateUser and GetPackageAvailableQuota definitions that Up installed.
		/// </summary>
		public override void Down()
		{
		}
	}
}
