namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {

    /// <summary>
    /// The O365DomainVerificationDns class is a simple container representing the detail needed to verify domain ownership.
    /// </summary>
    public class O365DomainVerificationDns {

        /// <summary>
        /// Value to publish in DNS to prove ownership of the domain.
        /// </summary>
        public string Value { get; set; }
        public string Ttl { get; set; }
    }
}
