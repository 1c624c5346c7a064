using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseRiskDetectionTickets (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class ConnectWiseRiskDetectionTicketsEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int TicketId { get; set; }
        // TalleRex.EnterpriseServer.DataBase Migration4704 renamed the UserId column to AzureObjectId.
        public string AzureObjectId { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public bool Closed { get; set; }
        public int RiskDetectionType { get; set; }
        public bool UserIsRisky { get; set; }
        public string TicketPriority { get; set; }
    }
}
