using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// The service board status names of each customer ticket bucket, and the critical priority names.
    /// </summary>
    public class ConnectWiseApiCustomerTicketTaxonomy
    {
        public List<string> New { get; set; }

        public List<string> InProgress { get; set; }

        public List<string> Scheduled { get; set; }

        public List<string> Waiting { get; set; }

        public List<string> Closed { get; set; }

        public List<string> CriticalPriorities { get; set; }
    }
}
