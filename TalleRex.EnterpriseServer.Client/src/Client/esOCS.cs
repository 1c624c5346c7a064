using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esOCS calls of the portal's OCS users grid, on the routes and bodies of TalleRex.EnterpriseServer.WebServices's esOCSController (esOCS/X).
    /// No controller of TalleRex.EnterpriseServer serves them: the grid answers as the server answers.
    /// </summary>
    public partial class esOCS : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        public OCSUsersPagedResult GetOCSUsersPaged(int itemId, string sortColumn, string sortDirection, string name, string email, int startRow, int maximumRows)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<OCSUsersPagedResult, object>(
                EnviromentHelper.GetUri("esOCS/GetOCSUsersPaged"), new { itemId, sortColumn, sortDirection, name, email, startRow, maximumRows }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        public IntResult GetOCSUserCount(int itemId, string name, string email)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntResult, object>(
                EnviromentHelper.GetUri("esOCS/GetOCSUserCount"), new { itemId, name, email }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }
    }
}
