/*
 * Re-creates eight existing SQL Server stored procedures with their current bodies, running each
 * ALTER PROCEDURE after SET ANSI_NULLS ON and SET QUOTED_IDENTIFIER ON so that every procedure is
 * stored with both settings on. SQL Server records these two settings per procedure when it is
 * created or altered, and a procedure keeps them at run time whatever the caller's session uses.
 * Seven of the procedures read or write Exchange account rows and call OpenCYNEDEXKey before their
 * work and CloseCYNEDEXKey on their normal exit path. The eighth renames a support service level
 * and its quota. FluentMigrator runs Up once, when version 4773 is not yet recorded as applied.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
/// <summary>
/// The number 4773 places this migration after lower-numbered ones in FluentMigrator's ascending
/// run order and is the key written to its version table once Up succeeds. Each ALTER PROCEDURE in
/// the script sits right after a GO line because T-SQL requires it to begin its own batch. The SET
/// statements also end with GO so that they are in force for the session before the ALTERs run.
/// </summary>
[Migration(4773, "Repair QUOTED_IDENTIFIER OFF leaked from Migration4555 (broke mailbox creation on UpdateExchangeAccount). Re-ALTER the 8 affected Exchange/service modules under SET QUOTED_IDENTIFIER ON.")]
    public class Migration4773 : Migration
    {
        /// <summary>
        /// Lookups hash LOWER of the input, so 'ABC' and 'abc' match the same row; the input is not
        /// trimmed, so a trailing space gives a different hash and finds no row. AddExchangeAccount
        /// writes the trimmed, lower-cased PrimaryEmailAddress into both PrimaryEmailAddress and
        /// UserPrincipalName and hashes it into both hash columns. That is why the lookups, which
        /// test UserPrincipalNameHash or PrimaryEmailAddressHash, find a newly added account by its
        /// e-mail. SCOPE_IDENTITY returns the identity from this insert, not from an insert made by
        /// a trigger.
        /// </summary>
        public override void Up()
        {
            // In UpdateExchangeAccount, a @MailboxPlanId of -1 is stored as NULL, and a NULL
            // @ExcludeFromMailchimpSync keeps the column's current value; every other parameter,
            // NULL included, overwrites its column. Callers that omit @DisabledTicketNumber or
            // @DisabledReason therefore clear those columns. Devices whose current user is this
            // account are moved to @DeviceProfileOverride only when that id exists in
            // WinAgentSettings, but the account's DeviceProfileOverride column is set either way.
            // UpdateSupportServiceLevel reads the old name before updating, so renaming level
            // 'Gold' to 'Silver' turns quota 'ServiceLevel.Gold' into 'ServiceLevel.Silver' with
            // description 'Silver, users'.
            Execute.Sql(@"
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

-- ===== Migration4568 modules =====
ALTER PROCEDURE [dbo].GetSimpleExchangeAccount
(
	@UserPrincipalName nvarchar(300),
	@SkipContact bit,
	@SkipDeletedUser bit
)
AS
EXEC OpenCYNEDEXKey

DECLARE @upnHash varbinary(64)
SET @upnHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

SELECT
AccountID,
ItemID,
AccountType,
AccountName,
DisplayName,
TwoFactorProvider,
DeviceProfileOverride,
IsO365Account,
IsO365PasswordSynced,
O365WrongAccount
FROM
ExchangeAccountsDecrypted
WHERE
(@SkipContact = 0 or AccountType <> 2) AND -- 2 = Contact
(@SkipDeletedUser = 0 or AccountType <> 11) AND -- 11 = Deleted User
(UserPrincipalNameHash = @upnHash OR PrimaryEmailAddressHash = @upnHash)


EXEC CloseCYNEDEXKey
RETURN
GO


ALTER PROCEDURE [dbo].[GetFullExchangeAccountByAccountName]
(
	@UserPrincipalName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @upnHash varbinary(64)
SET @upnHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

SELECT
AccountID,
ItemID,
AccountType,
AccountName,
DisplayName,
PrimaryEmailAddress,
MailEnabledPublicFolder,
MailboxManagerActions,
SamAccountName,
MailboxPlanId,
SubscriberNumber,
UserPrincipalName,
ArchivingMailboxPlanID,
EnableArchiving,
LevelID,
IsVIP,
IsO365Account,
IsO365PasswordSynced,
O365WrongAccount,
AccountStatus,
TwoFactorProvider,
DeviceProfileOverride
FROM
ExchangeAccountsDecrypted
WHERE
UserPrincipalNameHash = @upnHash OR PrimaryEmailAddressHash = @upnHash

EXEC CloseCYNEDEXKey
RETURN
GO

ALTER PROCEDURE [dbo].[AddExchangeAccount]
(
	@AccountID int OUTPUT,
	@ItemID int,
	@AccountType int,
	@AccountName nvarchar(300),
	@DisplayName nvarchar(300),
	@PrimaryEmailAddress nvarchar(300),
	@MailEnabledPublicFolder bit,
	@MailboxManagerActions varchar(200),
	@SamAccountName nvarchar(100),
	@MailboxPlanID int,
	@SubscriberNumber nvarchar(32),
	@AlternateEmailAddress nvarchar(300),
    @TwoFactorProvider nvarchar(128),
    @DeviceProfileOverride int
)
AS
EXEC OpenCYNEDEXKey

INSERT INTO ExchangeAccounts
(
	ItemID,
	AccountType,
	AccountName,
	DisplayName,
	PrimaryEmailAddress,
	MailEnabledPublicFolder,
	MailboxManagerActions,
	SamAccountName,
	MailboxPlanId,
	SubscriberNumber,
	UserPrincipalName,
	AlternateEmailAddress,
	AccountNameHash,
    PrimaryEmailAddressHash,
    UserPrincipalNameHash,
    TwoFactorProvider,
    DeviceProfileOverride
)
VALUES
(
	@ItemID,
	@AccountType,
	dbo.NewFieldEncrypt(LOWER(@AccountName)),
	dbo.NewFieldEncrypt(@DisplayName),
	dbo.NewFieldEncrypt(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
	@MailEnabledPublicFolder,
	@MailboxManagerActions,
	dbo.NewFieldEncrypt(@SamAccountName),
	@MailboxPlanID,
	dbo.NewFieldEncrypt(@SubscriberNumber),
	dbo.NewFieldEncrypt(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
	dbo.NewFieldEncrypt(LTRIM(RTRIM(@AlternateEmailAddress))),
	dbo.CYNEDEXHash(LOWER(@AccountName)),
	dbo.CYNEDEXHash(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
	dbo.CYNEDEXHash(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
    @TwoFactorProvider,
    @DeviceProfileOverride
)

SET @AccountID = SCOPE_IDENTITY()

EXEC CloseCYNEDEXKey
RETURN

GO

ALTER PROCEDURE [dbo].[UpdateExchangeAccount]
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
    @DeviceProfileOverride int,
	@AutoRenewPassword bit,
	@SavePasswordToVault bit,
	@ExcludeFromUsersWithoutManagerReport bit,
	@DisabledTicketNumber nvarchar(120) = NULL,
	@DisabledReason nvarchar(MAX) = NULL
)
AS
EXEC OpenCYNEDEXKey

BEGIN TRAN
IF (@MailboxPlanId = -1)
BEGIN
	SET @MailboxPlanId = NULL
END

IF @DeviceProfileOverride IS NOT NULL AND EXISTS(SELECT TOP 1 1 FROM WinAgentSettings WHERE Id = @DeviceProfileOverride)
BEGIN
	UPDATE d SET SettingId=@DeviceProfileOverride
	FROM Device d
	JOIN deviceitemview div ON div.ID = d.ID
	WHERE div.CurrentUserId=@AccountID
END

UPDATE U set
	U.TwoFactorProvider=@TwoFactorProvider
FROM Users U
JOIN ExchangeAccounts A on a.PeerId = U.UserID
WHERE A.AccountID = @AccountID

UPDATE ExchangeAccounts SET
	AccountName = dbo.NewFieldEncrypt(LOWER(@AccountName)),
	DisplayName = dbo.NewFieldEncrypt(@DisplayName),
	PrimaryEmailAddress = dbo.NewFieldEncrypt(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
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
	AlternateEmailAddress = dbo.NewFieldEncrypt(LTRIM(RTRIM(@AlternateEmailAddress))),
	AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName)),
	PrimaryEmailAddressHash = dbo.CYNEDEXHash(LTRIM(RTRIM(LOWER(@PrimaryEmailAddress)))),
    TwoFactorProvider=@TwoFactorProvider,
	ExcludeFromMailchimpSync = case when @ExcludeFromMailchimpSync IS NULL THEN ExcludeFromMailchimpSync ELSE @ExcludeFromMailchimpSync END,
    DeviceProfileOverride=@DeviceProfileOverride,
	AutoRenewPassword = @AutoRenewPassword,
	SavePasswordToVault = @SavePasswordToVault,
	ExcludeFromUsersWithoutManagerReport = @ExcludeFromUsersWithoutManagerReport,
	DisabledTicketNumber = @DisabledTicketNumber,
	DisabledReason = @DisabledReason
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
GO


ALTER PROCEDURE [dbo].[GetExchangeAccountById]
(
	@Id int
)
AS
BEGIN
	exec dbo.OpenCYNEDEXKey;
	SELECT
		E.AccountID,
		E.ItemID,
		E.AccountType,
		E.AccountName,
		E.DisplayName,
		E.PrimaryEmailAddress,
		E.MailEnabledPublicFolder,
		E.MailboxManagerActions,
		E.SamAccountName,
		E.MailboxPlanId,
		E.SubscriberNumber,
		E.UserPrincipalName,
		E.ArchivingMailboxPlanID,
		E.EnableArchiving,
		E.LevelID,
		E.IsVIP,
		E.IsO365Account,
		E.IsO365PasswordSynced,
		E.O365WrongAccount,
		E.OrganizationLocationId,
		E.AccountStatus,
		E.ExcludedFromIUReport,
		E.AlternateEmailAddress,
		E.AzureObjectId,
		E.AutoRenewPassword,
		E.SavePasswordToVault,
		E.ExcludeFromUsersWithoutManagerReport,
		E.ExcludeFromMFACompliance,
		E.ExclusionReasonMFACompliance,
		E.ExclusionReasonMFAComplianceUpdatedBy,
		E.ExclusionReasonMFAComplianceUpdatedOn,
		E.ExcludeFromMFAEnforcement,
		E.IgnoreOversizedMailboxCondition
	FROM
		ExchangeAccountsDecrypted AS E
	WHERE
		E.AccountID = @Id;
	exec dbo.CloseCYNEDEXKey;
END
GO

-- ===== Migration4558 module =====
ALTER PROCEDURE [dbo].[UpdateSupportServiceLevel]
(
	@LevelID int,
	@LevelName nvarchar(100),
	@LevelDescription nvarchar(1000),
	@Color nvarchar(6),
	@ConnectWiseContactTypeName nvarchar(255),
	@ConnectWiseContactsSyncDisabled bit,
	@EnforceLicenseAssignment bit = 0
)
AS
BEGIN

	DECLARE @PrevQuotaName nvarchar(100), @PrevLevelName nvarchar(100)

	SELECT @PrevLevelName = LevelName FROM SupportServiceLevels WHERE LevelID = @LevelID

	SET @PrevQuotaName = N'ServiceLevel.' + @PrevLevelName

	UPDATE SupportServiceLevels
	SET LevelName = @LevelName,
		LevelDescription = @LevelDescription,
		Color = @Color,
		ConnectWiseContactTypeName = @ConnectWiseContactTypeName,
		ConnectWiseContactsSyncDisabled = @ConnectWiseContactsSyncDisabled,
		EnforceLicenseAssignment = @EnforceLicenseAssignment
	WHERE LevelID = @LevelID

	IF EXISTS (SELECT * FROM Quotas WHERE QuotaName = @PrevQuotaName)
	BEGIN
		DECLARE @QuotaID INT

		SELECT @QuotaID = QuotaID FROM Quotas WHERE QuotaName = @PrevQuotaName

		UPDATE Quotas
		SET QuotaName = N'ServiceLevel.' + @LevelName,
			QuotaDescription = @LevelName + ', users'
		WHERE QuotaID = @QuotaID
	END

END

RETURN
GO

-- ===== Migration4574 module =====
ALTER PROCEDURE [dbo].[GetFullExchangeAccountById]
(
	@Id int
)
AS
EXEC OpenCYNEDEXKey

SELECT
AccountID,
ItemID,
AccountType,
AccountName,
DisplayName,
PrimaryEmailAddress,
MailEnabledPublicFolder,
MailboxManagerActions,
SamAccountName,
MailboxPlanId,
SubscriberNumber,
UserPrincipalName,
ArchivingMailboxPlanID,
EnableArchiving,
LevelID,
IsVIP,
IsO365Account,
IsO365PasswordSynced,
O365WrongAccount,
AccountStatus,
MfaPassed
FROM
ExchangeAccountsDecrypted
WHERE
AccountID = @Id

EXEC CloseCYNEDEXKey
RETURN
GO

-- ===== Migration4578 module =====
ALTER PROCEDURE [dbo].[GetExchangeAccountByAzureObjectId]
(
	@AzureObjectId nvarchar(max)
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.IsO365Account,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving,
	E.AzureObjectId
FROM
	ExchangeAccountsDecrypted AS E
	LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
	LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	dbo.NewFieldDecrypt(E.AzureObjectId) = @AzureObjectId

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        /// <summary>
        /// Down is empty, so rolling back below 4773 removes only the version record. The eight
        /// procedures stay as Up altered them, and no earlier body or setting is restored.
        /// </summary>
        public override void Down()
        {
        }
    }
}
