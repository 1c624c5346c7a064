using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoleAssignmentHistory (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class UserRoleAssignmentHistoryEntity
    {
        [Key]
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public int AccountId { get; set; }
        public string AccountDisplayName { get; set; }
        public int UserRoleId { get; set; }
        public string UserRoleName { get; set; }
        public string Action { get; set; }
        public string Source { get; set; }
        public string SourceDetail { get; set; }
        public int? ByUserId { get; set; }
        public string ByName { get; set; }
        public DateTime Date { get; set; }
    }
}
