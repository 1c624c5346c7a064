namespace TalleRex.EnterpriseServer.Base.ExchangeServer
{
    /// <summary>
    /// Links a mailbox rule to an item, with an opt-in for mailboxes created later.
    /// </summary>
    public class EoMailboxAutomatictRuleDbModel 
    {
        public int MailboxRuleId { get; set; }

        public int ItemId { get; set; }

        /// <summary>
        /// Indicates to add the mailbox to the selected rule if a new mailbox is created 
        /// </summary>
        public bool AddToNewMailboxesAutomatically { get; set; }
    }
}
