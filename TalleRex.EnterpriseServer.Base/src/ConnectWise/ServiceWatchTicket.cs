using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A ticket on the service watch list, with its age and whether it exceeds the limit.
    /// </summary>
    public class ServiceWatchTicket
    {
        public string TicketId { get; set; }
        public string Summary { get; set; }
        public string Priority { get; set; }
        public string Status { get; set; }
        public string Contact { get; set; }
        public string Company { get; set; }
        public string Board { get; set; }
        public string DateEntered { get; set; }
        public int? AgeDays { get; set; }
        public bool IsExceeded { get; set; }
    }
}
