/*
 * Builds a Partner Center SDK client (IAggregatePartner) in one of two ways: by exchanging a
 * stored refresh token for an access token, or by signing a partner user in to Azure AD with a
 * username and password. The UserPartnerOperations getter creates the client on first read and
 * caches it. Both ways hand the SDK a callback that repeats the same login whenever it needs a
 * fresh token. The async token calls run on the thread pool and are blocked on with .Result, so
 * callers wait synchronously.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.Store.PartnerCenter;
using Microsoft.Store.PartnerCenter.Extensions;
using TalleRex.Providers.o365.Api.Authenticators;

namespace TalleRex.Providers.o365.Api
{
    public class PartnerCenterApiClientBase
	{
        /// <summary>
        /// Null until UserPartnerOperations is first read; after that, the same instance is
        /// returned for the life of this object.
        /// </summary>
        private IAggregatePartner _userPartnerOperations;
            
        private readonly string _authenticationAuthorityEndpoint = "https://login.windows.net";
	    private readonly string _commonDomain = "common";
	    /// <summary>
	    /// Token resource used by both login paths.
	    /// </summary>
	    private readonly string _resourceUrl= "https://api.partnercenter.microsoft.com";
		
		private readonly string _applicationId;
        private readonly string _partnerUserName;
        private readonly string _partnerPassword;
        private readonly string _cspApplicationId;
        private readonly string _cspApplicationSecret;
        private readonly string _partnerId;
        private readonly string _refreshToken;
        private readonly bool _useRefreshToken;
        
        /// <summary>
        /// Only stores values and signs in to nothing. The refresh-token mode reads partnerId,
        /// refreshToken, cspApplicationId and cspApplicationSecret, while the password mode reads
        /// applicationId, partnerUserName and partnerPassword.
        /// </summary>
        public PartnerCenterApiClientBase(string applicationId, string partnerUserName,string partnerPassword, string cspApplicationId, string cspApplicationSecret, string partnerId, string refreshToken, bool useRefreshToken)
        {
            _applicationId = applicationId;
            _partnerUserName = partnerUserName;
            _partnerPassword = partnerPassword;
            _cspApplicationId = cspApplicationId;
            _cspApplicationSecret = cspApplicationSecret;
            _partnerId = partnerId;
            _refreshToken = refreshToken;
            _useRefreshToken = useRefreshToken;
        }

        protected IAggregatePartner UserPartnerOperations
		{
		    get
		    {
		        if (_userPartnerOperations == null)
		        {
		            // The flag set in the constructor picks which credential set and application
		            // id the SDK client is built with.
		            if (_useRefreshToken)
		            {
		                // Blocking on .Result surfaces a failed token request as an
		                // AggregateException thrown from this getter.
		                var authToken = Task.Run(async () => await LoginToPartnerCenter(_partnerId, _refreshToken)).Result;

                        // The refresh callback always reuses the same partner id and stored
                        // refresh token, and the credentials are tied to the CSP application id.
                        var credentials = PartnerCredentials.Instance.GenerateByUserCredentials(_cspApplicationId, new AuthenticationToken(authToken.Item1, authToken.Item2), async a =>
                        {
                            var t = await LoginToPartnerCenter(_partnerId, _refreshToken);
                            return new AuthenticationToken(t.Item1, t.Item2);
                        });

                        _userPartnerOperations = PartnerService.Instance.CreatePartnerOperations(credentials);
                    }
                    else
                    {
                        var aadAuthToken = LoginUserToAad();

                        // This path ties the credentials to _applicationId, and its callback
                        // repeats the password sign-in synchronously before wrapping the result in
                        // a completed task.
                        var credentials = PartnerCredentials.Instance.GenerateByUserCredentials(_applicationId, new AuthenticationToken(aadAuthToken.AccessToken, aadAuthToken.ExpiresOn), aToken =>
                        {
                            var authenticationResult = LoginUserToAad();

                            return Task.FromResult(new AuthenticationToken(authenticationResult.AccessToken, authenticationResult.ExpiresOn));
                        });

                        _userPartnerOperations = PartnerService.Instance.CreatePartnerOperations(credentials);
                    }
                    
                }

		        return _userPartnerOperations;
		    }
		}

        /// <summary>
        /// Signs in with the stored username and password against the common authority rather than
        /// a specific tenant, and blocks until the token arrives.
        /// </summary>
        AuthenticationResult LoginUserToAad()
        {
            var authority = new UriBuilder(_authenticationAuthorityEndpoint)
            {
                Path = _commonDomain
            };

            var userCredentials = new UserPasswordCredential(_partnerUserName, _partnerPassword);
            var authContext = new AuthenticationContext(authority.Uri.AbsoluteUri);

            return Task.Run(async () => await authContext.AcquireTokenAsync(_resourceUrl, _applicationId, userCredentials)).Result;
        }

        /// <summary>
        /// Returns the access token as Item1 and its expiry as Item2; long.Parse throws if
        /// expires_on is not an integer.
        /// </summary>
        public async Task<Tuple<string, DateTimeOffset>> LoginToPartnerCenter(string tenantId, string refreshToken)
        {
            var result = await OAuth2Utils.GetAADTokenFromRefreshToken(tenantId, _resourceUrl, _cspApplicationId,
                _cspApplicationSecret, refreshToken);

            // expires_on is parsed as absolute Unix epoch seconds (UTC). For example,
            // 3600 seconds past the current epoch time gives one hour from now.
            return new Tuple<string, DateTimeOffset>(result["access_token"].ToString(), DateTimeOffset.FromUnixTimeSeconds(long.Parse(result["expires_on"].ToString())));
        }
    }
}
