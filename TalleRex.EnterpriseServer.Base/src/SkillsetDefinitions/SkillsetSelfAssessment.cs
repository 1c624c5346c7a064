using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.SkillsetDefinitions
{
    /// <summary>
    /// What the self-assessment page shows a user (TalleRex.EnterpriseServer.Code's GetSelfAssessmentAsync): the definitions and certifications
    /// to choose from and, for a ConnectWise member, the current skills and certifications.
    /// </summary>
    [Serializable]
    public class SkillsetSelfAssessment
    {
        public List<SkillsetDefinitionLite> SkillsetDefinitions { get; set; }
        public List<Certification> Certifications { get; set; }
        public bool ProofUploadAvailable { get; set; }
        public bool IsConnectWiseMember { get; set; }
        public UserSkillAssignment[] CurrentSkills { get; set; }
        public List<int> CurrentCertificationIds { get; set; }
    }

    /// <summary>
    /// A user's request to change skills and certifications, which a peer approves or rejects; Status is
    /// "Pending" until then. Skills and CertificationIds are stored as JSON with the request.
    /// </summary>
    [Serializable]
    public class SkillsetUpdateRequest
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int PeerId { get; set; }
        public string PeerName { get; set; }
        public string PeerEmail { get; set; }
        public string Status { get; set; }
        public string DecisionComment { get; set; }
        public int? DecidedByPeerId { get; set; }
        public string DecidedByName { get; set; }
        public DateTime? DecisionDateUtc { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        public DateTime UpdatedDateUtc { get; set; }
        public List<SkillsetUpdateRequestSkill> Skills { get; set; } = new List<SkillsetUpdateRequestSkill>();
        public List<int> CertificationIds { get; set; } = new List<int>();
    }

    /// <summary>One requested skill; SkillLevel is a SkillLevel name, parsed when the request is approved.</summary>
    [Serializable]
    public class SkillsetUpdateRequestSkill
    {
        public int SkillsetDefinitionId { get; set; }
        public string SkillLevel { get; set; }
    }
}
