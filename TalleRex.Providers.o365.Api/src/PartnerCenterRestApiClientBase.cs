/*
 * Base for REST clients: fixes the Partner Center resource URL and passes it, with the
 * refresh-token credentials, to RefreshTokenAuthenticator.
 */
using TalleRex.Providers.o365.Api.Authenticators;
using TalleRex.Providers.o365.Api.Http;

namespace TalleRex.Providers.o365.Api
{
    public class PartnerCenterRestApiClientBase : RefreshTokenAuthenticator
    {
        private const string ResourceUrl = "https://api.partnercenter.microsoft.com";
        protected const string ApiVersion = "v1";

        public PartnerCenterRestApiClientBase(string partnerId, string cspApplicationId, string cspApplicationSecret, string refreshToken)
            : base(ResourceUrl, partnerId, cspApplicationId, cspApplicationSecret, refreshToken)
        {
        }

        protected RestRequestManager RequestManager
        {
            // Each read returns a new PartnerCenterRestApiRequestManager, so no request-manager
            // state is shared between calls.
            get { return new PartnerCenterRestApiRequestManager(); }
        }
    }
}
