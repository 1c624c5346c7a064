using System;

namespace TalleRex.EnterpriseServer.Base.SkillsetDefinitions
{
    /// <summary>
    /// Represents an org-wide certification that may grant one or more skillset assignments.
    /// </summary>
    public class Certification
    {
        public int CertificationId { get; set; }

        public string Name { get; set; } = string.Empty;

        public string Code { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Nullable, so an unset minimum stays distinct from zero.
        /// </summary>
        public int? MinimumQuantity { get; set; }

        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public CertificationSkillsetAssignment[] SkillsetAssignments { get; set; } = Array.Empty<CertificationSkillsetAssignment>();
    }
}
