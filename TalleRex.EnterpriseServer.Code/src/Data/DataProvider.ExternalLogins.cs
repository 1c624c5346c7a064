using System;
using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // AuthController's external-login binding. TalleRex.EnterpriseServer.DataBase's migrations hold no procedure of these names: they are
    // parameterized statements on ExchangeAccounts, its decrypted view, UsersDecrypted and UsersExternalLogins.
    public partial class DataProvider
    {
        public int? GetAccountIdByUserPrincipalName(string userPrincipalName)
        {
            object accountId = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
                "EXEC dbo.OpenCYNEDEXKey; " +
                "SELECT TOP 1 AccountID FROM dbo.ExchangeAccountsDecrypted WHERE UserPrincipalName = @UserPrincipalName ORDER BY AccountID; " +
                "EXEC dbo.CloseCYNEDEXKey;",
                new SqlParameter("@UserPrincipalName", (object)userPrincipalName ?? DBNull.Value));
            return accountId == null || accountId == DBNull.Value ? null : Convert.ToInt32(accountId);
        }

        public int? GetLinkedPeerIdByOrgUserAccountId(int accountId)
        {
            object peerId = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
                "SELECT PeerId FROM dbo.ExchangeAccounts WHERE AccountID = @AccountID",
                new SqlParameter("@AccountID", accountId));
            return peerId == null || peerId == DBNull.Value ? null : Convert.ToInt32(peerId);
        }

        public DataSet GetLinkedOrgUserByPeerId(int peerId)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text,
                "SELECT AccountID, ItemID FROM dbo.ExchangeAccounts WHERE PeerId = @PeerId",
                new SqlParameter("@PeerId", peerId));
        }

        public int GetUserCountByEmailWithoutExternalBinding(string email)
        {
            object count = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
                "EXEC dbo.OpenCYNEDEXKey; " +
                "SELECT COUNT(*) FROM dbo.UsersDecrypted U WHERE U.Email = @Email " +
                "AND NOT EXISTS (SELECT 1 FROM dbo.UsersExternalLogins L WHERE L.UserId = U.UserID); " +
                "EXEC dbo.CloseCYNEDEXKey;",
                new SqlParameter("@Email", (object)email ?? DBNull.Value));
            return count == null || count == DBNull.Value ? 0 : Convert.ToInt32(count);
        }
    }
}
