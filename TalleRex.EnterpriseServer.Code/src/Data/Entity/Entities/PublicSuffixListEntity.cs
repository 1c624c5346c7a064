using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// The row of PublicSuffixList: the stored copy of the Public Suffix List (one row; a sync inserts the new one and
    /// deletes the rest).
    /// </summary>
    public partial class PublicSuffixListEntity
    {
        [Key]
        public int Id { get; set; }
        public string Content { get; set; }
        public string ListVersion { get; set; }
        public string ListCommit { get; set; }
        public int IcannRuleCount { get; set; }
        public int PrivateRuleCount { get; set; }
        public string SourceUrl { get; set; }
        public bool IsEmbeddedSeed { get; set; }
        public DateTime SyncedUtc { get; set; }
        public string SyncedBy { get; set; }
    }
}
