namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	using FluentMigrator;

	/// <summary>
	/// [ScreenConnect] Remove “Show ScreenConnect icons in WebDav” checkbox
	/// This migration updates the 'GetFullExchangeAccountById' stored procedure to remove 
	/// 'ScreenConnectUserKey' column.
	/// </summary>
	[Migration(4574, "#13558: [ScreenConnect] Remove “Show ScreenConnect icons in WebDav” checkbox — control access via Device Remote Access tab")]
	public class Migration4574 : Migration
	{
		/// <summary>
		/// ALTER PROCEDURE requires the procedure to exist already. The column list is the full new
		/// result set, so callers that read ScreenConnectUserKey from this procedure no longer
		/// receive it.
		/// </summary>
		public override void Up()
		{
			// OpenCYNEDEXKey runs before the read from ExchangeAccountsDecrypted and CloseCYNEDEXKey
			// after it, so the select must stay between the two calls.
			this.Execute.Sql(@"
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

                ");
		}

		/// <summary>
		/// Down is empty, so the earlier procedure body is not restored.
		/// </summary>
		public override void Down()
		{
		}
	}
}
