using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsActionGroups (the columns EsMapper copies to and from ActionGroupObject).
    /// </summary>
    public partial class AlertsActionGroupsEntity
    {
        [Key]
        public int Id { get; set; }
        public string ResourceId { get; set; }
    }
}
