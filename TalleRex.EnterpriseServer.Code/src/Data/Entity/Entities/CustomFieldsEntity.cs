using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of CustomFields (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class CustomFieldsEntity
    {
        [Key]
        public int Id { get; set; }
        public int CustomFieldId { get; set; }
        public string DisplayName { get; set; }
        public int? ItemId { get; set; }
    }
}
