/*
 * Defines the contact filter values, numbered from 1, so 0 matches none.
 */
namespace TalleRex.Providers.ExchangeOnlineServices.Contacts
{
    public enum ExchangeOnlineContactsFilter : int
    {
        All = 1,
        MailContacts = 2,
        JournalRuleContacts = 3
    }
}
