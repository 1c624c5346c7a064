using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneEspOrganizationProfile (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class IntuneEspOrganizationProfileEntity
    {
        [Key]
        public int Id { get; set; }
        public int EspProfileId { get; set; }
        public string GraphId { get; set; }
        public int? OrgItemId { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(IntuneEspProfileAssignmentEntity.EspOrganizationProfileId))] public List<IntuneEspProfileAssignmentEntity> IntuneEspProfileAssignment { get; set; }
    }
}
