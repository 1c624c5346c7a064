using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // O365Offers' key is its OfferId (O365UserLicenses.OfferId and O365OfferResourceGroups.OfferId refer to it).
    [Microsoft.EntityFrameworkCore.PrimaryKey(nameof(OfferId))]
    public partial class O365OffersEntity
    {
        // The offer's resource groups (O365OfferResourceGroups.OfferId), as MicrosoftOnlineServicesController.TenantSettings reads
        // them.
        [ForeignKey(nameof(O365OfferResourceGroupsEntity.OfferId))]
        public List<O365OfferResourceGroupsEntity> O365OfferResourceGroups { get; set; } = new List<O365OfferResourceGroupsEntity>();
    }
}
