using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.Providers.Base.Core;
using TalleRex.Providers.Base.OS;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The portal's proxy of the enterprise server's esFiles service: each method posts its
    /// arguments, by name, to "esFiles/&lt;method&gt;" and throws the server's error when the call fails.
    /// </summary>
    public class esFiles : ServiceProxy
    {
        public SystemSettings GetFileManagerSettings()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemSettings, object>(EnviromentHelper.GetUri("esFiles/GetFileManagerSettings"), new { }));
            return response.EnsureSuccessWithData();
        }

        public SystemFile[] GetFiles(int packageId, string path, bool includeFiles)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemFile[], object>(EnviromentHelper.GetUri("esFiles/GetFiles"), new { packageId, path, includeFiles }));
            return response.EnsureSuccessWithData();
        }

        public byte[] GetFileBinaryChunk(int packageId, string path, int offset, int length)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esFiles/GetFileBinaryChunk"), new { packageId, path, offset, length }));
            return response.EnsureSuccessWithData();
        }
    }
}
