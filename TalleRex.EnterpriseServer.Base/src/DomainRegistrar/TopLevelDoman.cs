/*
 * Two registrar records: a top-level domain policy with a long flag, an optional product id and a
 * soft-delete time, and a plan's name and quota value.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.DomainRegistrar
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
