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
    public interface IAmazonS3CompatibleObjectStorageApi : IApiAccessor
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
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="bucketName">Bucket name</param>
        /// <returns>RESTAmazonFolderToReceiveS3Compatible</returns>
        RESTAmazonFolderToReceiveS3Compatible AmazonS3CompatibleObjectStorageAddFolder(RESTAmazonFolderToSend body, Guid? accountId, string servicePoint, string customRegionId, string bucketName);

        /// <summary>
        /// Create a folder
        /// </summary>
        /// <remarks>
        /// If **folder** is *not specified*, the root-level folder will be used.
        /// If **{folder}/backups** is *not empty*, the **IsNotEmpty** property in the object that is returned will be **true**.
        /// </remarks>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="bucketName">Bucket name</param>
        /// <returns>ApiResponse of RESTAmazonFolderToReceiveS3Compatible</returns>
        ApiResponse<RESTAmazonFolderToReceiveS3Compatible> AmazonS3CompatibleObjectStorageAddFolderWithHttpInfo(RESTAmazonFolderToSend body, Guid? accountId, string servicePoint, string customRegionId, string bucketName);
        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <returns>RESTAmazonBucketS3Compatible</returns>
        RESTAmazonBucketS3Compatible AmazonS3CompatibleObjectStorageGetBucket(string name, Guid? accountId, string servicePoint, string customRegionId);

        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <returns>ApiResponse of RESTAmazonBucketS3Compatible</returns>
        ApiResponse<RESTAmazonBucketS3Compatible> AmazonS3CompatibleObjectStorageGetBucketWithHttpInfo(string name, Guid? accountId, string servicePoint, string customRegionId);
        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="name">Filter by name</param>
        /// <returns>List&lt;RESTAmazonBucketS3Compatible&gt;</returns>
        List<RESTAmazonBucketS3Compatible> AmazonS3CompatibleObjectStorageGetBuckets(Guid? accountId, string servicePoint, string customRegionId, string name = null);

        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="name">Filter by name</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonBucketS3Compatible&gt;</returns>
        ApiResponse<List<RESTAmazonBucketS3Compatible>> AmazonS3CompatibleObjectStorageGetBucketsWithHttpInfo(Guid? accountId, string servicePoint, string customRegionId, string name = null);
        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <returns>RESTAmazonFolderToReceiveS3Compatible</returns>
        RESTAmazonFolderToReceiveS3Compatible AmazonS3CompatibleObjectStorageGetFolder(string name, string bucketName, Guid? accountId, string servicePoint, string customRegionId);

        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <returns>ApiResponse of RESTAmazonFolderToReceiveS3Compatible</returns>
        ApiResponse<RESTAmazonFolderToReceiveS3Compatible> AmazonS3CompatibleObjectStorageGetFolderWithHttpInfo(string name, string bucketName, Guid? accountId, string servicePoint, string customRegionId);
        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="name">Filter by name</param>
        /// <returns>List&lt;RESTAmazonFolderToReceiveS3Compatible&gt;</returns>
        List<RESTAmazonFolderToReceiveS3Compatible> AmazonS3CompatibleObjectStorageGetFolders(string bucketName, Guid? accountId, string servicePoint, string customRegionId, string name = null);

        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="name">Filter by name</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonFolderToReceiveS3Compatible&gt;</returns>
        ApiResponse<List<RESTAmazonFolderToReceiveS3Compatible>> AmazonS3CompatibleObjectStorageGetFoldersWithHttpInfo(string bucketName, Guid? accountId, string servicePoint, string customRegionId, string name = null);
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
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="bucketName">Bucket name</param>
        /// <returns>Task of RESTAmazonFolderToReceiveS3Compatible</returns>
        System.Threading.Tasks.Task<RESTAmazonFolderToReceiveS3Compatible> AmazonS3CompatibleObjectStorageAddFolderAsync(RESTAmazonFolderToSend body, Guid? accountId, string servicePoint, string customRegionId, string bucketName);

        /// <summary>
        /// Create a folder
        /// </summary>
        /// <remarks>
        /// If **folder** is *not specified*, the root-level folder will be used.
        /// If **{folder}/backups** is *not empty*, the **IsNotEmpty** property in the object that is returned will be **true**.
        /// </remarks>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="bucketName">Bucket name</param>
        /// <returns>Task of ApiResponse (RESTAmazonFolderToReceiveS3Compatible)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAmazonFolderToReceiveS3Compatible>> AmazonS3CompatibleObjectStorageAddFolderAsyncWithHttpInfo(RESTAmazonFolderToSend body, Guid? accountId, string servicePoint, string customRegionId, string bucketName);
        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <returns>Task of RESTAmazonBucketS3Compatible</returns>
        System.Threading.Tasks.Task<RESTAmazonBucketS3Compatible> AmazonS3CompatibleObjectStorageGetBucketAsync(string name, Guid? accountId, string servicePoint, string customRegionId);

        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <returns>Task of ApiResponse (RESTAmazonBucketS3Compatible)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAmazonBucketS3Compatible>> AmazonS3CompatibleObjectStorageGetBucketAsyncWithHttpInfo(string name, Guid? accountId, string servicePoint, string customRegionId);
        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of List&lt;RESTAmazonBucketS3Compatible&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonBucketS3Compatible>> AmazonS3CompatibleObjectStorageGetBucketsAsync(Guid? accountId, string servicePoint, string customRegionId, string name = null);

        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonBucketS3Compatible&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonBucketS3Compatible>>> AmazonS3CompatibleObjectStorageGetBucketsAsyncWithHttpInfo(Guid? accountId, string servicePoint, string customRegionId, string name = null);
        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <returns>Task of RESTAmazonFolderToReceiveS3Compatible</returns>
        System.Threading.Tasks.Task<RESTAmazonFolderToReceiveS3Compatible> AmazonS3CompatibleObjectStorageGetFolderAsync(string name, string bucketName, Guid? accountId, string servicePoint, string customRegionId);

        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <returns>Task of ApiResponse (RESTAmazonFolderToReceiveS3Compatible)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAmazonFolderToReceiveS3Compatible>> AmazonS3CompatibleObjectStorageGetFolderAsyncWithHttpInfo(string name, string bucketName, Guid? accountId, string servicePoint, string customRegionId);
        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of List&lt;RESTAmazonFolderToReceiveS3Compatible&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonFolderToReceiveS3Compatible>> AmazonS3CompatibleObjectStorageGetFoldersAsync(string bucketName, Guid? accountId, string servicePoint, string customRegionId, string name = null);

        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="servicePoint">Endpoint URL</param>
        /// <param name="customRegionId">Custom region ID</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonFolderToReceiveS3Compatible&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonFolderToReceiveS3Compatible>>> AmazonS3CompatibleObjectStorageGetFoldersAsyncWithHttpInfo(string bucketName, Guid? accountId, string servicePoint, string customRegionId, string name = null);
        #endregion Asynchronous Operations
    }
}
