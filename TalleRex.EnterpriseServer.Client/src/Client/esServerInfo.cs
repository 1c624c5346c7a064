using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Core.Web;
using TalleRex.Providers.Base.Core;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Client for the esServerInfo endpoints. Each operation exists twice: a blocking form that
    /// drives the async request through AsyncHelpers.RunSync, and an async form that awaits it.
    /// Both forms post to the same route with the same body and the same final flag, so a change to
    /// one must be mirrored in the other or the two will diverge.
    /// </summary>
    public class esServerInfo : ServiceProxy
    {
        #region Public Functions
    /// <inheritdoc cref="GetServerInfoAsync"> />
        public ServerConnectionInfoInstance GetServerInfo()
        {
            // Send the request and get the response
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ServerConnectionInfoInstance, object>(EnviromentHelper.GetUri("ServerInfo/GetServerInfo"), new {  } , true));

            // Process the response and return the requested data (if any)
            if (!response.IsSuccess)
                throw response.GetException();

            // A failed response always throws the exception built from the response, so reaching
            // this line means the call succeeded; the returned data can still be null if the
            // server sent none. The empty anonymous object posted above serves as the body for a
            // call that takes no arguments.
            return response.Data;
        }

        /// <inheritdoc cref="GetServerInfo" />
        public async Task<ServerConnectionInfoInstance> GetServerInfoAsync()
        {
            // Send the request and get the response
            var response = await SendPostRequestAsync<ServerConnectionInfoInstance, object>(EnviromentHelper.GetUri("ServerInfo/GetServerInfo"), new {  } , true);
            
            // Process the response and return the requested data (if any)
            if (!response.IsSuccess)
                throw response.GetException();

            // Same contract as the blocking form: throws on failure, otherwise returns the
            // response data unchanged. Because this form awaits instead of blocking, it is the one
            // to prefer from code that already runs asynchronously.
            return response.Data;
        }
    /// <inheritdoc cref="EchoAsync"> />
        public string Echo(string message)
        {
            // Send the request and get the response
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("ServerInfo/Echo"), message , true));

            // Process the response and return the requested data (if any)
            if (!response.IsSuccess)
                throw response.GetException();

            // The message is posted as the whole request body, not wrapped in an object, so the
            // server has to read a bare string. A null message is passed straight through to the
            // request without any check here.
            return response.Data;
        }

        /// <inheritdoc cref="Echo" />
        public async Task<string> EchoAsync(string message)
        {
            // Send the request and get the response
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("ServerInfo/Echo"), message , true);
            
            // Process the response and return the requested data (if any)
            if (!response.IsSuccess)
                throw response.GetException();

            // Returns whatever string the server echoed back; the message is not compared with the
            // reply, so a caller testing the round trip has to do that comparison itself.
            return response.Data;
        }
    /// <inheritdoc cref="EchoBytesAsync"> />
        public byte[] EchoBytes(byte[] message)
        {
            // Send the request and get the response
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("ServerInfo/EchoBytes"), message , true));

            // Process the response and return the requested data (if any)
            if (!response.IsSuccess)
                throw response.GetException();

            // The byte array is posted as the raw body and the reply is typed as byte[], which
            // lets this call exercise binary serialization in both directions.
            return response.Data;
        }

        /// <inheritdoc cref="EchoBytes" />
        public async Task<byte[]> EchoBytesAsync(byte[] message)
        {
            // Send the request and get the response
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("ServerInfo/EchoBytes"), message , true);
            
            // Process the response and return the requested data (if any)
            if (!response.IsSuccess)
                throw response.GetException();

            // As with the blocking form, an empty or null array is forwarded as is and only a
            // failed response raises an exception.
            return response.Data;
        }
    /// <inheritdoc cref="SecureEchoAsync"> />
        public string SecureEcho(string message)
        {
            // Send the request and get the response
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("ServerInfo/SecureEcho"), message , true));

            // Process the response and return the requested data (if any)
            if (!response.IsSuccess)
                throw response.GetException();

            // The request is built exactly like Echo, with the same body shape and flag; only the
            // route differs, so anything that makes this call secured happens on the server side
            // of that route.
            return response.Data;
        }

        /// <inheritdoc cref="SecureEcho" />
        public async Task<string> SecureEchoAsync(string message)
        {
            // Send the request and get the response
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("ServerInfo/SecureEcho"), message , true);
            
            // Process the response and return the requested data (if any)
            if (!response.IsSuccess)
                throw response.GetException();

            // The reply is returned without any further handling on this side.
            return response.Data;
        }
    /// <inheritdoc cref="GetHealthAsync"> />
        public ServerHealth GetHealth()
        {
            // Send the request and get the response
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ServerHealth, object>(EnviromentHelper.GetUri("ServerInfo/GetHealth"), new {  } , true));

            // Process the response and return the requested data (if any)
            if (!response.IsSuccess)
                throw response.GetException();

            // The health snapshot is returned as sent; this method does not interpret its
            // contents.
            return response.Data;
        }

        /// <inheritdoc cref="GetHealth" />
        public async Task<ServerHealth> GetHealthAsync()
        {
            // Send the request and get the response
            var response = await SendPostRequestAsync<ServerHealth, object>(EnviromentHelper.GetUri("ServerInfo/GetHealth"), new {  } , true);
            
            // Process the response and return the requested data (if any)
            if (!response.IsSuccess)
                throw response.GetException();

            // Throws on failure just like the blocking form.
            return response.Data;
        }
    /// <inheritdoc cref="ResetEncryptionKeyAsync"> />
        public void ResetEncryptionKey()
        {
            // Send the request and get the response
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("ServerInfo/ResetEncryptionKey"), new {  } , true));

            // Process the response
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <inheritdoc cref="ResetEncryptionKey" />
        public async Task ResetEncryptionKeyAsync()
        {
            // Send the request and get the response
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("ServerInfo/ResetEncryptionKey"), new {  } , true);
            
            // Process the response
            if (!response.IsSuccess)
                throw response.GetException();
        }
    /// <inheritdoc cref="ResetServerConnectionInfosAsync"> />
        public void ResetServerConnectionInfos(bool force = false)
        {
            // Send the request and get the response
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("ServerInfo/ResetServerConnectionInfos"), force , true));

            // Process the response
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <inheritdoc cref="ResetServerConnectionInfos" />
        public async Task ResetServerConnectionInfosAsync(bool force = false)
        {
            // Send the request and get the response
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("ServerInfo/ResetServerConnectionInfos"), force , true);
            
            // Process the response
            if (!response.IsSuccess)
                throw response.GetException();
        }
    /// <inheritdoc cref="TouchAsync"> />
        public void Touch()
        {
            // Send the request and get the response
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("ServerInfo/Touch"), new {  } , true));

            // Process the response
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <inheritdoc cref="Touch" />
        public async Task TouchAsync()
        {
            // Send the request and get the response
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("ServerInfo/Touch"), new {  } , true);
            
            // Process the response
            if (!response.IsSuccess)
                throw response.GetException();
        }
    /// <inheritdoc cref="KeepAliveAsync"> />
        public void KeepAlive(TimeSpan keepAlive)
        {
            // Send the request and get the response
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("ServerInfo/KeepAlive"), keepAlive , true));

            // Process the response
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <inheritdoc cref="KeepAlive" />
        public async Task KeepAliveAsync(TimeSpan keepAlive)
        {
            // Send the request and get the response
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("ServerInfo/KeepAlive"), keepAlive , true);
            
            // Process the response
            if (!response.IsSuccess)
                throw response.GetException();
        }
        #endregion
    }
}
