using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceDiagnosisTickets: the help-desk ticket an automatic diagnosis of a device opened, the
    /// analyses appended to it, and the ticket's last known state.
    /// </summary>
    [Table("DeviceDiagnosisTickets")]
    public partial class DeviceDiagnosisTicketsEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int TicketId { get; set; }
        public int DeviceId { get; set; }
        public int? OrgItemId { get; set; }
        public string Summary { get; set; }
        public int FirstAnalysisId { get; set; }
        public int LastAnalysisId { get; set; }
        public DateTime CreatedUtc { get; set; }
        public DateTime? LastAppendedUtc { get; set; }
        public bool IsTicketClosed { get; set; }
        public DateTime? ClosedUtc { get; set; }
        public string LastStatusName { get; set; }
        public DateTime? LastStatusCheckedUtc { get; set; }
        public int? ReportDocumentId { get; set; }
        public int? BundleDocumentId { get; set; }
        public string AttachmentOutcome { get; set; }
    }
}
