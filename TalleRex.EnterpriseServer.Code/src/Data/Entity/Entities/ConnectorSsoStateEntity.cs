using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorSsoState: A connection's single sign-on set-up and health as the last check read it.
    /// </summary>
    [Table("ConnectorSsoState")]
    public partial class ConnectorSsoStateEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ConnectionId { get; set; }
        public int Health { get; set; }
        public string Protocol { get; set; }
        public string DisplayName { get; set; }
        public string IdentityProviderEntityId { get; set; }
        public string SignInUrl { get; set; }
        public string CertificateSubject { get; set; }
        public string CertificateThumbprint { get; set; }
        public DateTime? CertificateExpiresAt { get; set; }
        public string AppliesTo { get; set; }
        public string BypassedBy { get; set; }
        public string Findings { get; set; }
        public DateTimeOffset? LastCheckedAt { get; set; }
        public string ErrorMessage { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
    }
}
