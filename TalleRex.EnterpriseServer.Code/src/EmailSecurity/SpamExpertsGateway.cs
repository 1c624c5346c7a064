using System.Linq;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Code.EmailSecurity
{
    /// <summary>
    /// Single source of truth for deciding whether a domain is currently behind the SpamExperts
    /// gateway. A domain is protected either when its MX is pointed at the gateway
    /// (DomainInfo.EmailSecurity) or when SpamExperts holds an inbound route for it.
    /// </summary>
    public static class SpamExpertsGateway
    {
        /// <summary>
        /// True when the domain is fronted by SpamExperts: MX points at the gateway, or an
        /// inbound route exists. Callers must use this rather than checking EmailSecurity alone.
        /// </summary>
        public static bool IsProtected(DomainInfo domain)
        {
            // A gateway MX alone is enough, so the route list is not consulted when this flag is
            // set.
            if (domain.EmailSecurity)
            {
                return true;
            }

            // A null list, an empty list or one holding only blank entries all count as no inbound
            // route.
            var destinations = domain.EmailSecurityDestinations;

            return destinations != null
                && destinations.Any(d => string.IsNullOrWhiteSpace(d) == false);
        }
    }
}
