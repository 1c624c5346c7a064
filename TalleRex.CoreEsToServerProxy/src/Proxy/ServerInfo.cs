/*
 * Wraps a set of server information and maintenance endpoints as blocking calls. Each method gets
 * an address from EnviromentHelper and sends a GET or POST through the ServiceProxy base. It waits
 * for the reply through AsyncHelpers.RunSync and throws a plain Exception carrying
 * ApiResponse.Error when IsSuccess is false. Methods with a result return apiResponse.Data, and
 * the void ones only check for success. The class declares no fields of its own, so calls need no
 * set order here.
 */
using System;
using TalleRex.Providers.Base.Core;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Common;
using TalleRex.Base.Core.Web;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// The base class supplies SendGetRequestAsync and SendPostRequestAsync, which every method
    /// below calls.
    /// </summary>
    public class ServerInfo : ServiceProxy
    {
        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.GetServerInfo returned a message with error: Error</exception>
        public ServerConnectionInfoInstance GetServerInfo()
        {
            // RunSync hands back the finished ApiResponse, so the caller waits for the request to
            // complete. The generic argument sets the type that Data is read as.
            ApiResponse<ServerConnectionInfoInstance> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<ServerConnectionInfoInstance>(EnviromentHelper.GetServerInfoApi));
            // The success check comes before Data is read, so a failed call never returns Data and
            // surfaces only the Error text as the exception message.
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.UpgradeServerTo1p1 returned a message with error: Error</exception>
        public void UpgradeServerTo1p1(ProxySettings proxySettings, string password)
        {
            // proxySettings and password go as the two properties of one anonymous object body.
            // The non-generic post returns an ApiResponse without Data, so only success is
            // checked.
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpgradeServerTo1p1, new { proxySettings, password }));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.Echo returned a message with error: Error</exception>
        public string Echo(string message)
        {
            // message is passed into EnviromentHelper.Echo, which builds the request address, so
            // the text travels in the GET address and not in a body.
            ApiResponse<string> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.Echo(message)));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.EchoBytes returned a message with error: Error</exception>
        public byte[] EchoBytes(byte[] message)
        {
            // Unlike Echo, the bytes go as a POST body. The first type argument is the reply type
            // and the second is the body type, and both are byte[] here.
            ApiResponse<byte[]> apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], byte[]>(EnviromentHelper.EchoBytes, message));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.SecureEcho returned a message with error: Error</exception>
        public string SecureEcho(string message)
        {
            // Same flow as Echo, with the address built by EnviromentHelper.SecureEcho.
            ApiResponse<string> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.SecureEcho(message)));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.GetHealth returned a message with error: Error</exception>
        public ServerHealth GetHealth()
        {
            ApiResponse<ServerHealth> apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<ServerHealth>(EnviromentHelper.GetHealth));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

            return apiResponse.Data;
        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.ResetEncryptionKey returned a message with error: Error</exception>
        public void ResetEncryptionKey()
        {
            // An empty anonymous object is posted, so the request has a body with no properties.
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ResetEncryptionKey, new { }));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.ResetServerConnectionInfos returned a message with error: Error</exception>
        public void ResetServerConnectionInfos(bool force = false)
        {
            // force is posted as a bare boolean, not wrapped in an object. With the default, false
            // is sent.
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ResetServerConnectionInfos, force));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.SetServerBindings returned a message with error: Error</exception>
        public void SetServerBindings(
            Bindings? bindings,
            int? HttpPort = null,
            int? HttpsPort = null,
            int? NetTcpPort = null,
            System.Security.Cryptography.X509Certificates.X509Certificate httpsCertificate = null,
            System.Security.Cryptography.X509Certificates.X509Certificate tcpCertificate = null,
            bool? allowUnsafeCertificates = null)
        {
            // Property names in this object come from the parameter names, so HttpPort, HttpsPort
            // and NetTcpPort keep their capitals beside the lower-case ones. Renaming a parameter
            // renames the posted field. Parameters left at their null defaults are still included
            // as null properties.
            var args = new
            {
                bindings,
                HttpPort,
                HttpsPort,
                NetTcpPort,
                httpsCertificate,
                tcpCertificate,
                allowUnsafeCertificates,
            };
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetServerBindings, args));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.Touch returned a message with error: Error</exception>
        public void Touch()
        {
            // Only success matters here, since the non-generic GET reads no Data.
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.Touch));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

        }

        /// <exception cref="Exception">Method TalleRex.CoreEsToServerProxy.Proxy.ServerInfo.KeepAlive returned a message with error: Error</exception>
        public void KeepAlive(TimeSpan keepAlive)
        {
            // The keepAlive span is placed into the address by EnviromentHelper.KeepAlive rather
            // than sent as a body.
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.KeepAlive(keepAlive)));
            if (!apiResponse.IsSuccess)
                throw new Exception(apiResponse.Error);

        }
    }
}
