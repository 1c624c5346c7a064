/*
 * Carries one domain's id, owning package, name, DNS tooltip text and subdomain flag, with the
 * number and status of a linked ConnectWise ticket.
 */
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models;

public class ConnectWiseDomainExpirationInfo
{
	public int DomainId { get; set; }

	public int PackageId { get; set; }

	public string DomainName { get; set; }

	public string DnsToolTip { get; set; }

	public bool IsSubDomain { get; set; }

	public string ConnectWiseTicketNumber { get; set; }

	public string ConnectWiseTicketStatus { get; set; }
}
