using System;

namespace TalleRex.EnterpriseServer.Base.SkillsetDefinitions
{
    /// <summary>
    /// The skills of one ConnectWise member of a user (TalleRex.EnterpriseServer.Code's SkillsetDefinitionsController groups the
    /// UserSkillAssignments rows by UserIdentifier into it).
    /// </summary>
    [Serializable]
    public class UserSkills
    {
        public string Identifier { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public UserSkillAssignment[] Skills { get; set; }
    }

    /// <summary>One skill of a member, at a level, set by hand or granted by a certification.</summary>
    [Serializable]
    public class UserSkillAssignment
    {
        public string UserIdentifier { get; set; }
        public int SkillsetDefinitionId { get; set; }
        public string SkillsetName { get; set; }
        public string SkillsetDescription { get; set; }
        public SkillLevel Level { get; set; }
        /// <summary>The description of the skill at this level (the definition's Beginner/Intermediate/Advanced/ExpertDescription).</summary>
        public string LevelDescription { get; set; }
        public SkillSource Source { get; set; }
        public int? CertificationId { get; set; }
        public string CertificationName { get; set; }
        public bool IsCertificateOverrided { get; set; }
    }

    /// <summary>A certification a member holds, with the skill levels it grants.</summary>
    [Serializable]
    public class UserCertificationAssignment
    {
        public string UserIdentifier { get; set; }
        public int CertificationId { get; set; }
        public string CertificationName { get; set; }
        public string CertificationCode { get; set; }
        public DateTime AssignedDate { get; set; }
        public CertificationSkillsetAssignment[] SkillsetAssignments { get; set; }
    }
}
