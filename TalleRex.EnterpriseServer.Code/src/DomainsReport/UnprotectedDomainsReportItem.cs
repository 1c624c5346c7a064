/*
 * Holds one row of a domains report: the customer, space and domain it belongs to, the domain's MX
 * records beside an email security service's MX records, DKIM, SPF and DMARC DNS records with
 * their states, and connector, filtering and mail route data. Its only logic is the constructor's
 * defaults and one derived comparison, and callers set every other value.
 */
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Base.Servers;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.DomainsReport
{
	public class UnprotectedDomainsReportItem
	{
		/// <summary>
		/// The MX records start null and both flags false, while the four record lists start empty
		/// rather than null, so callers can add to them without creating them first.
		/// </summary>
		public UnprotectedDomainsReportItem()
		{
			DomainMXRecords= null;
			IsEmailSecurityServiceExist = false;
			EmailSecurityServiceMXRecords= null;
			IsEmailSecurityServiceEnabled = false;
			DomainTxtDkimRecords = new List<string>();
			DomainTxtSpfRecords = new List<string>();
			DomainTxtDmarcRecords = new List<string>();
			DomainCnameDkimRecords= new List<string>();
		}
		public string CustomerName { get; set; }
		public string SpaceName { get; set; }
		public string DomainName { get; set; }
		public ExternalFQDN DomainMXRecords { get; set; }
		public bool IsEmailSecurityServiceExist { get; set; }
		public ExternalFQDN EmailSecurityServiceMXRecords { get; set; }
		public bool IsEmailSecurityServiceEnabled { get; set; }
		/// <summary>
		/// Computed on each read with ExternalFQDN's == operator; unless that type overloads it,
		/// this is reference equality, so with both records left at their null defaults it returns
		/// true.
		/// </summary>
		public bool MxRecordsEqual { get { return DomainMXRecords == EmailSecurityServiceMXRecords; } }
		/// <summary>
		/// This and the other nullable flags keep null as a separate value from false.
		/// </summary>
		public bool? DomainDkimSignatureStatus { get; set; }
		public bool? O365MailConnector { get; set; }
		public bool? EnhancedFiltering { get; set; }
		public bool IsO365Domain { get; set; }
		public List<string> DomainTxtDkimRecords { get; set; }
		public List<string> DomainCnameDkimRecords { get; set; }
		public List<string> DomainTxtSpfRecords { get; set; }
		public List<string> DomainTxtDmarcRecords { get; set; }
		public MailAuthRecordState? DkimLiveState { get; set; }
		public MailAuthRecordState? SpfLiveState { get; set; }
		public MailAuthRecordState? DmarcLiveState { get; set; }
		public DomainDmarcRecordPolicyCompliance DomainDmarcRecordPolicyCompliance { get; set; }
		public int? ConnectWiseTicketNumber { get; set; }
		public string ConnectWiseTicketStatus { get; set; }
		public bool? DirectSendEnabled { get; set; }
		public bool? MXHostIPsInRejectList { get; set; }
		public bool? MXHostIPsInEnhancedFilters { get; set; }
		public int NumberOfConnectors { get; set; }
		public bool? EnhancedFilterMatch { get; set; }
		public string EmailRouteName { get; set; }
		public string[] EmailRouteDestinations { get; set; }
	}


}
