using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.EnterpriseServer.Client
{
    // The call forms of the post that esOrganizations and esMicrosoftOnlineServices use: the body named args and the
    // flags withCredentials and RunTransaction, which change nothing (the configured credentials go with every request
    // and no server reads RunTransaction); the non-generic post has no text form, so its body is always JSON.

    public partial class esOrganizations
    {
        protected Task<ApiResponse> SendPostRequestAsync(Uri uri, object args, bool withCredentials = false,
            bool useJsonSerialization = true, bool RunTransaction = false)
            => base.SendPostRequestAsync(uri, args);
    }

    public partial class esMicrosoftOnlineServices
    {
        protected Task<ApiResponse> SendPostRequestAsync(Uri uri, object args, bool withCredentials = false,
            bool useJsonSerialization = true, bool RunTransaction = false)
            => base.SendPostRequestAsync(uri, args);

        // The cancellation token stands fourth, as in the base's form: esMicrosoftOnlineServices.GroupsGuestsAndIntunePolicies passes (uri, body, true, default).
        protected Task<ApiResponse<TResult>> SendPostRequestAsync<TResult, TBody>(Uri uri, TBody args, bool withCredentials = false,
            System.Threading.CancellationToken cancellationToken = default, bool useJsonSerialization = true, bool RunTransaction = false)
            => base.SendPostRequestAsync<TResult, TBody>(uri, args, cancellationToken: cancellationToken, useJsonSerialization: useJsonSerialization);
    }

    // esEcommerce's form: the flag needAuthentication, which changes nothing either (see the base's generic post).
    public partial class esEcommerce
    {
        protected Task<ApiResponse> SendPostRequestAsync(Uri uri, object data, bool needAuthentication)
            => base.SendPostRequestAsync(uri, data);
    }

    // esWindowsAgent's form: the generic post on a Uri with the body named data (the base's Uri form names it body).
    public partial class esWindowsAgent
    {
        protected Task<ApiResponse<TResult>> SendPostRequestAsync<TResult>(Uri uri, object data)
            => base.SendPostRequestAsync<TResult>(uri, data);
    }
}
