using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using System.Linq;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The portal's proxy of the enterprise server's esScheduler service: each method posts its
    /// arguments, by name, to "esScheduler/&lt;method&gt;" and throws the server's error when the call fails.
    /// </summary>
    public partial class esScheduler : ServiceProxy
    {
        public ScheduleInfo GetScheduleByTask(string taskId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ScheduleInfo, object>(EnviromentHelper.GetUri("esScheduler/GetScheduleByTask"), new { taskId }));
            return response.EnsureSuccessWithData();
        }

        public DataSet GetSchedules(int packageId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esScheduler/GetSchedules"), new { packageId }));
            return response.EnsureSuccessWithData();
        }

        public ScheduleTaskParameterInfo[] GetScheduleParameters(string taskId, int scheduleId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ScheduleTaskParameterInfo[], object>(EnviromentHelper.GetUri("esScheduler/GetScheduleParameters"), new { taskId, scheduleId }));
            return response.EnsureSuccessWithData();
        }

        public int AddSchedule(ScheduleInfo schedule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esScheduler/AddSchedule"), new { schedule }));
            return response.EnsureSuccessWithData();
        }

        public int AddScheduleWithNoRestrictions(ScheduleInfo schedule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esScheduler/AddScheduleWithNoRestrictions"), new { schedule }));
            return response.EnsureSuccessWithData();
        }

        public int UpdateScheduleWithNoRestrictions(ScheduleInfo schedule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esScheduler/UpdateScheduleWithNoRestrictions"), new { schedule }));
            return response.EnsureSuccessWithData();
        }

        public int DeleteSchedule(int scheduleId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esScheduler/DeleteSchedule"), new { scheduleId }));
            return response.EnsureSuccessWithData();
        }

        public int DeleteScheduleWithNoRestrictions(int scheduleId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esScheduler/DeleteScheduleWithNoRestrictions"), new { scheduleId }));
            return response.EnsureSuccessWithData();
        }

        public ScheduleInfo[] GetSchedulesByTask(int packageId, string taskId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ScheduleInfo[], object>(EnviromentHelper.GetUri("esScheduler/GetSchedulesByTask"), new { packageId, taskId }));
            return response.EnsureSuccessWithData();
        }
    }
}
