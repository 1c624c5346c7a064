using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneComplianceAgentlessProfile (columns as TalleRex.EnterpriseServer.DataBase's Migration4633 create them).
    /// </summary>
    public partial class IntuneComplianceAgentlessProfileEntity
    {
        [Key]
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public int Platform { get; set; }
        public int Ownership { get; set; }
        public string Name { get; set; }

        [ForeignKey(nameof(IntuneComplianceAgentlessProfileSettingsEntity.ProfileId))] public ICollection<IntuneComplianceAgentlessProfileSettingsEntity> IntuneComplianceAgentlessProfileSettings { get; set; } = new List<IntuneComplianceAgentlessProfileSettingsEntity>();
    }
}
