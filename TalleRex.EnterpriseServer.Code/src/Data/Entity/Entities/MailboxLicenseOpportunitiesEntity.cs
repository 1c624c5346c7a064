using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of MailboxLicenseOpportunities (TalleRex.EnterpriseServer.DataBase migration 4805): the CRM opportunity opened for a mailbox that needs a licence.
    /// </summary>
    public partial class MailboxLicenseOpportunitiesEntity
    {
        [Key]
        public int Id { get; set; }
        public int AccountId { get; set; }
        public int OpportunityId { get; set; }
        public int OrgItemId { get; set; }
    }
}
