/*
 * Relative request paths and string.Format templates for the partner API, where each {n}
 * placeholder is filled by the caller. GetCustomersFormat takes the tenant id as {0} and the
 * external tenant id as {1}, which matches the lookup string the fetchers build inline.
 */
namespace TalleRex.Providers.o365.Api.Constants
{
    public class CrestUrls
    {

        public const string SaToken = "my-org/tokens";
        public const string CustomerTokenFormat = "{0}/tokens";

        public const string CreateResellerCustomerFormat = "{0}/customers/create-reseller-customer";

        public const string GetCustomerByIdFormat = "customers/{0}";
        public const string GetCustomersFormat = "customers/get-by-identity?provider=AAD&type=external_group&tid={0}&etid={1}";

        public const string ProfileByIdFormat = "{0}/profiles/{1}";

        public const string CommunicationRegisterMethod = "shdtenantcommunications.svc/Register";
        public const string GetServiceInfoForDomainsMethod = "shdtenantcommunications.svc/GetServiceInformationForTenantDomains";
        public const string GetEventsForDomainsMethod = "shdtenantcommunications.svc/GetEventsForTenantDomains";
    }
}
