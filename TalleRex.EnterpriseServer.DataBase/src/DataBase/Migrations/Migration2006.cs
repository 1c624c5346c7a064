/*
 * Migration 2006 prepares external login data in one script. It renames the ExternalLogin
 * settings, creates ExchangeAccountsExternalLogins if it is missing, and recreates two stored
 * procedures that read Exchange accounts from ExchangeAccountsDecrypted. Each procedure is dropped
 * first when present, so the CREATE can run again, and each opens the key before its SELECT and
 * closes it afterward.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2006, "WebDav external login")]
    public class Migration2006 : Migration
    {
        /// <summary>
        /// The renames also filter on SettingsName, so a ClientId under any other settings name
        /// stays as it is. The new table's key (AccountId, Type) allows one identity per account
        /// and login type, and its rows are deleted along with their ExchangeAccounts row. The
        /// foreign key on UsersExternalLogins sits inside the same IF, so it is added only when the
        /// table is created and not again on a rerun. GetExchangeAccountById returns four more
        /// columns than GetFullExchangeAccountById, among them AzureObjectId.
        /// </summary>
        public override void Up()
        {
			// Generic ExternalLogin property names get an Ms prefix. Migration 2007 then splits
			// these settings by Portal and Webdav, so this order matters.
			this.Execute.Sql(@"
UPDATE UserSettings SET PropertyName='MsClientId' WHERE PropertyName='ClientId' AND SettingsName='ExternalLogin';
UPDATE UserSettings SET PropertyName='MsPortalRedirectUrl' WHERE PropertyName='RedirectUrl' AND SettingsName='ExternalLogin';
UPDATE UserSettings SET PropertyName='MsClientSecret' WHERE PropertyName='ClientSecret' AND SettingsName='ExternalLogin';
GO
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'ExchangeAccountsExternalLogins')
BEGIN
	CREATE TABLE [dbo].[ExchangeAccountsExternalLogins](
		[AccountId] int NOT NULL,
		[Type] int NOT NULL,
		[Identity] nvarchar(256) NOT NULL,
		PRIMARY KEY (AccountId, Type),
		FOREIGN KEY (AccountId) REFERENCES ExchangeAccounts(AccountID) ON DELETE CASCADE
	)
	ALTER TABLE UsersExternalLogins ADD FOREIGN KEY (UserId) REFERENCES Users(UserID) ON DELETE CASCADE
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountById')
DROP PROCEDURE GetExchangeAccountById
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountById]	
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
		E.AzureObjectId
	FROM
		ExchangeAccountsDecrypted AS E
	WHERE	
		E.AccountID = @Id;
	exec dbo.CloseCYNEDEXKey;
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'GetFullExchangeAccountById')
DROP PROCEDURE GetFullExchangeAccountById
GO
CREATE PROCEDURE [dbo].[GetFullExchangeAccountById] 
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
AccountStatus
FROM
ExchangeAccountsDecrypted
WHERE
AccountID = @Id

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        /// <summary>
        /// Down is empty, so the table, the foreign key and both procedures stay after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
