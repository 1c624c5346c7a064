using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// A domain of an organization: its DNS zone, its Exchange accepted-domain type and its Microsoft 365 state.
    /// </summary>
    public class OrganizationDomainName
    {
        public int DomainId { get; set; }

        public int ItemId { get; set; }

        public string DomainName { get; set; }

        public bool IsDefault { get; set; }

        /// <summary>
        /// The DNS zone item of the domain; 0 when it has none.
        /// </summary>
        public int ZoneItemID { get; set; }

        public ExchangeAcceptedDomainType DomainType { get; set; }

        /// <summary>
        /// The sender-based route of the domain.
        /// </summary>
        public int RouteId { get; set; }

        public MosDomainTypes MosDomainType { get; set; }

        public bool MosIsVerified { get; set; }

        // Domains.CwDisableTicketCreationDkimSignatureNotConfigured (TalleRex.EnterpriseServer.DataBase Migration4608, bit NOT NULL DEFAULT 0).
        public bool CwDisableTicketCreationDkimSignatureNotConfigured { get; set; }
    }
}
