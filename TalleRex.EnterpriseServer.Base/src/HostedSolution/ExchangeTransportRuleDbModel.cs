/*
 * One stored Exchange transport rule row: its id, owning ItemID, identity Guid, name, priority,
 * enabled state and an IsO365 flag.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class ExchangeTransportRuleDbModel
    {
        public int Id { get; set; }
        public int ItemID { get; set; }
        public Guid IdentityGuid { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
        public bool Enabled { get; set; }
        public bool IsO365 { get; set; }
    }
}
