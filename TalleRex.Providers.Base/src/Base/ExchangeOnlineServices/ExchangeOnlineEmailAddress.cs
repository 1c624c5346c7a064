/*
 * One address of a recipient, with a flag telling whether it is the primary address.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineEmailAddress
    {
        public string Identity { get; set; }

        public string EmailAddress { get; set; }

        public bool IsPrimary { get; set; }
    }
}
