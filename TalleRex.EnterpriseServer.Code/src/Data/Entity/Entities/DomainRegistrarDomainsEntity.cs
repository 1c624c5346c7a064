using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DomainRegistrarDomains: a domain registered through a registrar (DomainRegistrarDataProvider),
    /// with the transfer code SecretsAtRestConverter clears.
    /// </summary>
    public partial class DomainRegistrarDomainsEntity
    {
        [Key]
        public int Id { get; set; }
        public int PackageId { get; set; }
        public string AuthCode { get; set; }
    }
}
