using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of RDSCollections (the columns DataProvider.AddRDSCollection writes: ItemID, Name, Description,
    /// DisplayName; ID as TalleRex.EnterpriseServer.DataBase's quota and search procedures read it).
    /// </summary>
    public partial class RDSCollectionsEntity
    {
        [Key]
        public int ID { get; set; }
        public int ItemID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
    }
}
