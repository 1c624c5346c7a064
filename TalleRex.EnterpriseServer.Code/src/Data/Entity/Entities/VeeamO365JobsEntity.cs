using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of VeeamO365Jobs (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class VeeamO365JobsEntity
    {
        [Key]
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public Guid VeeamId { get; set; }
        public string Name { get; set; }
        public DateTime? DeltedAt { get; set; }
    }
}
