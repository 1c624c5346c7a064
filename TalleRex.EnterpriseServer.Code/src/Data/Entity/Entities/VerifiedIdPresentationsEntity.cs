using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of VerifiedIdPresentations (Migrations 4825, 4827): one request to an account to present its Verified ID.
    /// </summary>
    public partial class VerifiedIdPresentationsEntity
    {
        [Key]
        public int Id { get; set; }
        public int AccountId { get; set; }
        public string RequestId { get; set; }
        public string CallbackState { get; set; }
        public string CallbackApiKey { get; set; }
        public int Status { get; set; }
        public double? MatchConfidenceScore { get; set; }
        public DateTimeOffset CreatedOn { get; set; }
        public DateTimeOffset? ModifiedOn { get; set; }
        public Guid? AccessTokenGuid { get; set; }
    }
}
