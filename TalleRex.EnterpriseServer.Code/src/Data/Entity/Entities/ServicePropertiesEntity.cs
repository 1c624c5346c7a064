using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ServiceProperties: one setting of a service (SecretsAtRestConverter encrypts the secret ones).
    /// </summary>
    [PrimaryKey(nameof(ServiceID), nameof(PropertyName))]
    public partial class ServicePropertiesEntity
    {
        public int ServiceID { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
    }
}
