namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The UserRoles services only read offer names from O365Offers; no key column is mapped on this entity.
    [Microsoft.EntityFrameworkCore.Keyless]
    public partial class O365OffersEntity
    {
    }
}
