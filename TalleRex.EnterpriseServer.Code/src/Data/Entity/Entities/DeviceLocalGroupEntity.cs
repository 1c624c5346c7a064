using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceLocalGroup (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class DeviceLocalGroupEntity
    {
        [Key]
        public Guid Id { get; set; }
        public int DeviceId { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Domain { get; set; }
        public DateTime? InstallDate { get; set; }
        public string SID { get; set; }
        public string Status { get; set; }
        public DateTime LastUpdate { get; set; }
    }
}
