    /*
     * Wraps a list of custom attribute strings that stays null until assigned.
     */
    namespace TalleRex.Providers.Base.ExchangeOnlineServices;

    public class ExchangeOnlineMailBoxCustomAttributes
    {
        public List<string> CustomAttributes { get; set; }
    }
