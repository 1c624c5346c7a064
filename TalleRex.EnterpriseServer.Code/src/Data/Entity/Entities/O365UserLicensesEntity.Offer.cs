using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class O365UserLicensesEntity
    {
        // The licence's offer (O365UserLicenses.OfferId -> O365Offers), as MicrosoftOnlineServicesController.TenantSettings filters
        // licences by the offer's resource groups.
        [ForeignKey(nameof(OfferId))]
        public O365OffersEntity Offer { get; set; }
    }
}
