using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of EmailSignatureGroups (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class EmailSignatureGroupsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int OrgItemId { get; set; }
    }
}
