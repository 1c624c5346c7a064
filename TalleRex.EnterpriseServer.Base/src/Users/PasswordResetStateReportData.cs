/*
 * Report payload that pairs one organization with its extended password reset state rows.
 */
using TalleRex.Providers.Base.HostedSolution;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class PasswordResetStateReportData
    {
        public Organization Organization { get; set; }
        public List<PasswordResetStateExtended> Items { get; set; }
    }
}
