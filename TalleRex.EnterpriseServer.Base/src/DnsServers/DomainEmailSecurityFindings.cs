/*
 * Holds one domain's email-security audit result: SPF, DKIM and DMARC states, open tickets, and
 * routing findings that each carry their own open ticket ids. Every list starts empty, never null,
 * so callers can add to it directly.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Base.DnsServers;

public class DomainEmailSecurityFindings
{
	public string Domain { get; set; }
	public int OrgItemId { get; set; }
	public bool DomainFound { get; set; }
	/// <summary>
	/// Nullable, so a null state means none was assigned, which differs from every
	/// MailAuthRecordState value.
	/// </summary>
	public MailAuthRecordState? SpfState { get; set; }
	public MailAuthRecordState? DkimState { get; set; }
	public MailAuthRecordState? DmarcState { get; set; }

	public List<DomainEmailSecurityTicket> OpenTickets { get; set; } = new();

	public List<DomainRoutingFinding> RoutingFindings { get; set; } = new();

	public List<string> Notes { get; set; } = new();
}

public class DomainEmailSecurityTicket
{
	public ConnectWiseDomainEmailSecurityConfigType IssueType { get; set; }
	public int TicketId { get; set; }
	/// <summary>
	/// global:: makes the name resolve from the root namespace, so no nested System namespace in
	/// scope can capture it.
	/// </summary>
	public global::System.DateTime CreatedDate { get; set; }
}

public class DomainRoutingFinding : EmailRoutingBypassFinding
{
	public List<int> OpenTicketIds { get; set; } = new();
}
