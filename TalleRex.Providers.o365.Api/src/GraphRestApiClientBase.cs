using TalleRex.Providers.o365.Api.Authenticators;
using TalleRex.Providers.o365.Api.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using TalleRex.Providers.o365.Api.Authenticators.Entities;
using System;

namespace TalleRex.Providers.o365.Api {
  /// <summary>
  /// Base for Graph clients acting in one customer tenant. The partner constructor blocks on
  /// network calls to Partner Center before the object is usable.
  /// </summary>
  public class GraphRestApiClientBase {
    private const string PartnerCenterApiUrl = "https://api.partnercenter.microsoft.com";
    private const string PartnerCenterUrl = "https://api.partnercenter.microsoft.com/v1";
    private const string ResourceUrl = "https://graph.microsoft.com";
    protected const string GraphUrl = "https://graph.microsoft.com/v1.0";

    private readonly string _cspApplicationId;
    private readonly string _cspApplicationSecret;
    private readonly string _refreshToken;

    private AuthorizationToken _token;

    private readonly string _tenantId;
    private readonly string _cspApplicationDisplayName;
    private readonly string _partnerId;

    public GraphRestApiClientBase(string applicationDisplayName, string partnerId, string tenantId, string cspApplicationId, string cspApplicationSecret, string partnerAdminRefreshToken) {
      _tenantId = tenantId;
      _cspApplicationId = cspApplicationId;
      _cspApplicationSecret = cspApplicationSecret;
      _refreshToken = partnerAdminRefreshToken;
      _cspApplicationDisplayName = applicationDisplayName;
      _partnerId = partnerId;

      SetCustomerConsentForGraphApi();
    }

    public GraphRestApiClientBase(string tenantId, string cspApplicationId, string cspApplicationSecret, string tenantAdminRefreshToken) {
      _tenantId = tenantId;
      _cspApplicationId = cspApplicationId;
      _cspApplicationSecret = cspApplicationSecret;

      // This constructor skips the consent step and leaves the partner id unset, so
      // LoginToPartnerCenter should not be called on an instance built this way.
      _refreshToken = tenantAdminRefreshToken;
    }

    protected AuthorizationToken RestToken {
      get {
        // A cached token is reused only while its expiry is still in the future; otherwise a new
        // one is fetched from the refresh token.
        if (_token != null && _token.ExpirationDateTime > DateTimeOffset.Now) {
          return _token;
        }

        // The async call runs on the thread pool and is awaited with Result, so this getter blocks
        // the caller until the token arrives.
        JObject authResult = Task.Run(async () => {
          return await OAuth2Utils.GetAADTokenFromRefreshToken(_tenantId, ResourceUrl, _cspApplicationId, _cspApplicationSecret, _refreshToken);
        }).Result;

        // expires_on is an absolute Unix time in seconds, so a missing or non-numeric value
        // throws here.
        _token = AuthorizationToken.FromExpiresOn(authResult);

        return _token;
      }
    }

    private void SetCustomerConsentForGraphApi() {
      AuthorizationToken token = LoginToPartnerCenter();

      JObject contents = new JObject {
        ["displayName"] = _cspApplicationDisplayName,
        ["applicationId"] = _cspApplicationId,
        ["applicationGrants"] = new JArray(
          JObject.Parse(@"{""enterpriseApplicationId"": ""00000003-0000-0000-c000-000000000000"", ""scope"":""User.Read.All, User.Read, User.ReadWrite.All, Directory.ReadWrite.All, Sites.ReadWrite.All, User.ReadWrite, User.ManageIdentities.All, Directory.AccessAsUser.All""}"))
      };

      // The existing consent is deleted before the new one is posted, so a repeat run replaces the
      // grant list instead of colliding with it. Both calls block until complete, and the post
      // always runs after the delete finishes.
      Task.Run(() => ApiCalls.DeleteAsync(token.Token, PartnerCenterUrl + "/customers/" + _tenantId + "/applicationconsents/" + _cspApplicationId)).Wait();
      Task.Run(async () => {
        return await ApiCalls.PostAsync(token.Token, PartnerCenterUrl + "/customers/" + _tenantId + "/applicationconsents", contents.ToString());
      }).Wait();
    }

    public AuthorizationToken LoginToPartnerCenter() {
      JObject authResult = Task.Run(async () => {
        // The token is requested for the partner's own tenant and the Partner Center resource, not
        // for the customer tenant.
        return await OAuth2Utils.GetAADTokenFromRefreshToken(_partnerId, PartnerCenterApiUrl, _cspApplicationId, _cspApplicationSecret, _refreshToken);
      }).Result;

      AuthorizationToken partnerCenterAuthorizationToken = new AuthorizationToken {
        Token = authResult["access_token"].ToString(),
        ExpiresIn = int.Parse(authResult["expires_on"].ToString())
      };

      return partnerCenterAuthorizationToken;
    }
  }
}
