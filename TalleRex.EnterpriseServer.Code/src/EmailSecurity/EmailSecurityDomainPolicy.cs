using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Code.EmailSecurity
{
    /// <summary>
    /// Small decisions about a domain's pointer status, kept here so they can be tested
    /// without the enterprise server or the database.
    /// </summary>
    public static class EmailSecurityDomainPolicy
    {
        /// <summary>
        /// A domain that points at another domain shares that domain's mail, so it has no
        /// filtering of its own to remove or to report on.
        /// </summary>
        public static bool ShouldPurgeProtection(DomainInfo domain)
        {
            // A missing domain is never purged, so a caller that failed to load the domain removes
            // nothing.
            if (domain == null)
            {
                return false;
            }

            // Only a domain that is not a pointer has filtering of its own to purge; a pointer
            // shares its target's mail.
            return domain.IsDomainPointer == false;
        }
    }
}
