using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The portal's RestoreEncryption screen restores the master key through esAuthentication; the enterprise server
    /// serves it as esSystem/RestoreMasterKeyWithPassword (the password as the body, as esSystem sends it). It answers
    /// nothing: true when it succeeded, its error thrown otherwise.
    /// </summary>
    public partial class esAuthentication : ServiceProxy
    {
        public bool RestoreMasterKeyWithPassword(string password)
        {
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esSystem/RestoreMasterKeyWithPassword"), password, true, default));
            if (!response.IsSuccess)
                throw response.GetException();
            return true;
        }
    }
}
