using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Domains: a domain and the package it is in.
    /// </summary>
    public partial class DomainsEntity
    {
        [Key]
        public int DomainID { get; set; }
        public int PackageID { get; set; }
    }
}
