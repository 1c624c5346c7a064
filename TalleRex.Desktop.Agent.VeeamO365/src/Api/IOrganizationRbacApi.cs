/*
 * Declares queries about the logged-in user: the user itself, its effective scope, its operator
 * information and its restore points. None of them take an organization or user id as an argument.
 * Each query has sync, async and WithHttpInfo forms.
 */
using System.Collections.Generic;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationRbacApi : IApiAccessor
    {
        /// <summary>
        /// The first three queries take no arguments at all and differ only in the model they
        /// return.
        /// </summary>
        RESTRbacLoggedInUser OrganizationRbacGetLoggedInUser();
        ApiResponse<RESTRbacLoggedInUser> OrganizationRbacGetLoggedInUserWithHttpInfo();
        RESTRbacEffectiveScope OrganizationRbacGetLoggedInUserEffectiveScope();
        ApiResponse<RESTRbacEffectiveScope> OrganizationRbacGetLoggedInUserEffectiveScopeWithHttpInfo();
        RESTOperatorInfo OrganizationRbacGetLoggedInUserOperatorInfo();
        ApiResponse<RESTOperatorInfo> OrganizationRbacGetLoggedInUserOperatorInfoWithHttpInfo();
        /// <summary>
        /// Both filters are optional and default to null; rbacItem is a plain string and isCopy a
        /// nullable bool, so omitting isCopy passes null rather than false.
        /// </summary>
        List<RESTRestorePoint> OrganizationRbacGetLoggedInUserRestorePoints(string rbacItem = default(string), bool? isCopy = default(bool?));
        ApiResponse<List<RESTRestorePoint>> OrganizationRbacGetLoggedInUserRestorePointsWithHttpInfo(string rbacItem = default(string), bool? isCopy = default(bool?));
        System.Threading.Tasks.Task<RESTRbacLoggedInUser> OrganizationRbacGetLoggedInUserAsync();
        System.Threading.Tasks.Task<ApiResponse<RESTRbacLoggedInUser>> OrganizationRbacGetLoggedInUserAsyncWithHttpInfo();
        System.Threading.Tasks.Task<RESTRbacEffectiveScope> OrganizationRbacGetLoggedInUserEffectiveScopeAsync();
        System.Threading.Tasks.Task<ApiResponse<RESTRbacEffectiveScope>> OrganizationRbacGetLoggedInUserEffectiveScopeAsyncWithHttpInfo();
        System.Threading.Tasks.Task<RESTOperatorInfo> OrganizationRbacGetLoggedInUserOperatorInfoAsync();
        System.Threading.Tasks.Task<ApiResponse<RESTOperatorInfo>> OrganizationRbacGetLoggedInUserOperatorInfoAsyncWithHttpInfo();
        /// <summary>
        /// The async restore point query keeps the same defaults, so both filters can still be
        /// omitted.
        /// </summary>
        System.Threading.Tasks.Task<List<RESTRestorePoint>> OrganizationRbacGetLoggedInUserRestorePointsAsync(string rbacItem = default(string), bool? isCopy = default(bool?));
        System.Threading.Tasks.Task<ApiResponse<List<RESTRestorePoint>>> OrganizationRbacGetLoggedInUserRestorePointsAsyncWithHttpInfo(string rbacItem = default(string), bool? isCopy = default(bool?));
    }
}
