using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeletedPeers: what is kept of a deleted peer (PeerId) so that records it authored still name it;
    /// Email, FirstName and LastName are stored encrypted.
    /// </summary>
    public partial class DeletedPeersEntity
    {
        [Key]
        public int Id { get; set; }
        public int PeerId { get; set; }
        public int AccountId { get; set; }
        public string Identifier { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime DeletedDate { get; set; }
    }
}
