using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Data
{
    /// <summary>
    /// The bot admin role of organization accounts (ExchangeAccounts' IsBotAdmin and IsBotDebugEnabled columns), as
    /// BotController sets and counts it.
    /// </summary>
    public static class DbContextFactoryBotExtensions
    {
        /// <summary>Stores both flags on the account of the organization; an account of another organization is left alone.</summary>
        public static void UpdateBotUserAdminRole(this IDbContextFactory factory, int itemId, int accountId, bool isAdmin, bool isBotDebugEnabled)
        {
            using var db = factory.Create();
            var account = db.ExchangeAccounts.FirstOrDefault(a => a.AccountID == accountId && a.ItemID == itemId);
            if (account == null) return;
            account.IsBotAdmin = isAdmin;
            account.IsBotDebugEnabled = isBotDebugEnabled;
            db.SaveChanges();
        }

        /// <summary>The number of the organization's accounts that are bot admins.</summary>
        public static int GetBotAdminCount(this IDbContextFactory factory, int itemId)
        {
            using var db = factory.Create();
            return db.ExchangeAccounts.Count(a => a.ItemID == itemId && a.IsBotAdmin == true);
        }
    }
}
