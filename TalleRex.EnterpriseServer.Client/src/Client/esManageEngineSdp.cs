/*
 * Client for endpoints under its own route: finishing an authorization exchange for an item, a
 * yes/no refresh-token check for an item, and listing, adding, updating and removing mapping
 * records. Each operation has a blocking method that runs the awaitable request through
 * AsyncHelpers.RunSync and an async twin that awaits it, and both post the same body to the same
 * path resolved by EnviromentHelper.GetUri. A failed response is turned into a thrown exception
 * from GetException. Otherwise the typed calls return Data, while update and remove use the
 * untyped overload and return nothing. No state is kept between calls.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base.ManageEngine;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Client
{
    public class esManageEngineSdp : ServiceProxy
    {
        public bool CompleteManageEngineSdpAuthorization(int itemId, string authorizationCode, string redirectUri)
        {
            // The anonymous object takes its property names from the parameters, so renaming
            // itemId, authorizationCode or redirectUri also renames what is sent. The bool comes
            // from the server's Data, and a false result is returned rather than thrown.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esManageEngineSdp/CompleteManageEngineSdpAuthorization"), new { itemId, authorizationCode, redirectUri }));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<bool> CompleteManageEngineSdpAuthorizationAsync(int itemId, string authorizationCode, string redirectUri)
        {
            var apiResponse = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esManageEngineSdp/CompleteManageEngineSdpAuthorization"), new { itemId, authorizationCode, redirectUri });

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public bool VerifyManageEngineSdpClientRefreshToken(int itemId)
        {
            // Unlike the authorization call, the item id is posted as a bare value rather than as
            // a named property of an object.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esManageEngineSdp/VerifyManageEngineSdpClientRefreshToken"), itemId));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<bool> VerifyManageEngineSdpClientRefreshTokenAsync(int itemId)
        {
            var apiResponse = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esManageEngineSdp/VerifyManageEngineSdpClientRefreshToken"), itemId);

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public IEnumerable<ManageEngineSdpConnectWiseMapping> GetManageEngineSdpConnectWiseMapping(int itemId)
        {
            // The mappings for one item come back typed as IEnumerable, and whatever Data holds is
            // returned without filtering or copying.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<IEnumerable<ManageEngineSdpConnectWiseMapping>, object>(EnviromentHelper.GetUri("esManageEngineSdp/GetManageEngineSdpConnectWiseMapping"), itemId));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<IEnumerable<ManageEngineSdpConnectWiseMapping>> GetManageEngineSdpConnectWiseMappingAsync(int itemId)
        {
            var apiResponse = await SendPostRequestAsync<IEnumerable<ManageEngineSdpConnectWiseMapping>, object>(EnviromentHelper.GetUri("esManageEngineSdp/GetManageEngineSdpConnectWiseMapping"), itemId);

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public int AddManageEngineSdpConnectWiseMapping(ManageEngineSdpConnectWiseMapping manageEngineSdpConnectWiseMapping)
        {
            // The whole mapping object is the body, with no separate item id, and the int in Data
            // is returned unchanged.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esManageEngineSdp/AddManageEngineSdpConnectWiseMapping"), manageEngineSdpConnectWiseMapping));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<int> AddManageEngineSdpConnectWiseMappingAsync(ManageEngineSdpConnectWiseMapping manageEngineSdpConnectWiseMapping)
        {
            var apiResponse = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esManageEngineSdp/AddManageEngineSdpConnectWiseMapping"), manageEngineSdpConnectWiseMapping);

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public void UpdateManageEngineSdpConnectWiseMapping(ManageEngineSdpConnectWiseMapping manageEngineSdpConnectWiseMapping)
        {
            // The untyped SendPostRequestAsync overload yields a plain ApiResponse with no Data,
            // so the method only checks for success and throws on failure.
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esManageEngineSdp/UpdateManageEngineSdpConnectWiseMapping"), manageEngineSdpConnectWiseMapping));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }
        }

        public async System.Threading.Tasks.Task UpdateManageEngineSdpConnectWiseMappingAsync(ManageEngineSdpConnectWiseMapping manageEngineSdpConnectWiseMapping)
        {
            ApiResponse apiResponse = await SendPostRequestAsync(EnviromentHelper.GetUri("esManageEngineSdp/UpdateManageEngineSdpConnectWiseMapping"), manageEngineSdpConnectWiseMapping);

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }
        }

        public void RemoveManageEngineSdpConnectWiseMapping(int itemId, int mappingId)
        {
            // Both ids go into one anonymous object whose property names come from the parameter
            // names, so renaming a parameter changes the body that is sent.
            ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esManageEngineSdp/RemoveManageEngineSdpConnectWiseMapping"), new { itemId, mappingId }));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }
        }

        public async System.Threading.Tasks.Task RemoveManageEngineSdpConnectWiseMappingAsync(int itemId, int mappingId)
        {
            // Same body as the blocking version; a failure surfaces as an exception only when the
            // returned task is awaited.
            ApiResponse apiResponse = await SendPostRequestAsync(EnviromentHelper.GetUri("esManageEngineSdp/RemoveManageEngineSdpConnectWiseMapping"), new { itemId, mappingId });

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }
        }
    }
}
