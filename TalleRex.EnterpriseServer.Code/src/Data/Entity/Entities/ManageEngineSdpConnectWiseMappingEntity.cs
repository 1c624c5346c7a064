using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ManageEngineSdpConnectWiseMapping (the columns EsMapper copies to and from ManageEngineSdpConnectWiseMapping).
    /// </summary>
    public partial class ManageEngineSdpConnectWiseMappingEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int MappingType { get; set; }
        public int FieldType { get; set; }
        public string FromValue { get; set; }
        public string ToValue { get; set; }
    }
}
