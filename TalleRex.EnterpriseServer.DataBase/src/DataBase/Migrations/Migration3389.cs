/*
 * Drops and recreates the procedure that returns one Exchange account row by AccountID from
 * ExchangeAccountsDecrypted, reading it between OpenCYNEDEXKey and CloseCYNEDEXKey. The existence
 * check lets Up run whether or not the procedure is present, and an unknown ID gives an empty
 * result set.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3389, "#10884: [WebDav] Microsoft Login Error on Webdav")]
    public class Migration3389 : Migration
    {

        public override void Up()
        {
            Execute.Sql(@"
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
AccountStatus,
ScreenConnectAllowed
FROM
ExchangeAccountsDecrypted
WHERE
AccountID = @Id

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        public override void Down()
        {
        }
    }
}
