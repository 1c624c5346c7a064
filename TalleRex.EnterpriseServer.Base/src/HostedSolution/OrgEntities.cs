/*
 * Pairs an organization item's id and name with an array of IntKeyValue entries.
 */
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class OrgEntities
    {
        public int OrgItemId { get; set; }
        public string OrgItemName { get; set; }
        public IntKeyValue[] Entities { get; set; }
    }
}
