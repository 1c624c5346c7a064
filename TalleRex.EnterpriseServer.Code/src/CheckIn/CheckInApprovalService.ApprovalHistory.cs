using System.Linq;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService
{
    /// <summary>The account's display name, decrypted (GetApprovalHistoryItems' employee name); null without an account.</summary>
    private static string GetAccountDisplayName(EnterpriseServerContext db, int? accountId) =>
        accountId == null ? null : db.OpenCryptoKey(() => db.ExchangeAccounts.Where(a => a.AccountID == accountId)
            .Select(a => EnterpriseServerContext.CYNEDEXDecryptString(a.DisplayName)).FirstOrDefault());
}
