using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Calls the JobSessionLog operations of the server at the configured base path.
    /// </summary>
    public class JobSessionLogApi : ApiBase, IJobSessionLogApi
    {
        public JobSessionLogApi(string basePath) : base(basePath)
        {
        }

        public JobSessionLogApi(Configuration configuration = null) : base(configuration)
        {
        }

        public PageOfRESTLogItem JobSessionLogGetBatchBySessionId(Guid? sessionId, int? offset = null, int? limit = null)
        {
            return JobSessionLogGetBatchBySessionIdWithHttpInfo(sessionId, offset, limit).Data;
        }

        public ApiResponse<PageOfRESTLogItem> JobSessionLogGetBatchBySessionIdWithHttpInfo(Guid? sessionId, int? offset = null, int? limit = null)
        {
            return Invoke<PageOfRESTLogItem>("JobSessionLogGetBatchBySessionId", Method.Get, "/v6/JobSessions/{sessionId}/LogItems", PathParams("JobSessionLogGetBatchBySessionId", "sessionId", sessionId), Params("offset", offset, "limit", limit), null);
        }

        public RESTLogItem JobSessionLogGetBatchBySessionIdByLogItemId(Guid? sessionId, Guid? logItemId)
        {
            return JobSessionLogGetBatchBySessionIdByLogItemIdWithHttpInfo(sessionId, logItemId).Data;
        }

        public ApiResponse<RESTLogItem> JobSessionLogGetBatchBySessionIdByLogItemIdWithHttpInfo(Guid? sessionId, Guid? logItemId)
        {
            return Invoke<RESTLogItem>("JobSessionLogGetBatchBySessionIdByLogItemId", Method.Get, "/v6/JobSessions/{sessionId}/LogItems/{logItemId}", PathParams("JobSessionLogGetBatchBySessionIdByLogItemId", "sessionId", sessionId, "logItemId", logItemId), null, null);
        }

        public async System.Threading.Tasks.Task<PageOfRESTLogItem> JobSessionLogGetBatchBySessionIdAsync(Guid? sessionId, int? offset = null, int? limit = null)
        {
            return (await JobSessionLogGetBatchBySessionIdAsyncWithHttpInfo(sessionId, offset, limit)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<PageOfRESTLogItem>> JobSessionLogGetBatchBySessionIdAsyncWithHttpInfo(Guid? sessionId, int? offset = null, int? limit = null)
        {
            return InvokeAsync<PageOfRESTLogItem>("JobSessionLogGetBatchBySessionId", Method.Get, "/v6/JobSessions/{sessionId}/LogItems", PathParams("JobSessionLogGetBatchBySessionId", "sessionId", sessionId), Params("offset", offset, "limit", limit), null);
        }

        public async System.Threading.Tasks.Task<RESTLogItem> JobSessionLogGetBatchBySessionIdByLogItemIdAsync(Guid? sessionId, Guid? logItemId)
        {
            return (await JobSessionLogGetBatchBySessionIdByLogItemIdAsyncWithHttpInfo(sessionId, logItemId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTLogItem>> JobSessionLogGetBatchBySessionIdByLogItemIdAsyncWithHttpInfo(Guid? sessionId, Guid? logItemId)
        {
            return InvokeAsync<RESTLogItem>("JobSessionLogGetBatchBySessionIdByLogItemId", Method.Get, "/v6/JobSessions/{sessionId}/LogItems/{logItemId}", PathParams("JobSessionLogGetBatchBySessionIdByLogItemId", "sessionId", sessionId, "logItemId", logItemId), null, null);
        }
    }
}
