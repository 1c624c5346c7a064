using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of VerifiedIdCredentials (Migration 4817): the Verified ID credential issued (or being issued) to an account.
    /// </summary>
    public partial class VerifiedIdCredentialsEntity
    {
        [Key]
        public int Id { get; set; }
        public int AccountId { get; set; }
        public int CredentialStatus { get; set; }
        public string RequestId { get; set; }
        public string CallbackState { get; set; }
        public string CallbackApiKey { get; set; }
        public string PinCode { get; set; }
        public DateTimeOffset IssuedOn { get; set; }
        public DateTimeOffset? ModifiedOn { get; set; }
    }
}
