using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeAccountsDecrypted (the columns EsMapper copies to and from ExchangeAccount).
    /// </summary>
    public partial class ExchangeAccountsDecryptedEntity
    {
        public int AccountId { get; set; }
        public int ItemId { get; set; }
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
        public string MailboxPlan { get; set; }
        public int LevelId { get; set; }
        public int OrganizationLocationId { get; set; }
        public bool IsVIP { get; set; }
        public bool Locked { get; set; }
        public bool Disabled { get; set; }
        public bool MailboxDeleted { get; set; }
        public bool Security { get; set; }
        public bool DailyJournalEmailEnabled { get; set; }
        public bool AllowLitigationHold { get; set; }
        public string Notes { get; set; }
        public string Color { get; set; }
        public bool O365WrongAccount { get; set; }
    }
}
