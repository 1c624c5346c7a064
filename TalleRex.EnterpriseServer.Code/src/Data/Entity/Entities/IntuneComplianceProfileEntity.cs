using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneComplianceProfile (columns as TalleRex.EnterpriseServer.DataBase's Migration4633 create them).
    /// </summary>
    public partial class IntuneComplianceProfileEntity
    {
        [Key]
        public int Id { get; set; }
        public int Platform { get; set; }
        public string Name { get; set; }

        [ForeignKey(nameof(IntuneComplianceProfileSettingsEntity.ProfileId))] public ICollection<IntuneComplianceProfileSettingsEntity> IntuneComplianceProfileSettings { get; set; } = new List<IntuneComplianceProfileSettingsEntity>();
    }
}
