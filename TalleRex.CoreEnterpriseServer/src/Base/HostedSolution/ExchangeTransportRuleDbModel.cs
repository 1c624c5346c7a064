/*
 * Mirrors one stored transport rule: its row id, owning item id, identity GUID, name, priority,
 * enabled flag and a flag for the O365 kind.
 */
namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
    using System;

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
