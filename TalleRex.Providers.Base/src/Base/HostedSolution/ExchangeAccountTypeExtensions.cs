namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// Rules on account types that the enterprise server asks of an account.
    /// </summary>
    public static class ExchangeAccountTypeExtensions
    {
        /// <summary>
        /// True for the mailboxes that live in Exchange Online (user, shared, room and equipment mailboxes).
        /// </summary>
        public static bool IsOnlineMailboxType(this ExchangeAccountType accountType)
        {
            return accountType == ExchangeAccountType.OnlineMailbox
                || accountType == ExchangeAccountType.OnlineSharedMailbox
                || accountType == ExchangeAccountType.OnlineRoomMailbox
                || accountType == ExchangeAccountType.OnlineEquipmentMailbox;
        }

        /// <summary>
        /// True for the accounts that stand for a person: a directory user or its Exchange Online mailbox.
        /// </summary>
        public static bool IsUserOrOnlineMailbox(this ExchangeAccountType accountType)
        {
            return accountType == ExchangeAccountType.User || accountType == ExchangeAccountType.OnlineMailbox;
        }
    }
}
