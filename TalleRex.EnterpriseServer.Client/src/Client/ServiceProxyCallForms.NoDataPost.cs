using System;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.EnterpriseServer.Client
{
    // The post whose answer carries no data, in the forms of esWindowsAgent.DeviceCommands (SendPostRequestAsync<int>(uri, deviceId))
    // and esMicrosoftOnlineServices.GroupsGuestsAndIntunePolicies (with appendApiKey and a cancellation token, always given): the type argument
    // names the body, and only IsSuccess is read.
    public partial class esWindowsAgent
    {
        protected Task<ApiResponse> SendPostRequestAsync<TBody>(Uri uri, TBody data)
            => base.SendPostRequestAsync(uri, data);
    }

    public partial class esMicrosoftOnlineServices
    {
        protected Task<ApiResponse> SendPostRequestAsync<TBody>(Uri uri, TBody data, bool appendApiKey, CancellationToken cancellationToken)
            => base.SendPostRequestAsync(uri, data, appendApiKey, cancellationToken);
    }
}
