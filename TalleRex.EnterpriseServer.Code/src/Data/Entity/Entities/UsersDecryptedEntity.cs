using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // A row of the UsersDecrypted view (TalleRex.EnterpriseServer.DataBase Migration3363: Users with the encrypted columns decrypted),
    // with the columns ConnectWiseController reads.
    public class UsersDecryptedEntity
    {
        [Key]
        public int UserID { get; set; }
        public string ConnectWiseCompanyId { get; set; }

        // Columns of the view (TalleRex.EnterpriseServer.DataBase Migration4704) that CheckInApprovalService (.HeadRequestsAndDailyMails/.BulkAndOvertimeMails/.ChildRequests) reads.
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string FullName { get; set; }

        [NotMapped]
        public int UserId { get => UserID; set => UserID = value; }

        /// <summary>The mail language of a recipient built in memory; the view has no such column.</summary>
        [NotMapped]
        public string Language { get; set; }

        // The view's IsPeer and OwnerID columns, read by PeerUsernameMigrationService.
        public bool IsPeer { get; set; }
        public int? OwnerID { get; set; }
    }
}
