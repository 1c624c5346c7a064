using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneComplianceSetting (columns as TalleRex.EnterpriseServer.DataBase's Migration4633 create them).
    /// </summary>
    public partial class IntuneComplianceSettingEntity
    {
        [Key]
        public int Id { get; set; }
        public int Platform { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string ControlType { get; set; }
        public string AvailableValues { get; set; }
        public string DependsOnSetting { get; set; }
        public string DependsOnValue { get; set; }
    }
}
