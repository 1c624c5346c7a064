/*
 * Contact filter choices numbered from 1, so a zero default matches no member.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices.Contacts
{
    public enum ExchangeOnlineContactsFilter
    {
        All = 1,
        MailContacts = 2,
        JournalRuleContacts = 3,
    }
}
