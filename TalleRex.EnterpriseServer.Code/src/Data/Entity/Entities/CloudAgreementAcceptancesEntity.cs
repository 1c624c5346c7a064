using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of CloudAgreementAcceptances: an organization's acceptance of the Microsoft cloud agreement, keyed by
    /// the random id its link carries; DateAgreedUtc is when the tenant's agreement was signed.
    /// </summary>
    public partial class CloudAgreementAcceptancesEntity
    {
        [Key]
        public string Id { get; set; }
        public int OrganizationId { get; set; }
        public bool Accepted { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Ip { get; set; }
        public string AntiForgeryKey { get; set; }
        public string AgreementUrl { get; set; }
        public int QuantityOfAgreementDisplay { get; set; }
        public DateTime LastDispayTime { get; set; }
        public int PeriodOfDisplayingInSec { get; set; }
        public DateTime? DateAgreedUtc { get; set; }
        // TalleRex.EnterpriseServer.DataBase Migration4682: the enhanced attestation's id (UNIQUEIDENTIFIER NULL).
        public Guid? AttestationId { get; set; }
    }
}
