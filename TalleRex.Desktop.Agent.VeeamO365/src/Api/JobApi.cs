using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Calls the Job operations of the server at the configured base path.
    /// </summary>
    public class JobApi : ApiBase, IJobApi
    {
        public JobApi(string basePath) : base(basePath)
        {
        }

        public JobApi(Configuration configuration = null) : base(configuration)
        {
        }

        public RESTJob JobAdd(RESTJob body, Guid? organizationId)
        {
            return JobAddWithHttpInfo(body, organizationId).Data;
        }

        public ApiResponse<RESTJob> JobAddWithHttpInfo(RESTJob body, Guid? organizationId)
        {
            return Invoke<RESTJob>("JobAdd", Method.Post, "/v6/Organizations/{organizationId}/Jobs", PathParams("JobAdd", "organizationId", organizationId), null, body);
        }

        public void JobAddExcludedItems(List<RESTJobItemComposed> body, Guid? jobId)
        {
            JobAddExcludedItemsWithHttpInfo(body, jobId);
        }

        public ApiResponse<Object> JobAddExcludedItemsWithHttpInfo(List<RESTJobItemComposed> body, Guid? jobId)
        {
            return Invoke<Object>("JobAddExcludedItems", Method.Post, "/v6/Jobs/{jobId}/ExcludedItems", PathParams("JobAddExcludedItems", "jobId", jobId), null, body);
        }

        public void JobAddSelectedItems(List<RESTJobItemComposed> body, Guid? jobId)
        {
            JobAddSelectedItemsWithHttpInfo(body, jobId);
        }

        public ApiResponse<Object> JobAddSelectedItemsWithHttpInfo(List<RESTJobItemComposed> body, Guid? jobId)
        {
            return Invoke<Object>("JobAddSelectedItems", Method.Post, "/v6/Jobs/{jobId}/SelectedItems", PathParams("JobAddSelectedItems", "jobId", jobId), null, body);
        }

        public void JobDisableAction(Guid? jobId)
        {
            JobDisableActionWithHttpInfo(jobId);
        }

        public ApiResponse<Object> JobDisableActionWithHttpInfo(Guid? jobId)
        {
            return Invoke<Object>("JobDisableAction", Method.Post, "/v6/Jobs/{jobId}/Disable", PathParams("JobDisableAction", "jobId", jobId), null, null);
        }

        public void JobEnableAction(Guid? jobId)
        {
            JobEnableActionWithHttpInfo(jobId);
        }

        public ApiResponse<Object> JobEnableActionWithHttpInfo(Guid? jobId)
        {
            return Invoke<Object>("JobEnableAction", Method.Post, "/v6/Jobs/{jobId}/Enable", PathParams("JobEnableAction", "jobId", jobId), null, null);
        }

        public RESTRestoreSession JobExploreAction(RESTExploreOptions body, Guid? jobId)
        {
            return JobExploreActionWithHttpInfo(body, jobId).Data;
        }

        public ApiResponse<RESTRestoreSession> JobExploreActionWithHttpInfo(RESTExploreOptions body, Guid? jobId)
        {
            return Invoke<RESTRestoreSession>("JobExploreAction", Method.Post, "/v6/Jobs/{jobId}/Explore", PathParams("JobExploreAction", "jobId", jobId), null, body);
        }

        public List<RESTJob> JobGet()
        {
            return JobGetWithHttpInfo().Data;
        }

        public ApiResponse<List<RESTJob>> JobGetWithHttpInfo()
        {
            return Invoke<List<RESTJob>>("JobGet", Method.Get, "/v6/Jobs", null, null, null);
        }

        public RESTJob JobGetById(Guid? jobId)
        {
            return JobGetByIdWithHttpInfo(jobId).Data;
        }

        public ApiResponse<RESTJob> JobGetByIdWithHttpInfo(Guid? jobId)
        {
            return Invoke<RESTJob>("JobGetById", Method.Get, "/v6/Jobs/{jobId}", PathParams("JobGetById", "jobId", jobId), null, null);
        }

        public List<RESTJob> JobGetByOrganizationId(Guid? organizationId)
        {
            return JobGetByOrganizationIdWithHttpInfo(organizationId).Data;
        }

        public ApiResponse<List<RESTJob>> JobGetByOrganizationIdWithHttpInfo(Guid? organizationId)
        {
            return Invoke<List<RESTJob>>("JobGetByOrganizationId", Method.Get, "/v6/Organizations/{organizationId}/Jobs", PathParams("JobGetByOrganizationId", "organizationId", organizationId), null, null);
        }

        public RESTCopyJob JobGetCopyJobByBackupJob(Guid? jobId)
        {
            return JobGetCopyJobByBackupJobWithHttpInfo(jobId).Data;
        }

        public ApiResponse<RESTCopyJob> JobGetCopyJobByBackupJobWithHttpInfo(Guid? jobId)
        {
            return Invoke<RESTCopyJob>("JobGetCopyJobByBackupJob", Method.Get, "/v6/Jobs/{jobId}/CopyJob", PathParams("JobGetCopyJobByBackupJob", "jobId", jobId), null, null);
        }

        public RESTJobItemComposed JobGetExcludedItem(Guid? jobId, string itemId)
        {
            return JobGetExcludedItemWithHttpInfo(jobId, itemId).Data;
        }

        public ApiResponse<RESTJobItemComposed> JobGetExcludedItemWithHttpInfo(Guid? jobId, string itemId)
        {
            return Invoke<RESTJobItemComposed>("JobGetExcludedItem", Method.Get, "/v6/Jobs/{jobId}/ExcludedItems/{itemId}", PathParams("JobGetExcludedItem", "jobId", jobId, "itemId", itemId), null, null);
        }

        public List<RESTJobItemComposed> JobGetExcludedItems(Guid? jobId)
        {
            return JobGetExcludedItemsWithHttpInfo(jobId).Data;
        }

        public ApiResponse<List<RESTJobItemComposed>> JobGetExcludedItemsWithHttpInfo(Guid? jobId)
        {
            return Invoke<List<RESTJobItemComposed>>("JobGetExcludedItems", Method.Get, "/v6/Jobs/{jobId}/ExcludedItems", PathParams("JobGetExcludedItems", "jobId", jobId), null, null);
        }

        public RESTJobItemComposed JobGetSelectedItem(Guid? jobId, string itemId)
        {
            return JobGetSelectedItemWithHttpInfo(jobId, itemId).Data;
        }

        public ApiResponse<RESTJobItemComposed> JobGetSelectedItemWithHttpInfo(Guid? jobId, string itemId)
        {
            return Invoke<RESTJobItemComposed>("JobGetSelectedItem", Method.Get, "/v6/Jobs/{jobId}/SelectedItems/{itemId}", PathParams("JobGetSelectedItem", "jobId", jobId, "itemId", itemId), null, null);
        }

        public List<RESTJobItemComposed> JobGetSelectedItems(Guid? jobId)
        {
            return JobGetSelectedItemsWithHttpInfo(jobId).Data;
        }

        public ApiResponse<List<RESTJobItemComposed>> JobGetSelectedItemsWithHttpInfo(Guid? jobId)
        {
            return Invoke<List<RESTJobItemComposed>>("JobGetSelectedItems", Method.Get, "/v6/Jobs/{jobId}/SelectedItems", PathParams("JobGetSelectedItems", "jobId", jobId), null, null);
        }

        public void JobRemove(Guid? jobId)
        {
            JobRemoveWithHttpInfo(jobId);
        }

        public ApiResponse<Object> JobRemoveWithHttpInfo(Guid? jobId)
        {
            return Invoke<Object>("JobRemove", Method.Delete, "/v6/Jobs/{jobId}", PathParams("JobRemove", "jobId", jobId), null, null);
        }

        public void JobRemoveExcludedItems(Guid? jobId, string ids)
        {
            JobRemoveExcludedItemsWithHttpInfo(jobId, ids);
        }

        public ApiResponse<Object> JobRemoveExcludedItemsWithHttpInfo(Guid? jobId, string ids)
        {
            return Invoke<Object>("JobRemoveExcludedItems", Method.Delete, "/v6/Jobs/{jobId}/ExcludedItems", PathParams("JobRemoveExcludedItems", "jobId", jobId), Params("ids", ids), null);
        }

        public void JobRemoveSelectedItems(Guid? jobId, string ids)
        {
            JobRemoveSelectedItemsWithHttpInfo(jobId, ids);
        }

        public ApiResponse<Object> JobRemoveSelectedItemsWithHttpInfo(Guid? jobId, string ids)
        {
            return Invoke<Object>("JobRemoveSelectedItems", Method.Delete, "/v6/Jobs/{jobId}/SelectedItems", PathParams("JobRemoveSelectedItems", "jobId", jobId), Params("ids", ids), null);
        }

        public void JobStartAction(RESTStartJobOptions body, Guid? jobId)
        {
            JobStartActionWithHttpInfo(body, jobId);
        }

        public ApiResponse<Object> JobStartActionWithHttpInfo(RESTStartJobOptions body, Guid? jobId)
        {
            return Invoke<Object>("JobStartAction", Method.Post, "/v6/Jobs/{jobId}/Start", PathParams("JobStartAction", "jobId", jobId), null, body);
        }

        public void JobStopAction(Guid? jobId)
        {
            JobStopActionWithHttpInfo(jobId);
        }

        public ApiResponse<Object> JobStopActionWithHttpInfo(Guid? jobId)
        {
            return Invoke<Object>("JobStopAction", Method.Post, "/v6/Jobs/{jobId}/Stop", PathParams("JobStopAction", "jobId", jobId), null, null);
        }

        public void JobUpdate(RESTJob body, Guid? jobId)
        {
            JobUpdateWithHttpInfo(body, jobId);
        }

        public ApiResponse<Object> JobUpdateWithHttpInfo(RESTJob body, Guid? jobId)
        {
            return Invoke<Object>("JobUpdate", Method.Put, "/v6/Jobs/{jobId}", PathParams("JobUpdate", "jobId", jobId), null, body);
        }

        public void JobUpdateExcludedItems(RESTJobItemComposed body, Guid? jobId, string itemId)
        {
            JobUpdateExcludedItemsWithHttpInfo(body, jobId, itemId);
        }

        public ApiResponse<Object> JobUpdateExcludedItemsWithHttpInfo(RESTJobItemComposed body, Guid? jobId, string itemId)
        {
            return Invoke<Object>("JobUpdateExcludedItems", Method.Put, "/v6/Jobs/{jobId}/ExcludedItems/{itemId}", PathParams("JobUpdateExcludedItems", "jobId", jobId, "itemId", itemId), null, body);
        }

        public void JobUpdateSelectedItems(RESTJobItemComposed body, Guid? jobId, string itemId)
        {
            JobUpdateSelectedItemsWithHttpInfo(body, jobId, itemId);
        }

        public ApiResponse<Object> JobUpdateSelectedItemsWithHttpInfo(RESTJobItemComposed body, Guid? jobId, string itemId)
        {
            return Invoke<Object>("JobUpdateSelectedItems", Method.Put, "/v6/Jobs/{jobId}/SelectedItems/{itemId}", PathParams("JobUpdateSelectedItems", "jobId", jobId, "itemId", itemId), null, body);
        }

        public async System.Threading.Tasks.Task<RESTJob> JobAddAsync(RESTJob body, Guid? organizationId)
        {
            return (await JobAddAsyncWithHttpInfo(body, organizationId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTJob>> JobAddAsyncWithHttpInfo(RESTJob body, Guid? organizationId)
        {
            return InvokeAsync<RESTJob>("JobAdd", Method.Post, "/v6/Organizations/{organizationId}/Jobs", PathParams("JobAdd", "organizationId", organizationId), null, body);
        }

        public async System.Threading.Tasks.Task JobAddExcludedItemsAsync(List<RESTJobItemComposed> body, Guid? jobId)
        {
            await JobAddExcludedItemsAsyncWithHttpInfo(body, jobId);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobAddExcludedItemsAsyncWithHttpInfo(List<RESTJobItemComposed> body, Guid? jobId)
        {
            return InvokeAsync<Object>("JobAddExcludedItems", Method.Post, "/v6/Jobs/{jobId}/ExcludedItems", PathParams("JobAddExcludedItems", "jobId", jobId), null, body);
        }

        public async System.Threading.Tasks.Task JobAddSelectedItemsAsync(List<RESTJobItemComposed> body, Guid? jobId)
        {
            await JobAddSelectedItemsAsyncWithHttpInfo(body, jobId);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobAddSelectedItemsAsyncWithHttpInfo(List<RESTJobItemComposed> body, Guid? jobId)
        {
            return InvokeAsync<Object>("JobAddSelectedItems", Method.Post, "/v6/Jobs/{jobId}/SelectedItems", PathParams("JobAddSelectedItems", "jobId", jobId), null, body);
        }

        public async System.Threading.Tasks.Task JobDisableActionAsync(Guid? jobId)
        {
            await JobDisableActionAsyncWithHttpInfo(jobId);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobDisableActionAsyncWithHttpInfo(Guid? jobId)
        {
            return InvokeAsync<Object>("JobDisableAction", Method.Post, "/v6/Jobs/{jobId}/Disable", PathParams("JobDisableAction", "jobId", jobId), null, null);
        }

        public async System.Threading.Tasks.Task JobEnableActionAsync(Guid? jobId)
        {
            await JobEnableActionAsyncWithHttpInfo(jobId);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobEnableActionAsyncWithHttpInfo(Guid? jobId)
        {
            return InvokeAsync<Object>("JobEnableAction", Method.Post, "/v6/Jobs/{jobId}/Enable", PathParams("JobEnableAction", "jobId", jobId), null, null);
        }

        public async System.Threading.Tasks.Task<RESTRestoreSession> JobExploreActionAsync(RESTExploreOptions body, Guid? jobId)
        {
            return (await JobExploreActionAsyncWithHttpInfo(body, jobId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTRestoreSession>> JobExploreActionAsyncWithHttpInfo(RESTExploreOptions body, Guid? jobId)
        {
            return InvokeAsync<RESTRestoreSession>("JobExploreAction", Method.Post, "/v6/Jobs/{jobId}/Explore", PathParams("JobExploreAction", "jobId", jobId), null, body);
        }

        public async System.Threading.Tasks.Task<List<RESTJob>> JobGetAsync()
        {
            return (await JobGetAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<List<RESTJob>>> JobGetAsyncWithHttpInfo()
        {
            return InvokeAsync<List<RESTJob>>("JobGet", Method.Get, "/v6/Jobs", null, null, null);
        }

        public async System.Threading.Tasks.Task<RESTJob> JobGetByIdAsync(Guid? jobId)
        {
            return (await JobGetByIdAsyncWithHttpInfo(jobId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTJob>> JobGetByIdAsyncWithHttpInfo(Guid? jobId)
        {
            return InvokeAsync<RESTJob>("JobGetById", Method.Get, "/v6/Jobs/{jobId}", PathParams("JobGetById", "jobId", jobId), null, null);
        }

        public async System.Threading.Tasks.Task<List<RESTJob>> JobGetByOrganizationIdAsync(Guid? organizationId)
        {
            return (await JobGetByOrganizationIdAsyncWithHttpInfo(organizationId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<List<RESTJob>>> JobGetByOrganizationIdAsyncWithHttpInfo(Guid? organizationId)
        {
            return InvokeAsync<List<RESTJob>>("JobGetByOrganizationId", Method.Get, "/v6/Organizations/{organizationId}/Jobs", PathParams("JobGetByOrganizationId", "organizationId", organizationId), null, null);
        }

        public async System.Threading.Tasks.Task<RESTCopyJob> JobGetCopyJobByBackupJobAsync(Guid? jobId)
        {
            return (await JobGetCopyJobByBackupJobAsyncWithHttpInfo(jobId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTCopyJob>> JobGetCopyJobByBackupJobAsyncWithHttpInfo(Guid? jobId)
        {
            return InvokeAsync<RESTCopyJob>("JobGetCopyJobByBackupJob", Method.Get, "/v6/Jobs/{jobId}/CopyJob", PathParams("JobGetCopyJobByBackupJob", "jobId", jobId), null, null);
        }

        public async System.Threading.Tasks.Task<RESTJobItemComposed> JobGetExcludedItemAsync(Guid? jobId, string itemId)
        {
            return (await JobGetExcludedItemAsyncWithHttpInfo(jobId, itemId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTJobItemComposed>> JobGetExcludedItemAsyncWithHttpInfo(Guid? jobId, string itemId)
        {
            return InvokeAsync<RESTJobItemComposed>("JobGetExcludedItem", Method.Get, "/v6/Jobs/{jobId}/ExcludedItems/{itemId}", PathParams("JobGetExcludedItem", "jobId", jobId, "itemId", itemId), null, null);
        }

        public async System.Threading.Tasks.Task<List<RESTJobItemComposed>> JobGetExcludedItemsAsync(Guid? jobId)
        {
            return (await JobGetExcludedItemsAsyncWithHttpInfo(jobId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<List<RESTJobItemComposed>>> JobGetExcludedItemsAsyncWithHttpInfo(Guid? jobId)
        {
            return InvokeAsync<List<RESTJobItemComposed>>("JobGetExcludedItems", Method.Get, "/v6/Jobs/{jobId}/ExcludedItems", PathParams("JobGetExcludedItems", "jobId", jobId), null, null);
        }

        public async System.Threading.Tasks.Task<RESTJobItemComposed> JobGetSelectedItemAsync(Guid? jobId, string itemId)
        {
            return (await JobGetSelectedItemAsyncWithHttpInfo(jobId, itemId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTJobItemComposed>> JobGetSelectedItemAsyncWithHttpInfo(Guid? jobId, string itemId)
        {
            return InvokeAsync<RESTJobItemComposed>("JobGetSelectedItem", Method.Get, "/v6/Jobs/{jobId}/SelectedItems/{itemId}", PathParams("JobGetSelectedItem", "jobId", jobId, "itemId", itemId), null, null);
        }

        public async System.Threading.Tasks.Task<List<RESTJobItemComposed>> JobGetSelectedItemsAsync(Guid? jobId)
        {
            return (await JobGetSelectedItemsAsyncWithHttpInfo(jobId)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<List<RESTJobItemComposed>>> JobGetSelectedItemsAsyncWithHttpInfo(Guid? jobId)
        {
            return InvokeAsync<List<RESTJobItemComposed>>("JobGetSelectedItems", Method.Get, "/v6/Jobs/{jobId}/SelectedItems", PathParams("JobGetSelectedItems", "jobId", jobId), null, null);
        }

        public async System.Threading.Tasks.Task JobRemoveAsync(Guid? jobId)
        {
            await JobRemoveAsyncWithHttpInfo(jobId);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobRemoveAsyncWithHttpInfo(Guid? jobId)
        {
            return InvokeAsync<Object>("JobRemove", Method.Delete, "/v6/Jobs/{jobId}", PathParams("JobRemove", "jobId", jobId), null, null);
        }

        public async System.Threading.Tasks.Task JobRemoveExcludedItemsAsync(Guid? jobId, string ids)
        {
            await JobRemoveExcludedItemsAsyncWithHttpInfo(jobId, ids);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobRemoveExcludedItemsAsyncWithHttpInfo(Guid? jobId, string ids)
        {
            return InvokeAsync<Object>("JobRemoveExcludedItems", Method.Delete, "/v6/Jobs/{jobId}/ExcludedItems", PathParams("JobRemoveExcludedItems", "jobId", jobId), Params("ids", ids), null);
        }

        public async System.Threading.Tasks.Task JobRemoveSelectedItemsAsync(Guid? jobId, string ids)
        {
            await JobRemoveSelectedItemsAsyncWithHttpInfo(jobId, ids);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobRemoveSelectedItemsAsyncWithHttpInfo(Guid? jobId, string ids)
        {
            return InvokeAsync<Object>("JobRemoveSelectedItems", Method.Delete, "/v6/Jobs/{jobId}/SelectedItems", PathParams("JobRemoveSelectedItems", "jobId", jobId), Params("ids", ids), null);
        }

        public async System.Threading.Tasks.Task JobStartActionAsync(RESTStartJobOptions body, Guid? jobId)
        {
            await JobStartActionAsyncWithHttpInfo(body, jobId);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobStartActionAsyncWithHttpInfo(RESTStartJobOptions body, Guid? jobId)
        {
            return InvokeAsync<Object>("JobStartAction", Method.Post, "/v6/Jobs/{jobId}/Start", PathParams("JobStartAction", "jobId", jobId), null, body);
        }

        public async System.Threading.Tasks.Task JobStopActionAsync(Guid? jobId)
        {
            await JobStopActionAsyncWithHttpInfo(jobId);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobStopActionAsyncWithHttpInfo(Guid? jobId)
        {
            return InvokeAsync<Object>("JobStopAction", Method.Post, "/v6/Jobs/{jobId}/Stop", PathParams("JobStopAction", "jobId", jobId), null, null);
        }

        public async System.Threading.Tasks.Task JobUpdateAsync(RESTJob body, Guid? jobId)
        {
            await JobUpdateAsyncWithHttpInfo(body, jobId);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobUpdateAsyncWithHttpInfo(RESTJob body, Guid? jobId)
        {
            return InvokeAsync<Object>("JobUpdate", Method.Put, "/v6/Jobs/{jobId}", PathParams("JobUpdate", "jobId", jobId), null, body);
        }

        public async System.Threading.Tasks.Task JobUpdateExcludedItemsAsync(RESTJobItemComposed body, Guid? jobId, string itemId)
        {
            await JobUpdateExcludedItemsAsyncWithHttpInfo(body, jobId, itemId);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobUpdateExcludedItemsAsyncWithHttpInfo(RESTJobItemComposed body, Guid? jobId, string itemId)
        {
            return InvokeAsync<Object>("JobUpdateExcludedItems", Method.Put, "/v6/Jobs/{jobId}/ExcludedItems/{itemId}", PathParams("JobUpdateExcludedItems", "jobId", jobId, "itemId", itemId), null, body);
        }

        public async System.Threading.Tasks.Task JobUpdateSelectedItemsAsync(RESTJobItemComposed body, Guid? jobId, string itemId)
        {
            await JobUpdateSelectedItemsAsyncWithHttpInfo(body, jobId, itemId);
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> JobUpdateSelectedItemsAsyncWithHttpInfo(RESTJobItemComposed body, Guid? jobId, string itemId)
        {
            return InvokeAsync<Object>("JobUpdateSelectedItems", Method.Put, "/v6/Jobs/{jobId}/SelectedItems/{itemId}", PathParams("JobUpdateSelectedItems", "jobId", jobId, "itemId", itemId), null, body);
        }
    }
}
