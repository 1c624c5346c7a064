using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Certificates: a certificate of a user's documentation; its value is kept in the key vault.
    /// </summary>
    public partial class CertificatesEntity
    {
        [Key]
        public int ID { get; set; }
        public int UserId { get; set; }
        public bool IsPrivate { get; set; }
        public DateTime? Expires { get; set; }
        public DateTime? DeletedAt { get; set; }
        public string Description { get; set; }
    }
}
