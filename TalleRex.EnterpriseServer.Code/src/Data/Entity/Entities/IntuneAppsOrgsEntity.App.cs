namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class IntuneAppsOrgsEntity
    {
        // The catalogue app this organization row stands for (IntuneAppsOrgs.IntuneAppId).
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(IntuneAppId))] public IntuneAppsEntity IntuneApp { get; set; }
    }
}
