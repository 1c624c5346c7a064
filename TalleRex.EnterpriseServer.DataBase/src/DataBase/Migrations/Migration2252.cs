/*
 * Replaces UpdateExchangeAccount so that it also stores DeviceProfileOverride. When that value is
 * non-null, the procedure first moves every device whose current user is the account to that
 * setting. Both updates run in one transaction, between OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using FluentMigrator;

    [Migration(2252, "#655 default device profiles improvement")]
    public class Migration2252 : Migration
    {
        public override void Up()
        {
            // A @MailboxPlanId of -1 is stored as NULL. The account name and primary address are
            // lowercased before they are encrypted and hashed, so hash lookups ignore case. A NULL
            // @ExcludeFromMailchimpSync keeps the stored value, but a NULL @DeviceProfileOverride
            // skips the device update and still writes NULL to the column. @@ERROR is read right
            // after the account update; a nonzero value rolls back both updates and returns -1.
            Execute.Sql(@"ALTER PROCEDURE [dbo].[UpdateExchangeAccount] 
(
	@AccountID int,
	@AccountName nvarchar(300),
	@DisplayName nvarchar(300),
	@PrimaryEmailAddress nvarchar(300),
	@AccountType int,
	@SamAccountName nvarchar(100),
	@MailEnabledPublicFolder bit,
	@MailboxManagerActions varchar(200),
	@MailboxPlanId int,
	@ArchivingMailboxPlanId int,
	@SubscriberNumber varchar(32),
	@EnableArchiving bit,
	@AccountStatus int,
	@ExcludedFromIUReport bit,
	@AlternateEmailAddress nvarchar(300),
    @TwoFactorProvider nvarchar(128),
	@ExcludeFromMailchimpSync bit,
    @ScreenConnectAllowed bit,
    @DeviceProfileOverride int
)
AS
EXEC OpenCYNEDEXKey

BEGIN TRAN	
IF (@MailboxPlanId = -1) 
BEGIN
	SET @MailboxPlanId = NULL
END

IF @DeviceProfileOverride IS NOT NULL 
BEGIN
    UPDATE d SET SettingId=@DeviceProfileOverride
    FROM Device d
    JOIN deviceitemview div ON div.ID = d.ID
    WHERE div.CurrentUserId=@AccountID
END

UPDATE ExchangeAccounts SET
	AccountName = dbo.NewFieldEncrypt(LOWER(@AccountName)),
	DisplayName = dbo.NewFieldEncrypt(@DisplayName),
	PrimaryEmailAddress = dbo.NewFieldEncrypt(LOWER(@PrimaryEmailAddress)),
	MailEnabledPublicFolder = @MailEnabledPublicFolder,
	MailboxManagerActions = @MailboxManagerActions,	
	AccountType =@AccountType,
	SamAccountName = dbo.NewFieldEncrypt(@SamAccountName),
	MailboxPlanId = @MailboxPlanId,
	SubscriberNumber = dbo.NewFieldEncrypt(@SubscriberNumber),
	ArchivingMailboxPlanID = @ArchivingMailboxPlanId,
	EnableArchiving = @EnableArchiving,
	AccountStatus = @AccountStatus,
	ExcludedFromIUReport = @ExcludedFromIUReport,
	AlternateEmailAddress = dbo.NewFieldEncrypt(@AlternateEmailAddress),
	AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName)),
	PrimaryEmailAddressHash = dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress)),
    TwoFactorProvider=@TwoFactorProvider,
	ExcludeFromMailchimpSync = case when @ExcludeFromMailchimpSync IS NULL THEN ExcludeFromMailchimpSync ELSE @ExcludeFromMailchimpSync END,
    ScreenConnectAllowed=@ScreenConnectAllowed,
    DeviceProfileOverride=@DeviceProfileOverride
WHERE
	AccountID = @AccountID

IF (@@ERROR <> 0 )
	BEGIN
		ROLLBACK TRANSACTION
		RETURN -1
	END
COMMIT TRAN

EXEC CloseCYNEDEXKey
RETURN
GO");
        }

        public override void Down()
        {
        }
    }
}
