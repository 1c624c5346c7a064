using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Calls the JobSession operations of the server at the configured base path.
    /// </summary>
    public class JobSessionApi : ApiBase, IJobSessionApi
    {
        public JobSessionApi(string basePath) : base(basePath)
        {
        }

        public JobSessionApi(Configuration configuration = null) : base(configuration)
        {
        }

        public JobSessionChangesGetResponse JobSessionChangesGet(string jobType = null, int? limit = null, string from = null)
        {
            return JobSessionChangesGetWithHttpInfo(jobType, limit, from).Data;
        }

        public ApiResponse<JobSessionChangesGetResponse> JobSessionChangesGetWithHttpInfo(string jobType = null, int? limit = null, string from = null)
        {
            return Invoke<JobSessionChangesGetResponse>("JobSessionChangesGet", Method.Get, "/v6/JobSessions/Changes", null, Params("jobType", jobType, "limit", limit, "from", from), null);
        }

        public PageOfRESTJobSession JobSessionGet(Guid? jobId = null, string jobType = null, DateTime? endTimeLowerBound = null, DateTime? endTimeUpperBound = null, int? limit = null, int? offset = null)
        {
            return JobSessionGetWithHttpInfo(jobId, jobType, endTimeLowerBound, endTimeUpperBound, limit, offset).Data;
        }

        public ApiResponse<PageOfRESTJobSession> JobSessionGetWithHttpInfo(Guid? jobId = null, string jobType = null, DateTime? endTimeLowerBound = null, DateTime? endTimeUpperBound = null, int? limit = null, int? offset = null)
        {
            return Invoke<PageOfRESTJobSession>("JobSessionGet", Method.Get, "/v6/JobSessions", null, Params("jobId", jobId, "jobType", jobType, "endTimeLowerBound", endTimeLowerBound, "endTimeUpperBound", endTimeUpperBound, "limit", limit, "offset", offset), null);
        }

        public RESTJobSession JobSessionGetById(Guid? jobSessionsId)
        {
            return JobSessionGetByIdWithHttpInfo(jobSessionsId).Data;
        }

        public ApiResponse<RESTJobSession> JobSessionGetByIdWithHttpInfo(Guid? jobSessionsId)
        {
            return Invoke<RESTJobSession>("JobSessionGetById", Method.Get, "/v6/JobSessions/{jobSessionsId}", PathParams("JobSessionGetById", "jobSessionsId", jobSessionsId), null, null);
        }

        public async System.Threading.Tasks.Task<JobSessionChangesGetResponse> JobSessionChangesGetAsync(string jobType = null, int? limit = null, string from = null)
        {
            return (await JobSessionChangesGetAsyncWithHttpInfo(jobType, limit, from)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<JobSessionChangesGetResponse>> JobSessionChangesGetAsyncWithHttpInfo(string jobType = null, int? limit = null, string from = null)
        {
            return InvokeAsync<JobSessionChangesGetResponse>("JobSessionChangesGet", Method.Get, "/v6/JobSessions/Changes", null, Params("jobType", jobType, "limit", limit, "from", from), null);
        }

        public async System.Threading.Tasks.Task<PageOfRESTJobSession> JobSessionGetAsync(Guid? jobId = null, string jobType = null, DateTime? endTimeLowerBound = null, DateTime? endTimeUpperBound = null, int? limit = null, int? offset = null)
        {
            return (await JobSessionGetAsyncWithHttpInfo(jobId, jobType, endTimeLowerBound, endTimeUpperBound, limit, offset)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<PageOfRESTJobSession>> JobSessionGetAsyncWithHttpInfo(Guid? jobId = null, string jobType = null, DateTime? endTimeLowerBound = null, DateTime? endTimeUpperBound = null, int? limit = null, int? offset = null)
        {
            return InvokeAsync<PageOfRESTJobSession>("JobSessionGet", Method.Get, "/v6/JobSessions", null, Params("jobId", jobId, "jobType", jobType, "endTimeLowerBound", endTimeLowerBound, "endTimeUpperBound", endTimeUpperBound, "limit", limit, "offset", offset), null);
        }

        public async System.Threading.Tasks.Task<RESTJobSession> JobSessionGetByIdAsync(Guid? jobSessionsId)
        {
            return (await JobSessionGetByIdAsyncWithHttpInfo(jobSessionsId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTJobSession>> JobSessionGetByIdAsyncWithHttpInfo(Guid? jobSessionsId)
        {
            return InvokeAsync<RESTJobSession>("JobSessionGetById", Method.Get, "/v6/JobSessions/{jobSessionsId}", PathParams("JobSessionGetById", "jobSessionsId", jobSessionsId), null, null);
        }
    }
}
