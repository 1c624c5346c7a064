/*
 * Holds one peer's self-assessment tracking state: tracked and included flags, the last assessment
 * time, and overdue information.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.SkillsetDefinitions
{
    public class PeerSelfAssessmentStatus
    {
        public int PeerId { get; set; }

        public bool IsTracked { get; set; }

        public bool IsIncluded { get; set; }

        public DateTime? LastSelfAssessmentDateUtc { get; set; }

        public bool IsOverdue { get; set; }

        public int? DaysOverdue { get; set; }
    }
}
