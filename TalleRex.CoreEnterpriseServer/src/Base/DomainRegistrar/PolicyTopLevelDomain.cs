/*
 * A top-level domain policy row with a flag value, an optional deletion time and an optional
 * product link, plus a product summary with plan id, name and a 64-bit quota.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.DomainRegistrar
{
    public class PolicyTopLevelDoman
    {
        public int Id { get; set; }
        public long Flag { get; set; }
        public string Name { get; set; }
        public DateTime? DeletedAt { get; set; }
        public int? ProductId { get; set; }
    }

    public class TopLevelDomainProductInfo
    {
        public int PlanId { get; set; }
        public string Name { get; set; }
        public long QuotaValue { get; set; }
    }
}
