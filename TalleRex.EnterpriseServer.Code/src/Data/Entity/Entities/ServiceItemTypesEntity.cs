using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ServiceItemTypes: the kind of a service item (DisplayName, e.g. "Organization").
    /// </summary>
    public partial class ServiceItemTypesEntity
    {
        [Key]
        public int ItemTypeID { get; set; }
        public string DisplayName { get; set; }
    }
}
