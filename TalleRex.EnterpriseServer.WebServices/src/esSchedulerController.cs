using System;
using System.Web;
using System.Collections.Generic;
using System.Web.Services;
using TalleRex.Providers.DNS;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.Core.Web;
using System.Data;
using System.Web.Http;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace TalleRex.EnterpriseServer.WebServices
{
    [SecurityPolicy("ServerPolicy")]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough()]
    [DesignerCategory("")]
    [ToolboxItem(false)]
    [RoutePrefix("esScheduler")]
    public class esSchedulerController : ApiController
    {
        esScheduler _service = new esScheduler();
        [HttpGet]
        [Route("GetSchedulerTime")]
        public DateTime GetSchedulerTime()
        {
            return _service.GetSchedulerTime();
        }

        [HttpGet]
        [Route("GetScheduleTasks/{userID}")]
        public List<ScheduleTaskInfo> GetScheduleTasks(int userID)
        {
            return _service.GetScheduleTasks(userID);
        }

        [HttpGet]
        [Route("GetScheduleByTask/{taskId}")]
        public ScheduleInfo GetScheduleByTask(string taskId)
        {
            return _service.GetScheduleByTask(taskId);
        }
        [HttpGet]
        [Route("GetSchedulesByTask/{taskId}")]
        public List<ScheduleInfo> GetSchedulesByTask(string taskId)
        {
            return _service.GetSchedulesByTask(taskId);
        }

       [HttpGet]
       [Route("GetSchedules/{userId}")]
        public System.Data.DataSet GetSchedules(int userId)
        {
            return _service.GetSchedules(userId);
        }

        [HttpPost]
        [Route("GetSchedulesPaged")]
        public System.Data.DataSet GetSchedulesPaged([FromBody] GetSchedulesPagedArgs body)
        {
            return _service.GetSchedulesPaged(body.packageId, body.recursive, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [HttpGet]
        [Route("GetSchedule/{scheduleId}")]
        [MethodAccess("SpaceScheduledTasks", TalleRex.EnterpriseServer.RoleAccessType.View)]
        public ScheduleInfo GetSchedule(int scheduleId)
        {
            return _service.GetSchedule(scheduleId);
        }

        [HttpGet]
        [Route("GetScheduleParameters/{taskId}/{scheduleId}")]
        public List<ScheduleTaskParameterInfo> GetScheduleParameters(string taskId, int scheduleId)
        {
            return _service.GetScheduleParameters(taskId, scheduleId);
        }

        [HttpGet]
        [Route("GetScheduleTaskViewConfigurations/{taskId}")]
        public List<ScheduleTaskViewConfiguration> GetScheduleTaskViewConfigurations(string taskId)
        {
            return _service.GetScheduleTaskViewConfigurations(taskId);
        }

        [HttpPost]
        [Route("GetScheduleTaskViewConfiguration/{taskId}")]
        public ScheduleTaskViewConfiguration GetScheduleTaskViewConfiguration(string taskId, [FromBody] string environment)
        {
            return _service.GetScheduleTaskViewConfiguration(taskId, environment);
        }

        [HttpGet]
        [Route("StartSchedule/{scheduleId}")]
        [MethodAccess("SpaceScheduledTasks", TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public int StartSchedule(int scheduleId)
        {
            return _service.StartSchedule(scheduleId);
        }

        [HttpGet]
        [Route("StopSchedule/{scheduleId}")]
        [MethodAccess("SpaceScheduledTasks", TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public int StopSchedule(int scheduleId)
        {
            return _service.StopSchedule(scheduleId);
        }
        [HttpPost]
        [Route("AddSchedule")]
        [MethodAccess("SpaceScheduledTasks", TalleRex.EnterpriseServer.RoleAccessType.Update | TalleRex.EnterpriseServer.RoleAccessType.Add)]
        public int AddSchedule([FromBody] ScheduleInfo schedule)
        {
            return _service.AddSchedule(schedule);
        }

        [HttpPost]
        [Route("AddScheduleWithNoRestrictions")]
        public int AddScheduleWithNoRestrictions([FromBody] ScheduleInfo schedule)
        {
            return _service.AddScheduleWithNoRestrictions(schedule);
        }

        [HttpPatch]
        [Route("UpdateSchedule")]
        [MethodAccess("SpaceScheduledTasks", TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public int UpdateSchedule([FromBody] ScheduleInfo schedule)
        {
            return _service.UpdateSchedule(schedule);
        }

        [HttpPatch]
        [Route("UpdateScheduleWithNoRestrictions")]
        public int UpdateScheduleWithNoRestrictions([FromBody] ScheduleInfo schedule)
        {
            return _service.UpdateScheduleWithNoRestrictions(schedule);
        }

        [HttpDelete]
        [Route("DeleteSchedule/{scheduleId}")]
        [MethodAccess("SpaceScheduledTasks", TalleRex.EnterpriseServer.RoleAccessType.Update | TalleRex.EnterpriseServer.RoleAccessType.Delete)]
        public int DeleteSchedule(int scheduleId)
        {
            return _service.DeleteSchedule(scheduleId);
        }

        [HttpDelete]
        [Route("DeleteScheduleWithNoRestrictions/{scheduleId}")]
        public int DeleteScheduleWithNoRestrictions(int scheduleId)
        {
            return _service.DeleteScheduleWithNoRestrictions(scheduleId);
        }

        [FromBody]
        public class GetSchedulesPagedArgs
        {
            public int packageId;
            public bool recursive;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

    }
}
