using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoleAssignments (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class UserRoleAssignmentsEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserRoleId { get; set; }
        public int AccountId { get; set; }
        public DateTime? AssignedDate { get; set; }
        public int? AssignedByUserId { get; set; }
        public string AssignedByName { get; set; }
        public string Source { get; set; }
        public string SourceDetail { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleId))] public UserRolesEntity UserRole { get; set; }
    }
}
