using System;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        /// <summary>Account managers with their decrypted e-mail (CheckInApprovalService.3): no 018 table or view holds them, so refused.</summary>
        public IQueryable<AccountUsersDecryptedEntity> AccountUsersDecrypted =>
            throw new NotSupportedException("AccountUsersDecrypted: no table or view links accounts to their managing users in this generation.");
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>A managing user of an account as CheckInApprovalService.3 reads it (no table).</summary>
    public class AccountUsersDecryptedEntity
    {
        public int AccountId { get; set; }
        public int UserId { get; set; }
        public string Email { get; set; }
        public string Language { get; set; }
    }
}
