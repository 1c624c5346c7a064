using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of O365ResourceGroups (the columns EsMapper copies to and from O365ResourceGroup).
    /// </summary>
    public partial class O365ResourceGroupsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int? DependOfId { get; set; }
        public int? ParentId { get; set; }
    }
}
