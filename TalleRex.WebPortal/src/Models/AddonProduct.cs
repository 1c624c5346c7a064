using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.WebPortal.Models
{
    /// <summary>
    /// One add-on's card in the storefront's add-on list (AddonProductCategory.Items): the product, its enabled prices
    /// and their label, the card's colour, and whether the cart already holds it.
    /// </summary>
    public class AddonProduct
    {
        public int PlanId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProductInfo { get; set; }
        public bool Popular { get; set; }
        public int? ImageId { get; set; }
        public string DefaultImageUrl { get; set; }
        public ProductPrice[] Prices { get; set; }
        public string Price { get; set; }
        public string Color { get; set; }
        public bool Enabled { get; set; }
        public bool IsInCart { get; set; }
    }
}
