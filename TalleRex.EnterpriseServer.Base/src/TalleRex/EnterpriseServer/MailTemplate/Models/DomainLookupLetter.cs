/*
 * Gives a DNS change mail the recipient, the changed domains, and a lookup from integer keys to
 * other users.
 */
using System.Collections.Generic;
using TalleRex.Providers.DomainLookup;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class DomainLookupLetter : StatementModel
	{
		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }

		[ForeachStatement(Variable = "Domain")]
		public IEnumerable<DomainDnsChanges> Domains { get; set; }

		public Dictionary<int, UserInfo> DomainUsers { get; set; }
	}
}
