using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The Skype Online users page of the portal's grid, on the route and body of 036's esMicrosoftOnlineServicesController
    /// (only 023's older microsoftonlineservices.asmx serves it): the grid answers as the server answers.
    /// </summary>
    public partial class esMicrosoftOnlineServices
    {
        public SkypeOnlineUsersPagedResult GetSkypeOnlineUsersPaged(int itemId, string sortColumn, string sortDirection, int startRow, int count)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SkypeOnlineUsersPagedResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetSkypeOnlineUsersPaged"), new { itemId, sortColumn, sortDirection, startRow, count }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }
    }
}
