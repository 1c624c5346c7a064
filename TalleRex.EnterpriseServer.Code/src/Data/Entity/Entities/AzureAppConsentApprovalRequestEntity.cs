using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureAppConsentApprovalRequest (Migrations 4815, 5040): a customer's pending or decided admin-consent request for an application.
    /// </summary>
    public partial class AzureAppConsentApprovalRequestEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public int? ApplicationId { get; set; }
        public string RequestingUser { get; set; }
        public string RequestedPermissions { get; set; }
        public byte Status { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        public DateTime UpdatedDateUtc { get; set; }
        public DateTime? LastReminderSentUtc { get; set; }
        public int ReminderCount { get; set; }
        public int? DecidedByUserId { get; set; }
        public DateTime? DecidedDateUtc { get; set; }
        public string DecisionComment { get; set; }
        public int? CwTicketId { get; set; }
        public DateTime? CwTicketCreatedUtc { get; set; }
    }
}
