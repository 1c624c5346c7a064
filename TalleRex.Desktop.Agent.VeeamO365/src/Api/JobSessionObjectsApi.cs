using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Calls the JobSessionObjects operations of the server at the configured base path.
    /// </summary>
    public class JobSessionObjectsApi : ApiBase, IJobSessionObjectsApi
    {
        public JobSessionObjectsApi(string basePath) : base(basePath)
        {
        }

        public JobSessionObjectsApi(Configuration configuration = null) : base(configuration)
        {
        }

        public PageOfRESTJobSessionObject JobSessionGetObjectsBySessionId(Guid? sessionId, int? offset = null, int? limit = null)
        {
            return JobSessionGetObjectsBySessionIdWithHttpInfo(sessionId, offset, limit).Data;
        }

        public ApiResponse<PageOfRESTJobSessionObject> JobSessionGetObjectsBySessionIdWithHttpInfo(Guid? sessionId, int? offset = null, int? limit = null)
        {
            return Invoke<PageOfRESTJobSessionObject>("JobSessionGetObjectsBySessionId", Method.Get, "/v6/JobSessions/{sessionId}/ProcessedObjects", PathParams("JobSessionGetObjectsBySessionId", "sessionId", sessionId), Params("offset", offset, "limit", limit), null);
        }

        public async System.Threading.Tasks.Task<PageOfRESTJobSessionObject> JobSessionGetObjectsBySessionIdAsync(Guid? sessionId, int? offset = null, int? limit = null)
        {
            return (await JobSessionGetObjectsBySessionIdAsyncWithHttpInfo(sessionId, offset, limit)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<PageOfRESTJobSessionObject>> JobSessionGetObjectsBySessionIdAsyncWithHttpInfo(Guid? sessionId, int? offset = null, int? limit = null)
        {
            return InvokeAsync<PageOfRESTJobSessionObject>("JobSessionGetObjectsBySessionId", Method.Get, "/v6/JobSessions/{sessionId}/ProcessedObjects", PathParams("JobSessionGetObjectsBySessionId", "sessionId", sessionId), Params("offset", offset, "limit", limit), null);
        }
    }
}
