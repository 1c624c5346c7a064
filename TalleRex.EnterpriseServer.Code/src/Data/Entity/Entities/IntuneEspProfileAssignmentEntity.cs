using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneEspProfileAssignment (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class IntuneEspProfileAssignmentEntity
    {
        [Key]
        public int Id { get; set; }
        public int EspOrganizationProfileId { get; set; }
        public string GroupId { get; set; }
    }
}
