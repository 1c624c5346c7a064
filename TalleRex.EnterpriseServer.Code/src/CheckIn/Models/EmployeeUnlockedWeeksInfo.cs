/*
 * Carries one organization user together with that user's unlocked weeks, and holds data only.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Code.CheckIn.Models
{
    public class EmployeeUnlockedWeeksInfo
    {
        public TalleRex.Providers.Base.HostedSolution.OrganizationUser Employee { get; set; }
        /// <summary>
        /// Null until a caller assigns a list.
        /// </summary>
        public List<UnlockedWeekInfo> UnlockedWeeks { get; set; }
    }
}
