namespace TalleRex.EnterpriseServer.Base.SkillsetDefinitions
{
    /// <summary>
    /// Represents a certification mapping into one skillset and the minimum skill level it grants.
    /// </summary>
    public class CertificationSkillsetAssignment
    {
        public int CertificationSkillsetAssignmentId { get; set; }

        public int CertificationId { get; set; }

        public int SkillsetDefinitionId { get; set; }

        public string SkillsetName { get; set; } = string.Empty;

        /// <summary>
        /// A new assignment grants Beginner until a level is set.
        /// </summary>
        public SkillLevel GrantedSkillLevel { get; set; } = SkillLevel.Beginner;
    }
}
