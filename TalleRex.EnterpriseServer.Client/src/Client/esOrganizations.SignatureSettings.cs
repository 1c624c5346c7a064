using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esOrganizations : ServiceProxy
    {
        /// <summary>
        /// The form the portal's email signature page calls: the settings alone, so the service's
        /// updateAccountsWithoutSignatures is left out (false) and only accounts that have a signature are updated.
        /// </summary>
        public void UpdateOrganizationEmailSignatureSettings(int itemId, EmailSignatureSettings settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationEmailSignatureSettings"), new { itemId, settings }));
            if (!response.IsSuccess)
                throw response.GetException();
        }
    }
}
