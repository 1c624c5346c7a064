using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneComplianceAgentlessProfileSettings (columns as TalleRex.EnterpriseServer.DataBase's Migration4633 create them).
    /// </summary>
    public partial class IntuneComplianceAgentlessProfileSettingsEntity
    {
        [Key]
        public int Id { get; set; }
        public int ProfileId { get; set; }
        public int SettingId { get; set; }
        public string SettingValue { get; set; }

        [ForeignKey(nameof(SettingId))] public IntuneComplianceSettingEntity Setting { get; set; }
    }
}
