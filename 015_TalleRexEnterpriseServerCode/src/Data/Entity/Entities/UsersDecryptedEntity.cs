using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // A row of the UsersDecrypted view (018 Migration3363: Users with the encrypted columns decrypted),
    // with the columns ConnectWiseController reads (CW3).
    public class UsersDecryptedEntity
    {
        [Key]
        public int UserID { get; set; }
        public string ConnectWiseCompanyId { get; set; }
    }
}
