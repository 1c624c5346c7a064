namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The UserRoles services only read offer names from O365Offers (its key, OfferId, is declared in O365OffersEntity.ResourceGroups.cs).
    public partial class O365OffersEntity
    {
    }
}
