using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of VeeamO365JobSessionObjects (the columns EsMapper copies to and from VeeamO365JobSessionObject).
    /// </summary>
    public partial class VeeamO365JobSessionObjectsEntity
    {
        public string VeeamObjectId { get; set; }
        public int Status { get; set; }
        public int ObjectType { get; set; }
        public string ObjectName { get; set; }
    }
}
