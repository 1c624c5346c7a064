using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserVerifications (Migration 4476): one identity verification of an account (status and method as
    /// UserVerificationStatus / UserVerificationMethod numbers).
    /// </summary>
    public partial class UserVerificationsEntity
    {
        [Key]
        public int Id { get; set; }
        public int AccountId { get; set; }
        public DateTimeOffset VerificationTime { get; set; }
        public int Status { get; set; }
        public int Method { get; set; }
    }
}
