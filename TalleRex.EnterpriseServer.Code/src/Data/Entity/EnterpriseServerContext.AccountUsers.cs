using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        /// <summary>Account managers with their e-mail (CheckInApprovalService.BulkAndOvertimeMails): the view AccountUsersDecrypted (TalleRex.EnterpriseServer.DataBase Migration5050).</summary>
        public DbSet<AccountUsersDecryptedEntity> AccountUsersDecrypted { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of the view AccountUsersDecrypted: an account with the panel user who manages it (the user linked to the
    /// manager account of the account's location). Email is the stored (encrypted) value; the view has no key.
    /// </summary>
    [Keyless]
    public class AccountUsersDecryptedEntity
    {
        public int AccountId { get; set; }
        public int UserId { get; set; }
        public string Email { get; set; }
        public string Language { get; set; }
    }
}
