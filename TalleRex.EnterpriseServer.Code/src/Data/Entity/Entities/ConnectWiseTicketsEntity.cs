using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // A ConnectWise ticket raised for a device (DevicesReportTask) and the state ConnectWiseController
    // reads back into it.
    public class ConnectWiseTicketsEntity
    {
        // The ConnectWise ticket number is the key (TalleRex.EnterpriseServer.DataBase Migration4916), not a generated id.
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int TicketId { get; set; }
        public int DeviceId { get; set; }
        // The DevicesReportTask problem type as a number (1 to 3).
        public int Type { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public bool IsTicketClosed { get; set; }
        public string? Status { get; set; }
        // Not columns of the table; GetTicketStatusAndPriority (another version) reads them.
        [NotMapped]
        public string? ActualStatus { get; set; }
        [NotMapped]
        public string? ActualPriority { get; set; }
        [NotMapped]
        public DateTimeOffset? ModifiedDate { get; set; }
        [NotMapped]
        public bool ModificationRequired { get; set; }
    }
}
