using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of O365OfferResourceGroups: links an offer to one of its resource groups
    /// (the columns MicrosoftOnlineServicesController.ComplianceAndNewCommerceOffers reads; TalleRex.EnterpriseServer.DataBase's migrations clear it by OfferId).
    /// </summary>
    public class O365OfferResourceGroupsEntity
    {
        [Key]
        public int ID { get; set; }
        public string OfferId { get; set; }
        public int ResourceGroupId { get; set; }
        // The resource group (O365ResourceGroups.Id), as MicrosoftOnlineServicesController.TenantSettings matches it by name.
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(ResourceGroupId))]
        public O365ResourceGroupsEntity ResourceGroup { get; set; }
    }
}
