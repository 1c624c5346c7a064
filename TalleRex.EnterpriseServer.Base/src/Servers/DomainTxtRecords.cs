using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// The mail-authentication TXT records found for one domain (SPF, DKIM, DMARC, and the DKIM CNAMEs),
    /// with the state each of SPF, DKIM and DMARC is in.
    /// </summary>
    public class DomainTxtRecords
    {
        public List<string> SpfRecords { get; set; } = new List<string>();
        public List<string> DkimRecords { get; set; } = new List<string>();
        public List<string> DmarcRecords { get; set; } = new List<string>();
        public List<string> CnameDkimRecords { get; set; } = new List<string>();
        public MailAuthRecordState SpfState { get; set; }
        public MailAuthRecordState DkimState { get; set; }
        public MailAuthRecordState DmarcState { get; set; }
    }
}
