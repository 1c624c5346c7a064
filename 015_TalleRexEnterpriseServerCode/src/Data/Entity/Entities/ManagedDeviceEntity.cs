using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ManagedDevice (the columns EsMapper copies to and from ManagedDevice).
    /// </summary>
    public partial class ManagedDeviceEntity
    {
        public string Ownership { get; set; }
        public string SerialNumber { get; set; }
    }
}
