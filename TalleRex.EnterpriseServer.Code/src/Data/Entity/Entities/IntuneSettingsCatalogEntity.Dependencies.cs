using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The dependencies of a catalog setting (IntuneSettingsCatalogDependency.IntuneSettingCatalogId), as WindowsAgentController includes them.
    public partial class IntuneSettingsCatalogEntity
    {
        [ForeignKey(nameof(IntuneSettingsCatalogDependencyEntity.IntuneSettingCatalogId))]
        public ICollection<IntuneSettingsCatalogDependencyEntity> IntuneSettingsCatalogDependency { get; set; } = new List<IntuneSettingsCatalogDependencyEntity>();
    }
}
