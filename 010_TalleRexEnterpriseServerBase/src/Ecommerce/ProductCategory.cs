// Taken from 042 (042_TalleRexCoreEnterpriseServer/src/Base/Ecommerce/Product.cs), the older copy of this library, in the
// namespace its callers name (the enterprise server's EcProductCategories and their clients).
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class ProductCategory
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int? ImageId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int? ParentId { get; set; }
    }
}
