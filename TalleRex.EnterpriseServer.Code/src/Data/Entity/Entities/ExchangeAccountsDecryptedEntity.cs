using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeAccountsDecrypted (its columns as TalleRex.EnterpriseServer.DataBase's Migration4093 selects them, those the code reads).
    /// </summary>
    public partial class ExchangeAccountsDecryptedEntity
    {
        [Key]
        public int AccountID { get; set; }
        public int ItemID { get; set; }
        public int AccountType { get; set; }
        public string AccountName { get; set; }
        public string DisplayName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public string UserPrincipalName { get; set; }
        public string SamAccountName { get; set; }
        public string AzureObjectId { get; set; }
        public bool IsO365Account { get; set; }
        public int MailboxPlanId { get; set; }
        public string SubscriberNumber { get; set; }
        public int AccountStatus { get; set; }
        public int LevelID { get; set; }
        public int OrganizationLocationId { get; set; }
        public bool IsVIP { get; set; }
        public bool MailboxDeleted { get; set; }
        public bool O365WrongAccount { get; set; }
        public int? PeerId { get; set; }
    }
}
