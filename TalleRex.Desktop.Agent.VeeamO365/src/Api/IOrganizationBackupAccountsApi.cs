/*
 * Declares the backup account operations of one organization: reading its backup accounts and
 * setting an account pool from a list of them. Each operation comes in sync, async and
 * WithHttpInfo forms, and every call takes organizationId as a nullable Guid.
 */
using System;
using System.Collections.Generic;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationBackupAccountsApi : IApiAccessor
    {
        List<RESTBackupAccount> OrganizationBackupAccountsGetBackupAccounts(Guid? organizationId);
        ApiResponse<List<RESTBackupAccount>> OrganizationBackupAccountsGetBackupAccountsWithHttpInfo(Guid? organizationId);
        /// <summary>
        /// Setting the pool takes List&lt;RESTBackupAccount&gt;, the type the getter returns, and
        /// answers with a RESTAccountPool rather than echoing the list back.
        /// </summary>
        RESTAccountPool OrganizationBackupAccountsSetAccountPool(List<RESTBackupAccount> body, Guid? organizationId);
        ApiResponse<RESTAccountPool> OrganizationBackupAccountsSetAccountPoolWithHttpInfo(List<RESTBackupAccount> body, Guid? organizationId);
        System.Threading.Tasks.Task<List<RESTBackupAccount>> OrganizationBackupAccountsGetBackupAccountsAsync(Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<List<RESTBackupAccount>>> OrganizationBackupAccountsGetBackupAccountsAsyncWithHttpInfo(Guid? organizationId);
        System.Threading.Tasks.Task<RESTAccountPool> OrganizationBackupAccountsSetAccountPoolAsync(List<RESTBackupAccount> body, Guid? organizationId);
        System.Threading.Tasks.Task<ApiResponse<RESTAccountPool>> OrganizationBackupAccountsSetAccountPoolAsyncWithHttpInfo(List<RESTBackupAccount> body, Guid? organizationId);
    }
}
