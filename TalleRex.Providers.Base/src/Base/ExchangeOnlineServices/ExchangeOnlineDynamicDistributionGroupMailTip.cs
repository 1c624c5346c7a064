    /*
     * Holds the mail tip text of a dynamic group along with its Guid and display name.
     */
    namespace TalleRex.Providers.Base.ExchangeOnlineServices
    {
        [Serializable]
        public class ExchangeOnlineDynamicDistributionGroupMailTip
        {
            public Guid Id { get; set; }

            public string DisplayName { get; set; }

            public string MailTip { get; set; }
        }
    }
