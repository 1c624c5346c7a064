/*
 * Deletes DeletedPeers rows whose peer still exists in Users. A row goes when its AccountId
 * matches such an ExchangeAccount, or when its decrypted Email equals that account's
 * UserPrincipalName.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4605, "[#12962] Clean up DeletedPeers records where AccountId or Email matches an active ExchangeAccount")]
    public class Migration4605 : Migration
    {
        public override void Up()
        {
            // The key stays open across both deletes because the second one decrypts dp.Email.
            // AccountId > 0 leaves unset ids out of the first pass.
            Execute.Sql(@"EXEC OpenCYNEDEXKey

-- Delete by AccountId match
DELETE dp
FROM [dbo].[DeletedPeers] dp
WHERE dp.AccountId > 0
AND EXISTS (
    SELECT 1 
    FROM [dbo].[ExchangeAccounts] ea 
    INNER JOIN [dbo].[Users] u ON ea.PeerId = u.UserID
    WHERE ea.AccountID = dp.AccountId
    AND ea.PeerId IS NOT NULL
);

-- Delete by Email match
DELETE dp
FROM [dbo].[DeletedPeers] dp
WHERE EXISTS (
    SELECT 1 
    FROM [dbo].[ExchangeAccountsDecrypted] ea 
    INNER JOIN [dbo].[Users] u ON ea.PeerId = u.UserID
    WHERE ea.PeerId IS NOT NULL
    AND ea.UserPrincipalName = dbo.CYNEDEXDecryptString(dp.Email)
);

EXEC CloseCYNEDEXKey");
        }

        public override void Down()
        {
        }
    }
}
