using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of OrganizationUserProperties (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class OrganizationUserPropertiesEntity
    {
        [Key]
        public int Id { get; set; }
        public int AccountId { get; set; }
        public int Property { get; set; }
        public int Type { get; set; }
        public string ValueEncrypted { get; set; }
    }
}
