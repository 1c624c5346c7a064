using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Device: a machine running the agent, under an organization's service item.
    /// </summary>
    public partial class DeviceEntity
    {
        [Key]
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public int? ItemID { get; set; }
        public bool Deleted { get; set; }
        public string Name { get; set; }
        public int? AssetId { get; set; }
    }
}
