/*
 * Extends the refresh-token authenticator for one resource URL and adds a separate login to the
 * Partner Center API. RequestManager is rooted at resourceUrl, and the inherited RestToken serves
 * that same resource. LoginToPartnerCenter exchanges the same refresh token for a Partner Center
 * token.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TalleRex.Providers.o365.Api.Authenticators.Entities;
using TalleRex.Providers.o365.Api.Http;

namespace TalleRex.Providers.o365.Api.Authenticators
{
    public class Communication2Authenticator : RefreshTokenAuthenticator
    {
        private const string PartnerCenterApiUrl = "https://api.partnercenter.microsoft.com";

        protected readonly string PartnerId;
        protected readonly string TenantId;
        protected readonly string CSPApplicationId;
        protected readonly string CSPApplicationSecret;

        private readonly string _refreshToken;

        protected AzureRestApiRequestManager RequestManager { get; }

        public Communication2Authenticator(string partnerId, string tenantId, string cspApplicationId, string cspApplicationSecret, string refreshToken,string resourceUrl) : base(resourceUrl,tenantId,cspApplicationId,cspApplicationSecret,refreshToken)
        {
            PartnerId = partnerId;
            TenantId = tenantId;
            CSPApplicationId = cspApplicationId;
            CSPApplicationSecret = cspApplicationSecret;
            _refreshToken = refreshToken;
            RequestManager = new AzureRestApiRequestManager(new System.Uri(resourceUrl)); 
        }

        public AuthorizationToken LoginToPartnerCenter()
        {
            // PartnerId fills the tenant segment of the token endpoint URL. This token is not
            // cached, so every call makes a new request. A reply without access_token or
            // expires_on throws NullReferenceException, and a non-numeric expires_on throws
            // FormatException.
            JObject response = Task.Run(async () => await OAuth2Utils.GetAADTokenFromRefreshToken(PartnerId, PartnerCenterApiUrl, CSPApplicationId,
                CSPApplicationSecret, _refreshToken)).Result;

            return new AuthorizationToken() { Token = response["access_token"].ToString(), ExpiresIn = int.Parse(response["expires_on"].ToString()) };
        }
    }
}
