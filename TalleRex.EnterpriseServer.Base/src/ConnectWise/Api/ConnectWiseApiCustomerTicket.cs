/*
 * A ticket bundled with its notes, an escalation flag and its schedule entries; a second small
 * record pairs a company's numeric id with its string identifier.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiCustomerTicket
    {
        public ConnectWiseApiTicket Ticket { get; set; }

        /// <summary>
        /// Starts as an empty list, so it is never null unless a caller assigns null.
        /// </summary>
        public List<ConnectWiseApiTicketNote> Notes { get; set; } = [];

        public bool IsEscalated { get; set; }

        public List<ConnectWiseScheduleEntry> Schedules { get; set; } = [];
    }

    /// <summary>
    /// Holds both forms of company reference, since some models use the numeric id and others the
    /// identifier string.
    /// </summary>
    public class CustomerCwCompanyRef
    {
        public int CompanyId { get; set; }

        public string Identifier { get; set; }
    }
}
