using System;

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
    }
}
