using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IEC2ResourcesApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get a list of Amazon&#39;s instance types
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="instanceTypeName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>List&lt;RESTAmazonInstanceType&gt;</returns>
        List<RESTAmazonInstanceType> EC2ResourcesGetInstanceTypeByName(string instanceTypeName, Guid? accountId, string regionId);

        /// <summary>
        /// Get a list of Amazon&#39;s instance types
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="instanceTypeName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonInstanceType&gt;</returns>
        ApiResponse<List<RESTAmazonInstanceType>> EC2ResourcesGetInstanceTypeByNameWithHttpInfo(string instanceTypeName, Guid? accountId, string regionId);
        /// <summary>
        /// Get a list of Amazon&#39;s instance types
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>List&lt;RESTAmazonInstanceType&gt;</returns>
        List<RESTAmazonInstanceType> EC2ResourcesGetInstanceTypes(Guid? accountId, string regionId);

        /// <summary>
        /// Get a list of Amazon&#39;s instance types
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonInstanceType&gt;</returns>
        ApiResponse<List<RESTAmazonInstanceType>> EC2ResourcesGetInstanceTypesWithHttpInfo(Guid? accountId, string regionId);
        /// <summary>
        /// Find Security Groups for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="securityGroupName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>RESTAmazonSecurityGroup</returns>
        RESTAmazonSecurityGroup EC2ResourcesGetSecurityGroupByName(string id, string securityGroupName, Guid? accountId, string regionId);

        /// <summary>
        /// Find Security Groups for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="securityGroupName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>ApiResponse of RESTAmazonSecurityGroup</returns>
        ApiResponse<RESTAmazonSecurityGroup> EC2ResourcesGetSecurityGroupByNameWithHttpInfo(string id, string securityGroupName, Guid? accountId, string regionId);
        /// <summary>
        /// Get a list of Amazon&#39;s security groups
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>List&lt;RESTAmazonSecurityGroup&gt;</returns>
        List<RESTAmazonSecurityGroup> EC2ResourcesGetSecurityGroups(string id, Guid? accountId, string regionId);

        /// <summary>
        /// Get a list of Amazon&#39;s security groups
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonSecurityGroup&gt;</returns>
        ApiResponse<List<RESTAmazonSecurityGroup>> EC2ResourcesGetSecurityGroupsWithHttpInfo(string id, Guid? accountId, string regionId);
        /// <summary>
        /// Find Subnet for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="subnetName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>List&lt;RESTAmazonSubnet&gt;</returns>
        List<RESTAmazonSubnet> EC2ResourcesGetSubnetByName(string id, string subnetName, Guid? accountId, string regionId);

        /// <summary>
        /// Find Subnet for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="subnetName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonSubnet&gt;</returns>
        ApiResponse<List<RESTAmazonSubnet>> EC2ResourcesGetSubnetByNameWithHttpInfo(string id, string subnetName, Guid? accountId, string regionId);
        /// <summary>
        /// Find Subnets for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>List&lt;RESTAmazonSubnet&gt;</returns>
        List<RESTAmazonSubnet> EC2ResourcesGetSubnets(string id, Guid? accountId, string regionId);

        /// <summary>
        /// Find Subnets for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonSubnet&gt;</returns>
        ApiResponse<List<RESTAmazonSubnet>> EC2ResourcesGetSubnetsWithHttpInfo(string id, Guid? accountId, string regionId);
        /// <summary>
        /// Get a list of Amazon&#39;s availiable virtual private cloud
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="name">filter virtual private cloud results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>List&lt;RESTAmazonVpc&gt;</returns>
        List<RESTAmazonVpc> EC2ResourcesGetVirtualPrivateCloudByName(string name, Guid? accountId, string regionId);

        /// <summary>
        /// Get a list of Amazon&#39;s availiable virtual private cloud
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="name">filter virtual private cloud results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonVpc&gt;</returns>
        ApiResponse<List<RESTAmazonVpc>> EC2ResourcesGetVirtualPrivateCloudByNameWithHttpInfo(string name, Guid? accountId, string regionId);
        /// <summary>
        /// Get a list of Amazon&#39;s availiable virtual private cloud
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>List&lt;RESTAmazonVpc&gt;</returns>
        List<RESTAmazonVpc> EC2ResourcesGetVirtualPrivateClouds(Guid? accountId, string regionId);

        /// <summary>
        /// Get a list of Amazon&#39;s availiable virtual private cloud
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonVpc&gt;</returns>
        ApiResponse<List<RESTAmazonVpc>> EC2ResourcesGetVirtualPrivateCloudsWithHttpInfo(Guid? accountId, string regionId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get a list of Amazon&#39;s instance types
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="instanceTypeName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of List&lt;RESTAmazonInstanceType&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonInstanceType>> EC2ResourcesGetInstanceTypeByNameAsync(string instanceTypeName, Guid? accountId, string regionId);

        /// <summary>
        /// Get a list of Amazon&#39;s instance types
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="instanceTypeName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonInstanceType&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonInstanceType>>> EC2ResourcesGetInstanceTypeByNameAsyncWithHttpInfo(string instanceTypeName, Guid? accountId, string regionId);
        /// <summary>
        /// Get a list of Amazon&#39;s instance types
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of List&lt;RESTAmazonInstanceType&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonInstanceType>> EC2ResourcesGetInstanceTypesAsync(Guid? accountId, string regionId);

        /// <summary>
        /// Get a list of Amazon&#39;s instance types
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonInstanceType&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonInstanceType>>> EC2ResourcesGetInstanceTypesAsyncWithHttpInfo(Guid? accountId, string regionId);
        /// <summary>
        /// Find Security Groups for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="securityGroupName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of RESTAmazonSecurityGroup</returns>
        System.Threading.Tasks.Task<RESTAmazonSecurityGroup> EC2ResourcesGetSecurityGroupByNameAsync(string id, string securityGroupName, Guid? accountId, string regionId);

        /// <summary>
        /// Find Security Groups for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="securityGroupName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of ApiResponse (RESTAmazonSecurityGroup)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAmazonSecurityGroup>> EC2ResourcesGetSecurityGroupByNameAsyncWithHttpInfo(string id, string securityGroupName, Guid? accountId, string regionId);
        /// <summary>
        /// Get a list of Amazon&#39;s security groups
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of List&lt;RESTAmazonSecurityGroup&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonSecurityGroup>> EC2ResourcesGetSecurityGroupsAsync(string id, Guid? accountId, string regionId);

        /// <summary>
        /// Get a list of Amazon&#39;s security groups
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonSecurityGroup&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonSecurityGroup>>> EC2ResourcesGetSecurityGroupsAsyncWithHttpInfo(string id, Guid? accountId, string regionId);
        /// <summary>
        /// Find Subnet for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="subnetName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of List&lt;RESTAmazonSubnet&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonSubnet>> EC2ResourcesGetSubnetByNameAsync(string id, string subnetName, Guid? accountId, string regionId);

        /// <summary>
        /// Find Subnet for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="subnetName">filter resource results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonSubnet&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonSubnet>>> EC2ResourcesGetSubnetByNameAsyncWithHttpInfo(string id, string subnetName, Guid? accountId, string regionId);
        /// <summary>
        /// Find Subnets for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of List&lt;RESTAmazonSubnet&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonSubnet>> EC2ResourcesGetSubnetsAsync(string id, Guid? accountId, string regionId);

        /// <summary>
        /// Find Subnets for the Specified VPC
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonSubnet&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonSubnet>>> EC2ResourcesGetSubnetsAsyncWithHttpInfo(string id, Guid? accountId, string regionId);
        /// <summary>
        /// Get a list of Amazon&#39;s availiable virtual private cloud
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="name">filter virtual private cloud results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of List&lt;RESTAmazonVpc&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonVpc>> EC2ResourcesGetVirtualPrivateCloudByNameAsync(string name, Guid? accountId, string regionId);

        /// <summary>
        /// Get a list of Amazon&#39;s availiable virtual private cloud
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="name">filter virtual private cloud results to a specific instance type name (optional)</param>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonVpc&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonVpc>>> EC2ResourcesGetVirtualPrivateCloudByNameAsyncWithHttpInfo(string name, Guid? accountId, string regionId);
        /// <summary>
        /// Get a list of Amazon&#39;s availiable virtual private cloud
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of List&lt;RESTAmazonVpc&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonVpc>> EC2ResourcesGetVirtualPrivateCloudsAsync(Guid? accountId, string regionId);

        /// <summary>
        /// Get a list of Amazon&#39;s availiable virtual private cloud
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="accountId">filter resource results by account ID (optional)</param>
        /// <param name="regionId">filter resource results by region ID (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonVpc&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonVpc>>> EC2ResourcesGetVirtualPrivateCloudsAsyncWithHttpInfo(Guid? accountId, string regionId);
        #endregion Asynchronous Operations
    }
}
