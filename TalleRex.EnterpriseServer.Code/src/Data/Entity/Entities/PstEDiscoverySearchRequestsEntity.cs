using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PstEDiscoverySearchRequests (TalleRex.EnterpriseServer.DataBase's Migration4848): a search over an account's PST archives.
    /// </summary>
    public partial class PstEDiscoverySearchRequestsEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public int AccountId { get; set; }
        public string ArchiveIds { get; set; }
        public string Filters { get; set; }
        public string SendReportTo { get; set; }
        public int Status { get; set; }
        public int CurrentArchiveIndex { get; set; }
        public string ResultFileName { get; set; }
        public int ItemsScanned { get; set; }
        public int ItemsMatched { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
