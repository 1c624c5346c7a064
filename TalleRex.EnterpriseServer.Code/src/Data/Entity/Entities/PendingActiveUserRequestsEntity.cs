using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PendingActiveUserRequests (Migrations 4652, 4808, 4891): a create, update or disable request for an
    /// organization's user, its JSON payload and its approval state.
    /// </summary>
    public partial class PendingActiveUserRequestsEntity
    {
        [Key]
        public int Id { get; set; }
        public int Type { get; set; }
        public int OrganizationId { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public int Source { get; set; }
        public string Payload { get; set; }
        public int SubmittedByUserId { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public int Status { get; set; }
        public DateTimeOffset? ProcessedDate { get; set; }
        public int? ProcessedByUserId { get; set; }
        public DateTimeOffset? ActivationDate { get; set; }
        public DateTimeOffset? ScheduledDisableDate { get; set; }
        public string RejectionReason { get; set; }
    }
}
