using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PublicLinks: a link a user (UserId) hands out to the public until ExpirationDate; LinkType
    /// says what it opens, DataJson carries its data, and LinkHash (SHA-256 of the link) finds it without decrypting.
    /// </summary>
    public partial class PublicLinksEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Link { get; set; }
        public int LinkType { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset ExpirationDate { get; set; }
        public string DataJson { get; set; }
        public string LinkHash { get; set; }
    }
}
