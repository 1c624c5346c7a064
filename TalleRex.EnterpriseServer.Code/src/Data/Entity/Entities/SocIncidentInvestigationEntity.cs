using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SocIncidentInvestigation: the investigation text written for one ConnectWise ticket of an organization
    /// (one row per ItemId and CwTicketId).
    /// </summary>
    public partial class SocIncidentInvestigationEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int CwTicketId { get; set; }
        public string Investigation { get; set; }
        public string WrittenBy { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        public DateTime UpdatedDateUtc { get; set; }
    }
}
