using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoleComplianceStatus: the last user role compliance check of one account (issues and warnings as
    /// serialized lists, with their counts).
    /// </summary>
    public partial class UserRoleComplianceStatusEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int AccountId { get; set; }
        public int IssueCount { get; set; }
        public DateTime CheckedDate { get; set; }
        public string Issues { get; set; }
        public int WarningCount { get; set; }
        public string Warnings { get; set; }
        [ForeignKey(nameof(AccountId))] public ExchangeAccountsEntity Account { get; set; }
    }
}
