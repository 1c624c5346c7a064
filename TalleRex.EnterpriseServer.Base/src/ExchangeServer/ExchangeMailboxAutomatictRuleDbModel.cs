namespace TalleRex.EnterpriseServer.Base.ExchangeServer
{
    /// <summary>
    /// Same shape as EoMailboxAutomatictRuleDbModel, linking a mailbox rule to an item.
    /// </summary>
    public class ExchangeMailboxAutomatictRuleDbModel 
    {
        public int MailboxRuleId { get; set; }

        public int ItemId { get; set; }

        /// <summary>
        /// Indicates to add the mailbox to the selected rule if a new mailbox is created 
        /// </summary>
        public bool AddToNewMailboxesAutomatically { get; set; }
    }
}
