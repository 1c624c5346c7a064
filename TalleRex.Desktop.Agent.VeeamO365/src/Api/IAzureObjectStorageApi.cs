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
    public interface IAzureObjectStorageApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Create a folder
        /// </summary>
        /// <remarks>
        /// If **folder** is *not specified*, the root-level folder will be used.
        /// If **{folder}/backups** is *not empty*, the **IsNotEmpty** property in the object that is returned will be **true**.
        /// </remarks>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="containerName">Bucket name</param>
        /// <returns>RESTAzureFolderToReceive</returns>
        RESTAzureFolderToReceive AzureObjectStorageAddFolder(RESTAzureFolderToSend body, Guid? accountId, string regionType, string containerName);

        /// <summary>
        /// Create a folder
        /// </summary>
        /// <remarks>
        /// If **folder** is *not specified*, the root-level folder will be used.
        /// If **{folder}/backups** is *not empty*, the **IsNotEmpty** property in the object that is returned will be **true**.
        /// </remarks>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="containerName">Bucket name</param>
        /// <returns>ApiResponse of RESTAzureFolderToReceive</returns>
        ApiResponse<RESTAzureFolderToReceive> AzureObjectStorageAddFolderWithHttpInfo(RESTAzureFolderToSend body, Guid? accountId, string regionType, string containerName);
        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>RESTAzureContainer</returns>
        RESTAzureContainer AzureObjectStorageGetContainer(string name, Guid? accountId, string regionType);

        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>ApiResponse of RESTAzureContainer</returns>
        ApiResponse<RESTAzureContainer> AzureObjectStorageGetContainerWithHttpInfo(string name, Guid? accountId, string regionType);
        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>List&lt;RESTAzureContainer&gt;</returns>
        List<RESTAzureContainer> AzureObjectStorageGetContainers(Guid? accountId, string regionType, string name = null);

        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>ApiResponse of List&lt;RESTAzureContainer&gt;</returns>
        ApiResponse<List<RESTAzureContainer>> AzureObjectStorageGetContainersWithHttpInfo(Guid? accountId, string regionType, string name = null);
        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="containerName">Bucket name</param>
        /// <param name="name">Folder name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>RESTAzureFolderToReceive</returns>
        RESTAzureFolderToReceive AzureObjectStorageGetFolder(string containerName, string name, Guid? accountId, string regionType);

        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="containerName">Bucket name</param>
        /// <param name="name">Folder name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>ApiResponse of RESTAzureFolderToReceive</returns>
        ApiResponse<RESTAzureFolderToReceive> AzureObjectStorageGetFolderWithHttpInfo(string containerName, string name, Guid? accountId, string regionType);
        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="containerName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>List&lt;RESTAzureFolderToReceive&gt;</returns>
        List<RESTAzureFolderToReceive> AzureObjectStorageGetFolders(string containerName, Guid? accountId, string regionType, string name = null);

        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="containerName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>ApiResponse of List&lt;RESTAzureFolderToReceive&gt;</returns>
        ApiResponse<List<RESTAzureFolderToReceive>> AzureObjectStorageGetFoldersWithHttpInfo(string containerName, Guid? accountId, string regionType, string name = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Create a folder
        /// </summary>
        /// <remarks>
        /// If **folder** is *not specified*, the root-level folder will be used.
        /// If **{folder}/backups** is *not empty*, the **IsNotEmpty** property in the object that is returned will be **true**.
        /// </remarks>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="containerName">Bucket name</param>
        /// <returns>Task of RESTAzureFolderToReceive</returns>
        System.Threading.Tasks.Task<RESTAzureFolderToReceive> AzureObjectStorageAddFolderAsync(RESTAzureFolderToSend body, Guid? accountId, string regionType, string containerName);

        /// <summary>
        /// Create a folder
        /// </summary>
        /// <remarks>
        /// If **folder** is *not specified*, the root-level folder will be used.
        /// If **{folder}/backups** is *not empty*, the **IsNotEmpty** property in the object that is returned will be **true**.
        /// </remarks>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="containerName">Bucket name</param>
        /// <returns>Task of ApiResponse (RESTAzureFolderToReceive)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAzureFolderToReceive>> AzureObjectStorageAddFolderAsyncWithHttpInfo(RESTAzureFolderToSend body, Guid? accountId, string regionType, string containerName);
        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>Task of RESTAzureContainer</returns>
        System.Threading.Tasks.Task<RESTAzureContainer> AzureObjectStorageGetContainerAsync(string name, Guid? accountId, string regionType);

        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>Task of ApiResponse (RESTAzureContainer)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAzureContainer>> AzureObjectStorageGetContainerAsyncWithHttpInfo(string name, Guid? accountId, string regionType);
        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of List&lt;RESTAzureContainer&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAzureContainer>> AzureObjectStorageGetContainersAsync(Guid? accountId, string regionType, string name = null);

        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAzureContainer&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAzureContainer>>> AzureObjectStorageGetContainersAsyncWithHttpInfo(Guid? accountId, string regionType, string name = null);
        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="containerName">Bucket name</param>
        /// <param name="name">Folder name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>Task of RESTAzureFolderToReceive</returns>
        System.Threading.Tasks.Task<RESTAzureFolderToReceive> AzureObjectStorageGetFolderAsync(string containerName, string name, Guid? accountId, string regionType);

        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="containerName">Bucket name</param>
        /// <param name="name">Folder name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>Task of ApiResponse (RESTAzureFolderToReceive)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAzureFolderToReceive>> AzureObjectStorageGetFolderAsyncWithHttpInfo(string containerName, string name, Guid? accountId, string regionType);
        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="containerName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of List&lt;RESTAzureFolderToReceive&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAzureFolderToReceive>> AzureObjectStorageGetFoldersAsync(string containerName, Guid? accountId, string regionType, string name = null);

        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="containerName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAzureFolderToReceive&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAzureFolderToReceive>>> AzureObjectStorageGetFoldersAsyncWithHttpInfo(string containerName, Guid? accountId, string regionType, string name = null);
        #endregion Asynchronous Operations
    }
}
