using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Base.Users
{
    // The incident ticket priority names of the ConnectWise policy, by priority: TalleRex.EnterpriseServer.Base's
    // PublicGlobalConnectWisePolicy reads one priority at a
    // time, TalleRex.EnterpriseServer.Code's ConnectWisePolicy and BotController index the whole map by priority.
    public partial class UserSettings
    {
        private static readonly Dictionary<TicketPriority, string> TicketPriorityKeys = new Dictionary<TicketPriority, string>
        {
            { TicketPriority.Info, CONNECT_WISE_POLICY_TICKET_INCIDENT_PRIORITY_INFORMATIONAL },
            { TicketPriority.Low, CONNECT_WISE_POLICY_TICKET_INCIDENT_PRIORITY_LOW },
            { TicketPriority.Medium, CONNECT_WISE_POLICY_TICKET_INCIDENT_PRIORITY_MEDIUM },
            { TicketPriority.High, CONNECT_WISE_POLICY_TICKET_INCIDENT_PRIORITY_HIGH },
            { TicketPriority.Emergency, CONNECT_WISE_POLICY_TICKET_INCIDENT_PRIORITY_EMERGENCY }
        };

        /// <summary>
        /// The stored priority name for the priority, or null when the setting is missing.
        /// </summary>
        public string GetTicketPriority(TicketPriority priority)
        {
            return this[TicketPriorityKeys[priority]];
        }

        /// <summary>
        /// Every priority with its stored name; a missing setting gives null.
        /// </summary>
        public Dictionary<TicketPriority, string> GetTicketPriorities()
        {
            var result = new Dictionary<TicketPriority, string>();
            foreach (var pair in TicketPriorityKeys)
            {
                result[pair.Key] = this[pair.Value];
            }
            return result;
        }
    }
}
