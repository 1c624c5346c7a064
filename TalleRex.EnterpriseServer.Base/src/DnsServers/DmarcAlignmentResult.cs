using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// Whether a message passes DMARC: the SPF and DKIM results, their alignment with the header From domain under the
    /// record's modes ("r" or "s"), and the disposition the policy asks for.
    /// </summary>
    public class DmarcAlignmentResult
    {
        public string HeaderFromDomain { get; set; }
        public string MailFromDomain { get; set; }
        public string DkimDomain { get; set; }
        public string HeaderFromOrganizationalDomain { get; set; }
        public string MailFromOrganizationalDomain { get; set; }
        public string DkimOrganizationalDomain { get; set; }
        public bool UsedPublicSuffixList { get; set; }
        public string SpfResult { get; set; }
        public string DkimResult { get; set; }
        public bool DmarcRecordFound { get; set; }
        public string DmarcRecord { get; set; }
        public string DmarcFoundAt { get; set; }
        public string Policy { get; set; }
        public int Percent { get; set; }
        public string SpfAlignmentMode { get; set; }
        public string DkimAlignmentMode { get; set; }
        public bool SpfAligned { get; set; }
        public bool DkimAligned { get; set; }
        public bool DmarcPass { get; set; }
        public string Disposition { get; set; }
        public string Explanation { get; set; }
        public List<string> Notes { get; set; } = new List<string>();
    }
}
