using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class IntuneAppsEntity
    {
        // The organizations' rows of this catalogue app (IntuneAppsOrgs.IntuneAppId; the other side of
        // IntuneAppsOrgsEntity.IntuneApp): DetachIntuneApp (.34) removes them with the app, CleanUpDeletedApps
        // (.Intune.2) keeps an app some organization still has. EsMapper leaves it out, as it does the mapping's app.
        [Riok.Mapperly.Abstractions.MapperIgnore]
        [global::System.ComponentModel.DataAnnotations.Schema.InverseProperty(nameof(IntuneAppsOrgsEntity.IntuneApp))]
        public ICollection<IntuneAppsOrgsEntity> IntuneAppsOrgs { get; set; } = new List<IntuneAppsOrgsEntity>();
    }
}
