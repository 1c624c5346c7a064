using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PrivilegedAccessManagementRequest (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class PrivilegedAccessManagementRequestEntity
    {
        [Key]
        public int Id { get; set; }
        public Guid AccessTokenGuid { get; set; }
        public int CustomerId { get; set; }
        public int AccessUserId { get; set; }
        public int TimeToLeave { get; set; }
        public int AccessStatus { get; set; }
        public string Comment { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int? UpdatedBy { get; set; }
        public string IPAddress { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int CurrentAccessStatus { get; set; }
    }
}
