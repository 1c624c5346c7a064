/*
 * Holds a mailbox's basic name fields, alias and address-book hiding flag.
 * ExchangeOnlineMailboxGeneral extends it with custom attributes.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxShortGeneral
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Initials { get; set; }
        public string DisplayName { get; set; }
        public string Alias { get; set; }
        public bool HideFromAdressBook { get; set; }
    }
}
