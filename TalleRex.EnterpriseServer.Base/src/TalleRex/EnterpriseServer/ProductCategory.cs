/*
 * Category record with an optional parent, whose name is carried alongside, and an owning user id.
 */
namespace TalleRex.EnterpriseServer
{
    public class ProductCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? ParentId { get; set; }
        public string ParentName { get; set; }
        public int UserId { get; set; }
    }
}
