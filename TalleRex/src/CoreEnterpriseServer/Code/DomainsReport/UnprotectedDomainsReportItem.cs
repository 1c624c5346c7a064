/*
 * One row of a report on domains' mail protection: it holds a domain's owner, space and name, the
 * domain's MX records beside those of an email security service, the service's existence and
 * enabled flags, the email route name and destinations, and lists of the domain's DKIM, SPF and
 * DMARC TXT records.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.RegistrarOperations;
using TalleRex.CoreEnterpriseServer.Base.EmailSecurity;
using TalleRex.CoreEnterpriseServer.Base.ReportFile;
using TalleRex.CoreEnterpriseServer.Base.Reports;
using TalleRex.CoreEnterpriseServer.Code.Reports;
using TalleRex.CoreEnterpriseServer.Code.Utils;
using TalleRex.CoreEnterpriseServer.Code.Utils.Email;
using TalleRex.EnterpriseServer;
using Microsoft.Extensions.Configuration;
using static System.String;
using global::TalleRex.Core.Common.Web;
using TalleRex.CoreEnterpriseServer.Code.ExchangeOnline.Exchange;
using TalleRex.CoreEnterpriseServer.Base.ExchangeServer.Exchange;

namespace TalleRex.CoreEnterpriseServer.Code.DomainsReport
{
    public class UnprotectedDomainsReportItem
    {
        public string CustomerName { get; set; }
        public string SpaceName { get; set; }
        public string DomainName { get; set; }
        public ExternalFQDN DomainMXRecords { get; set; }
        public bool IsEmailSecurityServiceExist { get; set; }
        public ExternalFQDN EmailSecurityServiceMXRecords { get; set; }
        public bool IsEmailSecurityServiceEnabled { get; set; }
        public string EmailRouteName { get; set; }
        public string[] EmailRouteDestinations { get; set; }

        public List<string> DomainTxtDkimRecords { get; set; }

        public List<string> DomainTxtSpfRecords { get; set; }

        public List<string> DomainTxtDmarcRecords { get; set; }

        /// <summary>
        /// Uses the == operator of ExternalFQDN. Unless that type overloads it, this is a reference
        /// comparison.
        /// </summary>
        public bool MxRecordsEqual => DomainMXRecords == EmailSecurityServiceMXRecords;

        /// <summary>
        /// The TXT record lists start empty so callers can add to them directly. Both MX record
        /// sets start as null and both flags start false until the report fills them in.
        /// </summary>
        public UnprotectedDomainsReportItem()
        {
            DomainMXRecords = null;
            IsEmailSecurityServiceExist = false;
            EmailSecurityServiceMXRecords = null;
            IsEmailSecurityServiceEnabled = false;
            DomainTxtDkimRecords = new List<string>();
            DomainTxtSpfRecords = new List<string>();
            DomainTxtDmarcRecords = new List<string>();
        }
    }
}
