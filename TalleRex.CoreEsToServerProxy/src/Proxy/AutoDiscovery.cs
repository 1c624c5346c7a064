/*
 * Exposes discovery queries about a remote server as blocking calls. Each method sends a typed GET
 * to a URI from EnviromentHelper, waits on it through AsyncHelpers.RunSync, throws an Exception
 * carrying the response's Error when IsSuccess is false, and otherwise returns or converts Data.
 */
using System;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Common;
using TalleRex.Base.Core.Web;
using TalleRex.CoreEsToServerProxy.Proxy.Base;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class AutoDiscovery : ServiceProxy
    {
        #region Base functions
        public BoolResult IsInstalled(string providerName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<BoolResult>(EnviromentHelper.IsInstalled(providerName)));
            // Every method in this class uses the same failure path: a response that is not
            // successful becomes an exception, and null is never returned for it.
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
        public string GetServerVersion()
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetServerVersion));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
        /// <summary>
        /// The response is read as ServerConnectionInfoInstance but returned as object, so callers
        /// must cast it to use its members.
        /// </summary>
        public object GetServerInfo()
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ServerConnectionInfoInstance>(EnviromentHelper.GetServerInfo));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
        public string GetServerSID()
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetServerSID));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
        public Guid? GetServerGuid()
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetServerGuid));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            // A null or empty string gives null, and other text is parsed by the Guid constructor,
            // so a malformed value such as "abc" throws FormatException.
            return !string.IsNullOrEmpty(response.Data) ? new Guid(response.Data) : (Guid?)null;
        }
        public bool IsAzure()
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsAzure));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            // The payload is read as a string and converted with ToBool rather than deserialised
            // as a bool.
            return response.Data.ToBool();
        }
        #endregion
    }
}
