using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class IntuneAppsEntity
    {
        // The organizations the app is attached to (their IntuneAppId); DetachIntuneApp removes them with the app.
        // EsMapper leaves it out, as it does the mapping's app.
        [Riok.Mapperly.Abstractions.MapperIgnore]
        [global::System.ComponentModel.DataAnnotations.Schema.InverseProperty(nameof(IntuneAppsOrgsEntity.IntuneApp))]
        public ICollection<IntuneAppsOrgsEntity> IntuneAppsOrgs { get; set; } = new List<IntuneAppsOrgsEntity>();
    }
}
