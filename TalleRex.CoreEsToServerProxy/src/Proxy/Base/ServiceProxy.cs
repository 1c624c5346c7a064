using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.CoreEsToServerProxy.Proxy.Base
{
    /// <summary>
    /// Base of the managed-server proxies: TalleRex.Base's REST proxy, addressed through this
    /// library's own route builder. The route builder follows the root address that the proxy's
    /// configuration sets on the base proxy.
    /// </summary>
    public class ServiceProxy : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        private ApiEnviromentHelper _enviromentHelper;
        private Uri _enviromentHelperBaseUri;

        public new ApiEnviromentHelper EnviromentHelper
        {
            get
            {
                var baseUri = base.EnviromentHelper.BaseUri;
                if (_enviromentHelper == null || _enviromentHelperBaseUri != baseUri)
                {
                    _enviromentHelper = new ApiEnviromentHelper(baseUri.ToString());
                    _enviromentHelperBaseUri = baseUri;
                }
                return _enviromentHelper;
            }
        }

        // The call forms with appendApiKey that the proxies use for GET, DELETE and PATCH, as the base takes it for POST:
        // the configured credentials go with every request, so the flag changes nothing.
        protected Task<ApiResponse> SendGetRequestAsync(Uri uri, bool appendApiKey)
            => SendGetRequestAsync(uri);

        protected Task<ApiResponse<T>> SendGetRequestAsync<T>(Uri uri, bool appendApiKey)
            => SendGetRequestAsync<T>(uri);

        protected Task<ApiResponse> SendDeleteRequestAsync(Uri uri, bool appendApiKey)
            => SendDeleteRequestAsync(uri);

        protected Task<ApiResponse> SendPatchRequestAsync(Uri uri, object body, bool appendApiKey)
            => SendPatchRequestAsync(uri, body);
    }
}
