/*
 * One organization's gathered data: its package owner, the organization, the customer-letter flag
 * and address, and its fetched quarantine messages.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.GlobalQuarantineReport.Models
{
    public class GlobalQuarantineReportData
    {
        public UserInfo PackageOwner { get; set; }

        public Organization Organization { get; set; }

        public bool SendReportToCustomer { get; set; }
        public string SendReportToCustomerEmail { get; set; }

        /// <summary>
        /// Starts as an empty list, but the task assigns null here when the fetch returns null.
        /// </summary>
        public List<ExchangeOnlineQuarantineMessage> QuarantineMessages { get; set; } = new();
    }
}
