using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Same cleanup as 4597, but matched by email: a DeletedPeers row is removed when its decrypted
    /// Email equals the UPN of an account whose peer still exists.
    /// </summary>
    [Migration(4602, "[#12962] Clean up DeletedPeers records where email matches an active ExchangeAccount with active PeerId")]

    public class Migration4602 : Migration
    {
        /// <summary>
        /// The CYNEDEX key must be open before CYNEDEXDecryptString and the decrypted view can be read,
        /// and it is closed afterwards.
        /// </summary>
        public override void Up()
        {
            Execute.Sql(@"EXEC OpenCYNEDEXKey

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
            throw new System.NotSupportedException();
        }
    }
}
