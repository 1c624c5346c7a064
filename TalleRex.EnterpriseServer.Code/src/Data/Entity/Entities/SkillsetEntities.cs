using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// The skills catalogue of a reseller (UserID) and what each peer is rated in it: the tables of TalleRex.EnterpriseServer.DataBase's
    /// migrations 4442, 4547, 4611 and 4740, with the columns SkillsetDefinitionsController reads and
    /// writes where no migration here creates the table (SkillsetDefinitions, UserSkillAssignments,
    /// CertificationSkillsetAssignments).
    /// </summary>
    [Table("SkillsetDefinitions")]
    public class SkillsetDefinitionsEntity
    {
        [Key]
        public int SkillsetDefinitionId { get; set; }
        public int UserID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string BeginnerDescription { get; set; }
        public string IntermediateDescription { get; set; }
        public string AdvancedDescription { get; set; }
        public string ExpertDescription { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }

    [Table("UserSkillAssignments")]
    public class UserSkillAssignmentsEntity
    {
        [Key]
        public int UserSkillAssignmentId { get; set; }
        public int UserID { get; set; }
        public string UserIdentifier { get; set; }
        public int SkillsetDefinitionId { get; set; }
        public int Level { get; set; }
        // 0 manual, 1 granted by a certification (Migration 4442).
        public int Source { get; set; }
        public int? CertificationId { get; set; }
        public bool IsCertificateOverrided { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastModifiedDate { get; set; }

        [ForeignKey(nameof(SkillsetDefinitionId))]
        public virtual SkillsetDefinitionsEntity SkillsetDefinition { get; set; }

        [ForeignKey(nameof(CertificationId))]
        public virtual SkillCertificationsEntity Certification { get; set; }
    }

    [Table("SkillCertifications")]
    public class SkillCertificationsEntity
    {
        [Key]
        public int CertificationId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public int AssociatedSkillsetId { get; set; }
        public int GrantedSkillLevel { get; set; }
        public int UserID { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public int? MinimumQuantity { get; set; }

        public virtual ICollection<CertificationSkillsetAssignmentsEntity> CertificationSkillsetAssignments { get; set; } = new List<CertificationSkillsetAssignmentsEntity>();
    }

    [Table("UserSkillCertificationAssignments")]
    public class UserSkillCertificationAssignmentsEntity
    {
        [Key]
        public int UserCertificationAssignmentId { get; set; }
        public int UserID { get; set; }
        public string UserIdentifier { get; set; }
        public int CertificationId { get; set; }
        public DateTime AssignedDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastModifiedDate { get; set; }

        [ForeignKey(nameof(CertificationId))]
        public virtual SkillCertificationsEntity Certification { get; set; }
    }

    [Table("CertificationSkillsetAssignments")]
    public class CertificationSkillsetAssignmentsEntity
    {
        [Key]
        public int CertificationSkillsetAssignmentId { get; set; }
        public int CertificationId { get; set; }
        public int SkillsetDefinitionId { get; set; }
        public int GrantedSkillLevel { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastModifiedDate { get; set; }

        [ForeignKey(nameof(CertificationId))]
        public virtual SkillCertificationsEntity Certification { get; set; }

        [ForeignKey(nameof(SkillsetDefinitionId))]
        public virtual SkillsetDefinitionsEntity SkillsetDefinition { get; set; }
    }

    [Table("SkillsetUpdateRequests")]
    public class SkillsetUpdateRequestEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserId { get; set; }
        public int PeerId { get; set; }
        public string Status { get; set; }
        public string SkillsJson { get; set; }
        public string CertificationsJson { get; set; }
        public string DecisionComment { get; set; }
        public int? DecidedByPeerId { get; set; }
        public DateTime? DecisionDateUtc { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        public DateTime UpdatedDateUtc { get; set; }
    }
}
