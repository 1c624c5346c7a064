namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The add-on's id is the row's key (MicrosoftOnlineServicesController.UserO365Roles finds an add-on by it).
    [Microsoft.EntityFrameworkCore.PrimaryKey(nameof(PackageAddonId))]
    public partial class PackageAddonsEntity
    {
    }
}
