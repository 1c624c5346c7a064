using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // AuthController's external-login binding.
    public partial interface IDataProvider
    {
        /// <summary>The Exchange account whose decrypted user principal name is the given one, else null.</summary>
        int? GetAccountIdByUserPrincipalName(string userPrincipalName);

        /// <summary>The peer user an organization account is linked to, else null.</summary>
        int? GetLinkedPeerIdByOrgUserAccountId(int accountId);

        /// <summary>The organization accounts (AccountID, ItemID) linked to a peer user; one table.</summary>
        DataSet GetLinkedOrgUserByPeerId(int peerId);

        /// <summary>How many users have this email and no external login bound yet.</summary>
        int GetUserCountByEmailWithoutExternalBinding(string email);
    }
}
