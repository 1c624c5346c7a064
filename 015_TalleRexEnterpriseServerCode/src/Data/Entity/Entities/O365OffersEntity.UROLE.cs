namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The UserRoles services only read offer names from O365Offers; OfferId is the row's key (MicrosoftOnlineServicesController
    // finds an offer by it and its licences and resource groups refer to it).
    [Microsoft.EntityFrameworkCore.PrimaryKey(nameof(OfferId))]
    public partial class O365OffersEntity
    {
    }
}
