/*
 * Declares audit operations scoped to one organization: reading the audited users and groups,
 * posting a list of them, and removing audit items according to an options body. Each operation
 * has sync, sync WithHttpInfo, async and async WithHttpInfo forms, and every call takes
 * organizationId as a nullable Guid.
 */
using System;
using System.Collections.Generic;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationAuditApi : IApiAccessor
    {
        /// <summary>
        /// Remove takes an options body rather than a list, while post takes
        /// List&lt;RESTAuditUserOrGroup&gt;, the same type that get returns, so a list that was
        /// read can be sent back after editing.
        /// </summary>
        void OrganizationAuditExecuteRemove(RESTRemoveAuditItemsOptions body, Guid? organizationId);
        ApiResponse<Object> OrganizationAuditExecuteRemoveWithHttpInfo(RESTRemoveAuditItemsOptions body, Guid? organizationId);
        List<RESTAuditUserOrGroup> OrganizationAuditGet(Guid? organizationId);
        ApiResponse<List<RESTAuditUserOrGroup>> OrganizationAuditGetWithHttpInfo(Guid? organizationId);
        void OrganizationAuditPost(List<RESTAuditUserOrGroup> body, Guid? organizationId);
        ApiResponse<Object> OrganizationAuditPostWithHttpInfo(List<RESTAuditUserOrGroup> body, Guid? organizationId);
        System.Threading.Tasks.Task OrganizationAuditExecuteRemoveAsync(RESTRemoveAuditItemsOptions body, Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<Object>> OrganizationAuditExecuteRemoveAsyncWithHttpInfo(RESTRemoveAuditItemsOptions body, Guid? organizationId);
        System.Threading.Tasks.Task<List<RESTAuditUserOrGroup>> OrganizationAuditGetAsync(Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<List<RESTAuditUserOrGroup>>> OrganizationAuditGetAsyncWithHttpInfo(Guid? organizationId);
        System.Threading.Tasks.Task OrganizationAuditPostAsync(List<RESTAuditUserOrGroup> body, Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<Object>> OrganizationAuditPostAsyncWithHttpInfo(List<RESTAuditUserOrGroup> body, Guid? organizationId);
    }
}
