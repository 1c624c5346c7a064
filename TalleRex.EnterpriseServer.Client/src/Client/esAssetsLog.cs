/*
 * Fetches one page of log entries for an asset by posting the asset id with filter, sort and
 * paging arguments to a single server endpoint. A blocking method and an awaitable one send the
 * same request. Each turns a failed response into a thrown exception.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.AssetManager;

namespace TalleRex.EnterpriseServer.Client
{
    public class esAssetsLog : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {

        public AssetsLogPaged GetAssetsLogsPaged(int assetId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Blocks the calling thread until the async request completes. The payload's property
            // names must match the awaitable method's payload.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AssetsLogPaged, object>(this.EnviromentHelper.GetUri("esAssetsLog/GetAssetsLogsPaged"), new { assetId = assetId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows }));
            // Failure reaches callers only as the exception from the response, never as a returned
            // value.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Awaits the same request instead of blocking, so edits to the payload or endpoint belong
        /// in both methods.
        /// </summary>
        public async System.Threading.Tasks.Task<AssetsLogPaged> GetAssetsLogsPagedAsync(int assetId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var result = await SendPostRequestAsync<AssetsLogPaged, object>(this.EnviromentHelper.GetUri("esAssetsLog/GetAssetsLogsPaged"), new { assetId = assetId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
    }
}
