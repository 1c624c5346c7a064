/*
 * Adds and removes domains on an OCS edge server through remote requests. Each call blocks until
 * it finishes and throws if the result reports failure.
 */
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using System;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class OCSEdgeServer : ServiceProxy
    {
        #region Domain

        public void AddDomain(string domainName)
        {
            // The domain name picks the endpoint address and is also sent as the body. Any
            // response data is discarded.
            var returnValue = AsyncHelpers.RunSync(() => SendPostRequestAsync<string>(EnviromentHelper.OCSEdgeServerAddDomain(domainName), domainName));

            if (!returnValue.IsSuccess) throw new Exception(returnValue.Error);
        }

        public void DeleteDomain(string domainName)
        {
            var returnValue = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.OCSEdgeServerDeleteDomain(domainName)));

            if (!returnValue.IsSuccess) throw new Exception(returnValue.Error);
        }

        #endregion
    }
}
