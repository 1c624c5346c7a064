using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneSettingsCatalogDependency (columns as TalleRex.EnterpriseServer.DataBase's Migration4576 create them).
    /// </summary>
    public partial class IntuneSettingsCatalogDependencyEntity
    {
        [Key]
        public int Id { get; set; }
        public int IntuneSettingCatalogId { get; set; }
        public string DependentOn { get; set; }
        public string ParentSettingId { get; set; }
        public string DependedOnBy { get; set; }
        public bool Required { get; set; }
        public bool IsOption { get; set; }
    }
}
