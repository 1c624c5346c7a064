/*
 * Client for three endpoints under the esMCP path: the tool list, one tool's details and a tool
 * count. Each is offered as a blocking method and an awaitable twin that post the same body to the
 * same relative path resolved by EnviromentHelper.GetUri. A failed response is turned into a
 * thrown exception from GetException; otherwise its Data is returned. The class keeps no state of
 * its own, so the methods can be called in any order.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Models;

namespace TalleRex.EnterpriseServer.Client
{
    public class esMCP : ServiceProxy
    {
        public McpToolInfo[] GetAvailableTools()
        {
            // The empty anonymous object is sent only so the request has a body; the blocking form
            // wraps the awaitable call in AsyncHelpers.RunSync and works with the response it
            // yields.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<McpToolInfo[], object>(EnviromentHelper.GetUri("esMCP/GetAvailableTools"), new { }));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<McpToolInfo[]> GetAvailableToolsAsync()
        {
            var apiResponse = await SendPostRequestAsync<McpToolInfo[], object>(EnviromentHelper.GetUri("esMCP/GetAvailableTools"), new { });

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public McpToolDetail GetToolDetails(string toolName)
        {
            // The tool name is posted as the whole body rather than as a named property of an
            // object, unlike the anonymous-object bodies used for multi-value calls.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<McpToolDetail, object>(EnviromentHelper.GetUri("esMCP/GetToolDetails"), toolName));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<McpToolDetail> GetToolDetailsAsync(string toolName)
        {
            var apiResponse = await SendPostRequestAsync<McpToolDetail, object>(EnviromentHelper.GetUri("esMCP/GetToolDetails"), toolName);

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public int GetToolCount()
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMCP/GetToolCount"), new { }));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<int> GetToolCountAsync()
        {
            var apiResponse = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMCP/GetToolCount"), new { });

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
    }
}
