/*
 * Lists the peers with overdue self-assessments for one recipient. OverdueCount is set separately
 * and is not computed from OverduePeers, which starts empty. The last-assessment and days-overdue
 * values arrive as preformatted strings.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class SkillsetSelfAssessmentOverdueReportLetter : StatementModel
    {
        public string RecipientFirstName { get; set; }

        public int OverdueCount { get; set; }

        public List<SkillsetSelfAssessmentOverduePeer> OverduePeers { get; set; } = new();
    }

    public class SkillsetSelfAssessmentOverduePeer
    {
        public string PeerFullName { get; set; }

        public string PeerEmail { get; set; }

        public string LastSelfAssessment { get; set; }

        public string DaysOverdue { get; set; }
    }
}
