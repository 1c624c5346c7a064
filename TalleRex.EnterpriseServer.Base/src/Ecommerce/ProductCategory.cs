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
