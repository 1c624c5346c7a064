using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The view CheckInApprovalService (TalleRex.EnterpriseServer.Code) reads an account's managers from: each account with the panel user linked
    /// (PeerId) to the manager account of the account's location, and that user's stored e-mail. No language is kept
    /// per user, so Language is NULL (the mail falls back to "en").
    /// </summary>
    [Migration(5050, "Check-in approvals: AccountUsersDecrypted, the managers of an account")]
    public class Migration5050 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF OBJECT_ID('dbo.AccountUsersDecrypted', 'V') IS NOT NULL
	DROP VIEW dbo.AccountUsersDecrypted;
EXEC('CREATE VIEW dbo.AccountUsersDecrypted
AS
SELECT
	E.AccountID AS AccountId,
	U.UserID AS UserId,
	U.Email,
	CAST(NULL AS nvarchar(10)) AS [Language]
FROM dbo.ExchangeAccounts AS E
INNER JOIN dbo.OrganizationLocations AS L ON L.ID = E.OrganizationLocationId
INNER JOIN dbo.ExchangeAccounts AS M ON M.AccountID = L.ManagerAccountId
INNER JOIN dbo.Users AS U ON U.UserID = M.PeerId')");
        }

        public override void Down()
        {
        }
    }
}
