using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IRbacRoleApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Create role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTRbacRole</returns>
        RESTRbacRole RbacRoleAdd(RESTRbacRoleCreateModel body, Guid? organizationId);
        
        /// <summary>
        /// Create role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTRbacRole</returns>
        ApiResponse<RESTRbacRole> RbacRoleAddWithHttpInfo(RESTRbacRoleCreateModel body, Guid? organizationId);
        /// <summary>
        /// Add excluded team items to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void RbacRoleAddExcludedItems(List<RESTRbacItemComposed> body, Guid? roleId);
        
        /// <summary>
        /// Add excluded team items to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> RbacRoleAddExcludedItemsWithHttpInfo(List<RESTRbacItemComposed> body, Guid? roleId);
        /// <summary>
        /// Add operators to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void RbacRoleAddOperators(List<RESTRbacItemComposed> body, Guid? roleId);
        
        /// <summary>
        /// Add operators to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> RbacRoleAddOperatorsWithHttpInfo(List<RESTRbacItemComposed> body, Guid? roleId);
        /// <summary>
        /// Add selected team items to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void RbacRoleAddSelectedItems(List<RESTRbacItemComposed> body, Guid? roleId);
        
        /// <summary>
        /// Add selected team items to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> RbacRoleAddSelectedItemsWithHttpInfo(List<RESTRbacItemComposed> body, Guid? roleId);
        /// <summary>
        /// Delete role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void RbacRoleDelete(Guid? roleId);
        
        /// <summary>
        /// Delete role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> RbacRoleDeleteWithHttpInfo(Guid? roleId);
        /// <summary>
        /// Delete excluded team items from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void RbacRoleDeleteExcludedItems(Guid? roleId, string ids);
        
        /// <summary>
        /// Delete excluded team items from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> RbacRoleDeleteExcludedItemsWithHttpInfo(Guid? roleId, string ids);
        /// <summary>
        /// Delete operators from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void RbacRoleDeleteOperators(Guid? roleId, string ids);
        
        /// <summary>
        /// Delete operators from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> RbacRoleDeleteOperatorsWithHttpInfo(Guid? roleId, string ids);
        /// <summary>
        /// Delete selected team items from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void RbacRoleDeleteSelectedItems(Guid? roleId, string ids);
        
        /// <summary>
        /// Delete selected team items from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> RbacRoleDeleteSelectedItemsWithHttpInfo(Guid? roleId, string ids);
        /// <summary>
        /// Get specified role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTRbacRole</returns>
        RESTRbacRole RbacRoleGet(Guid? roleId);
        
        /// <summary>
        /// Get specified role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTRbacRole</returns>
        ApiResponse<RESTRbacRole> RbacRoleGetWithHttpInfo(Guid? roleId);
        /// <summary>
        /// Get all roles.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;RESTRbacRole&gt;</returns>
        List<RESTRbacRole> RbacRoleGetAll();
        
        /// <summary>
        /// Get all roles.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;RESTRbacRole&gt;</returns>
        ApiResponse<List<RESTRbacRole>> RbacRoleGetAllWithHttpInfo();
        /// <summary>
        /// Get roles from organization.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;RESTRbacRole&gt;</returns>
        List<RESTRbacRole> RbacRoleGetByOrganization(Guid? organizationId);
        
        /// <summary>
        /// Get roles from organization.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;RESTRbacRole&gt;</returns>
        ApiResponse<List<RESTRbacRole>> RbacRoleGetByOrganizationWithHttpInfo(Guid? organizationId);
        /// <summary>
        /// Get excluded team item.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTRbacItemComposed</returns>
        RESTRbacItemComposed RbacRoleGetExcludedItem(Guid? roleId, string itemId);
        
        /// <summary>
        /// Get excluded team item.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTRbacItemComposed</returns>
        ApiResponse<RESTRbacItemComposed> RbacRoleGetExcludedItemWithHttpInfo(Guid? roleId, string itemId);
        /// <summary>
        /// Get excluded team items.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;RESTRbacItemComposed&gt;</returns>
        List<RESTRbacItemComposed> RbacRoleGetExcludedItems(Guid? roleId);
        
        /// <summary>
        /// Get excluded team items.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;RESTRbacItemComposed&gt;</returns>
        ApiResponse<List<RESTRbacItemComposed>> RbacRoleGetExcludedItemsWithHttpInfo(Guid? roleId);
        /// <summary>
        /// Get operator.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTRbacItemComposed</returns>
        RESTRbacItemComposed RbacRoleGetOperator(Guid? roleId, string operatorId);
        
        /// <summary>
        /// Get operator.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTRbacItemComposed</returns>
        ApiResponse<RESTRbacItemComposed> RbacRoleGetOperatorWithHttpInfo(Guid? roleId, string operatorId);
        /// <summary>
        /// Get operators.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;RESTRbacItemComposed&gt;</returns>
        List<RESTRbacItemComposed> RbacRoleGetOperators(Guid? roleId);
        
        /// <summary>
        /// Get operators.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;RESTRbacItemComposed&gt;</returns>
        ApiResponse<List<RESTRbacItemComposed>> RbacRoleGetOperatorsWithHttpInfo(Guid? roleId);
        /// <summary>
        /// Get selected team item.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTRbacItemComposed</returns>
        RESTRbacItemComposed RbacRoleGetSelectedItem(Guid? roleId, string itemId);
        
        /// <summary>
        /// Get selected team item.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTRbacItemComposed</returns>
        ApiResponse<RESTRbacItemComposed> RbacRoleGetSelectedItemWithHttpInfo(Guid? roleId, string itemId);
        /// <summary>
        /// Get selected team items.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;RESTRbacItemComposed&gt;</returns>
        List<RESTRbacItemComposed> RbacRoleGetSelectedItems(Guid? roleId);
        
        /// <summary>
        /// Get selected team items.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;RESTRbacItemComposed&gt;</returns>
        ApiResponse<List<RESTRbacItemComposed>> RbacRoleGetSelectedItemsWithHttpInfo(Guid? roleId);
        /// <summary>
        /// Update role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void RbacRoleUpdate(RESTRbacRoleCreateModel body, Guid? roleId);
        
        /// <summary>
        /// Update role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> RbacRoleUpdateWithHttpInfo(RESTRbacRoleCreateModel body, Guid? roleId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Create role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTRbacRole</returns>
        System.Threading.Tasks.Task<RESTRbacRole> RbacRoleAddAsync(RESTRbacRoleCreateModel body, Guid? organizationId);
        
        /// <summary>
        /// Create role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTRbacRole)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRbacRole>> RbacRoleAddAsyncWithHttpInfo(RESTRbacRoleCreateModel body, Guid? organizationId);
        /// <summary>
        /// Add excluded team items to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task RbacRoleAddExcludedItemsAsync(List<RESTRbacItemComposed> body, Guid? roleId);
        
        /// <summary>
        /// Add excluded team items to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> RbacRoleAddExcludedItemsAsyncWithHttpInfo(List<RESTRbacItemComposed> body, Guid? roleId);
        /// <summary>
        /// Add operators to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task RbacRoleAddOperatorsAsync(List<RESTRbacItemComposed> body, Guid? roleId);
        
        /// <summary>
        /// Add operators to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> RbacRoleAddOperatorsAsyncWithHttpInfo(List<RESTRbacItemComposed> body, Guid? roleId);
        /// <summary>
        /// Add selected team items to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task RbacRoleAddSelectedItemsAsync(List<RESTRbacItemComposed> body, Guid? roleId);
        
        /// <summary>
        /// Add selected team items to role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> RbacRoleAddSelectedItemsAsyncWithHttpInfo(List<RESTRbacItemComposed> body, Guid? roleId);
        /// <summary>
        /// Delete role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task RbacRoleDeleteAsync(Guid? roleId);
        
        /// <summary>
        /// Delete role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> RbacRoleDeleteAsyncWithHttpInfo(Guid? roleId);
        /// <summary>
        /// Delete excluded team items from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task RbacRoleDeleteExcludedItemsAsync(Guid? roleId, string ids);
        
        /// <summary>
        /// Delete excluded team items from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> RbacRoleDeleteExcludedItemsAsyncWithHttpInfo(Guid? roleId, string ids);
        /// <summary>
        /// Delete operators from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task RbacRoleDeleteOperatorsAsync(Guid? roleId, string ids);
        
        /// <summary>
        /// Delete operators from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> RbacRoleDeleteOperatorsAsyncWithHttpInfo(Guid? roleId, string ids);
        /// <summary>
        /// Delete selected team items from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task RbacRoleDeleteSelectedItemsAsync(Guid? roleId, string ids);
        
        /// <summary>
        /// Delete selected team items from role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> RbacRoleDeleteSelectedItemsAsyncWithHttpInfo(Guid? roleId, string ids);
        /// <summary>
        /// Get specified role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTRbacRole</returns>
        System.Threading.Tasks.Task<RESTRbacRole> RbacRoleGetAsync(Guid? roleId);
        
        /// <summary>
        /// Get specified role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTRbacRole)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRbacRole>> RbacRoleGetAsyncWithHttpInfo(Guid? roleId);
        /// <summary>
        /// Get all roles.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;RESTRbacRole&gt;</returns>
        System.Threading.Tasks.Task<List<RESTRbacRole>> RbacRoleGetAllAsync();
        
        /// <summary>
        /// Get all roles.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;RESTRbacRole&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTRbacRole>>> RbacRoleGetAllAsyncWithHttpInfo();
        /// <summary>
        /// Get roles from organization.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;RESTRbacRole&gt;</returns>
        System.Threading.Tasks.Task<List<RESTRbacRole>> RbacRoleGetByOrganizationAsync(Guid? organizationId);
        
        /// <summary>
        /// Get roles from organization.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;RESTRbacRole&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTRbacRole>>> RbacRoleGetByOrganizationAsyncWithHttpInfo(Guid? organizationId);
        /// <summary>
        /// Get excluded team item.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTRbacItemComposed</returns>
        System.Threading.Tasks.Task<RESTRbacItemComposed> RbacRoleGetExcludedItemAsync(Guid? roleId, string itemId);
        
        /// <summary>
        /// Get excluded team item.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTRbacItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRbacItemComposed>> RbacRoleGetExcludedItemAsyncWithHttpInfo(Guid? roleId, string itemId);
        /// <summary>
        /// Get excluded team items.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;RESTRbacItemComposed&gt;</returns>
        System.Threading.Tasks.Task<List<RESTRbacItemComposed>> RbacRoleGetExcludedItemsAsync(Guid? roleId);
        
        /// <summary>
        /// Get excluded team items.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;RESTRbacItemComposed&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTRbacItemComposed>>> RbacRoleGetExcludedItemsAsyncWithHttpInfo(Guid? roleId);
        /// <summary>
        /// Get operator.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTRbacItemComposed</returns>
        System.Threading.Tasks.Task<RESTRbacItemComposed> RbacRoleGetOperatorAsync(Guid? roleId, string operatorId);
        
        /// <summary>
        /// Get operator.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTRbacItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRbacItemComposed>> RbacRoleGetOperatorAsyncWithHttpInfo(Guid? roleId, string operatorId);
        /// <summary>
        /// Get operators.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;RESTRbacItemComposed&gt;</returns>
        System.Threading.Tasks.Task<List<RESTRbacItemComposed>> RbacRoleGetOperatorsAsync(Guid? roleId);
        
        /// <summary>
        /// Get operators.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;RESTRbacItemComposed&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTRbacItemComposed>>> RbacRoleGetOperatorsAsyncWithHttpInfo(Guid? roleId);
        /// <summary>
        /// Get selected team item.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTRbacItemComposed</returns>
        System.Threading.Tasks.Task<RESTRbacItemComposed> RbacRoleGetSelectedItemAsync(Guid? roleId, string itemId);
        
        /// <summary>
        /// Get selected team item.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTRbacItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRbacItemComposed>> RbacRoleGetSelectedItemAsyncWithHttpInfo(Guid? roleId, string itemId);
        /// <summary>
        /// Get selected team items.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;RESTRbacItemComposed&gt;</returns>
        System.Threading.Tasks.Task<List<RESTRbacItemComposed>> RbacRoleGetSelectedItemsAsync(Guid? roleId);
        
        /// <summary>
        /// Get selected team items.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;RESTRbacItemComposed&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTRbacItemComposed>>> RbacRoleGetSelectedItemsAsyncWithHttpInfo(Guid? roleId);
        /// <summary>
        /// Update role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task RbacRoleUpdateAsync(RESTRbacRoleCreateModel body, Guid? roleId);
        
        /// <summary>
        /// Update role.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> RbacRoleUpdateAsyncWithHttpInfo(RESTRbacRoleCreateModel body, Guid? roleId);
        #endregion Asynchronous Operations
    }
}
