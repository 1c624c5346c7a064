using System.Data;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esScheduler call of the portal's schedules grid: it posts its arguments, by name, to the enterprise
    /// server's action of that name (-1 for enabledFilter/lastResultFilter keeps every row).
    /// </summary>
    public partial class esScheduler
    {
        public DataSet GetSchedulesPaged(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, int enabledFilter, int lastResultFilter = -1)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esScheduler/GetSchedulesPaged"),
                new { packageId, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows, enabledFilter, lastResultFilter }));
            return response.EnsureSuccessWithData();
        }
    }
}
