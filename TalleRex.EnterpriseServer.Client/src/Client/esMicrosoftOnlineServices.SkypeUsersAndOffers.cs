using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The Skype Online users page and user plans of the portal's grids, whether a Microsoft Online service still holds its older Msol settings (its provider settings form), and the offer price list import,, on the routes and bodies of TalleRex.EnterpriseServer.WebServices's
    /// esMicrosoftOnlineServicesController (only TalleRex.EnterpriseServer's older microsoftonlineservices.asmx serves them): each grid
    /// answers as the server answers.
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

        public bool IsExistsMsolServiceProperties(int serviceId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsExistsMsolServiceProperties"), new { serviceId }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        public TalleRex.Providers.Base.ResultObjects.ResultObject ImportO365Offers(TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer[] offers)
        {
            // TalleRex.EnterpriseServer.WebServices takes the offers as the whole body.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/ImportO365Offers"), offers, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        public SkypeOnlineUserPlan[] GetSkypeOnlineUserPlans(int itemId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SkypeOnlineUserPlan[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetSkypeOnlineUserPlans"), new { itemId }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }
    }
}
