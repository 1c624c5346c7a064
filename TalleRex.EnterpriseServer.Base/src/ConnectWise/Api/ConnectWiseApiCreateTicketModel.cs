/*
 * Input for creating a ticket. The board, type, subtype, priority, status, item and owner are
 * given by name or identifier rather than by nested objects, and a nullable board id sits beside
 * the board name. Budget hours, contact id, due date, severity and impact are nullable so they can
 * be left unset.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiCreateTicketModel
    {
        public string CompanyIdentifier { get; set; }

        public string Summary { get; set; }

        public string InitialDescription { get; set; }

        public string BoardName { get; set; }

        /// <summary>
        /// Given alongside BoardName; both can be set at the same time.
        /// </summary>
        public int? BoardId { get; set; }

        public string TypeName { get; set; }

        public string SubTypeName { get; set; }

        public string PriorityName { get; set; }

        public double? BudgetHours { get; set; }

        public string OwnerIdentifier { get; set; }

        public int? ContactId { get; set; }

        public string ContactPhoneNumber { get; set; }

        public string ContactEmailAddress { get; set; }

        public string StatusName { get; set; }

        /// <summary>
        /// Nullable here, while ConnectWiseApiTicket.DueDate is not.
        /// </summary>
        public DateTimeOffset? DueDate { get; set; }

        public ConnectWiseApiTicketSeverity? Severity { get; set; }

        public ConnectWiseApiTicketImpact? Impact { get; set; }

        public string ItemName { get; set; }
    }
}
