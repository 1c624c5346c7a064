using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class IntuneAppsEntity
    {
        // The organizations' rows of this catalogue app (IntuneAppsOrgs.IntuneAppId; the other side of
        // IntuneAppsOrgsEntity.IntuneApp), as MicrosoftOnlineServicesController .34/.Intune.2 read them (s16mosc).
        [global::System.ComponentModel.DataAnnotations.Schema.InverseProperty(nameof(IntuneAppsOrgsEntity.IntuneApp))]
        public List<IntuneAppsOrgsEntity> IntuneAppsOrgs { get; set; } = new List<IntuneAppsOrgsEntity>();
    }
}
