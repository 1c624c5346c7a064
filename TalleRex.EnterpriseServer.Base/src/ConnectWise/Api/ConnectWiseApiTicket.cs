/*
 * Ticket as read from the API: id, summary and description, resources, a due date, nullable
 * severity and budget, contact and company identifiers, a priority name, nested status, board,
 * type, subtype and item, entered and updated timestamps, and a closed flag.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTicket
    {
        public int Id { get; set; }

        public string Summary { get; set; }

        public string InitialDescription { get; set; }

        public List<string> Resources { get; set; }

        /// <summary>
        /// Not nullable, so a ticket without a due date holds default(DateTimeOffset) rather than
        /// null.
        /// </summary>
        public DateTimeOffset DueDate { get; set; }

        public ConnectWiseApiTicketSeverity? Severity { get; set; }

        public double? BudgetHours { get; set; }

        public string ContactEmailAddress { get; set; }

        public string CompanyIdentifier { get; set; }

        public string PriorityName { get; set; }

        /// <summary>
        /// Nested status object, while priority is held only by name.
        /// </summary>
        public ConnectWiseApiTicketStatus Status { get; set; }

        public ConnectWiseApiBoardInfo Board { get; set; }

        public ConnectWiseApiTicketType Type { get; set; }

        public ConnectWiseApiTicketSubType SubType { get; set; }

        public ConnectWiseApiTicketItem Item { get; set; }

        public DateTimeOffset? LastUpdated { get; set; }

        public DateTimeOffset? DateEntered { get; set; }

        /// <summary>
        /// A separate flag from Status; this model does not derive one from the other.
        /// </summary>
        public bool IsClosed { get; set; }
    }
}
