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
    public interface IAmazonS3ObjectStorageApi : IApiAccessor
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
        /// <param name="bucketName">Bucket name</param>
        /// <returns>RESTAmazonFolderToReceiveS3Aws</returns>
        RESTAmazonFolderToReceiveS3Aws AmazonS3ObjectStorageAddFolder(RESTAmazonFolderToSend body, Guid? accountId, string regionType, string bucketName);

        /// <summary>
        /// Create a folder
        /// </summary>
        /// <remarks>
        /// If **folder** is *not specified*, the root-level folder will be used.
        /// If **{folder}/backups** is *not empty*, the **IsNotEmpty** property in the object that is returned will be **true**.
        /// </remarks>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="bucketName">Bucket name</param>
        /// <returns>ApiResponse of RESTAmazonFolderToReceiveS3Aws</returns>
        ApiResponse<RESTAmazonFolderToReceiveS3Aws> AmazonS3ObjectStorageAddFolderWithHttpInfo(RESTAmazonFolderToSend body, Guid? accountId, string regionType, string bucketName);
        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>RESTAmazonBucketS3Aws</returns>
        RESTAmazonBucketS3Aws AmazonS3ObjectStorageGetBucket(string name, Guid? accountId, string regionType);

        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>ApiResponse of RESTAmazonBucketS3Aws</returns>
        ApiResponse<RESTAmazonBucketS3Aws> AmazonS3ObjectStorageGetBucketWithHttpInfo(string name, Guid? accountId, string regionType);
        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="regionId">Region ID identifying currently managed Veeam Cloud Connect instance</param>
        /// <param name="name">Filter by name</param>
        /// <returns>List&lt;RESTAmazonBucketS3Aws&gt;</returns>
        List<RESTAmazonBucketS3Aws> AmazonS3ObjectStorageGetBuckets(Guid? accountId, string regionType, string regionId = null, string name = null);

        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="regionId">Region ID identifying currently managed Veeam Cloud Connect instance</param>
        /// <param name="name">Filter by name</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonBucketS3Aws&gt;</returns>
        ApiResponse<List<RESTAmazonBucketS3Aws>> AmazonS3ObjectStorageGetBucketsWithHttpInfo(Guid? accountId, string regionType, string regionId = null, string name = null);
        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>RESTAmazonFolderToReceiveS3Aws</returns>
        RESTAmazonFolderToReceiveS3Aws AmazonS3ObjectStorageGetFolder(string name, string bucketName, Guid? accountId, string regionType);

        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>ApiResponse of RESTAmazonFolderToReceiveS3Aws</returns>
        ApiResponse<RESTAmazonFolderToReceiveS3Aws> AmazonS3ObjectStorageGetFolderWithHttpInfo(string name, string bucketName, Guid? accountId, string regionType);
        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>List&lt;RESTAmazonFolderToReceiveS3Aws&gt;</returns>
        List<RESTAmazonFolderToReceiveS3Aws> AmazonS3ObjectStorageGetFolders(string bucketName, Guid? accountId, string regionType, string name = null);

        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>ApiResponse of List&lt;RESTAmazonFolderToReceiveS3Aws&gt;</returns>
        ApiResponse<List<RESTAmazonFolderToReceiveS3Aws>> AmazonS3ObjectStorageGetFoldersWithHttpInfo(string bucketName, Guid? accountId, string regionType, string name = null);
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
        /// <param name="bucketName">Bucket name</param>
        /// <returns>Task of RESTAmazonFolderToReceiveS3Aws</returns>
        System.Threading.Tasks.Task<RESTAmazonFolderToReceiveS3Aws> AmazonS3ObjectStorageAddFolderAsync(RESTAmazonFolderToSend body, Guid? accountId, string regionType, string bucketName);

        /// <summary>
        /// Create a folder
        /// </summary>
        /// <remarks>
        /// If **folder** is *not specified*, the root-level folder will be used.
        /// If **{folder}/backups** is *not empty*, the **IsNotEmpty** property in the object that is returned will be **true**.
        /// </remarks>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="bucketName">Bucket name</param>
        /// <returns>Task of ApiResponse (RESTAmazonFolderToReceiveS3Aws)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAmazonFolderToReceiveS3Aws>> AmazonS3ObjectStorageAddFolderAsyncWithHttpInfo(RESTAmazonFolderToSend body, Guid? accountId, string regionType, string bucketName);
        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>Task of RESTAmazonBucketS3Aws</returns>
        System.Threading.Tasks.Task<RESTAmazonBucketS3Aws> AmazonS3ObjectStorageGetBucketAsync(string name, Guid? accountId, string regionType);

        /// <summary>
        /// Get a bucket
        /// </summary>
        /// <param name="name">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>Task of ApiResponse (RESTAmazonBucketS3Aws)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAmazonBucketS3Aws>> AmazonS3ObjectStorageGetBucketAsyncWithHttpInfo(string name, Guid? accountId, string regionType);
        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="regionId">Region ID identifying currently managed Veeam Cloud Connect instance</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of List&lt;RESTAmazonBucketS3Aws&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonBucketS3Aws>> AmazonS3ObjectStorageGetBucketsAsync(Guid? accountId, string regionType, string regionId = null, string name = null);

        /// <summary>
        /// List buckets
        /// </summary>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="regionId">Region ID identifying currently managed Veeam Cloud Connect instance</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonBucketS3Aws&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonBucketS3Aws>>> AmazonS3ObjectStorageGetBucketsAsyncWithHttpInfo(Guid? accountId, string regionType, string regionId = null, string name = null);
        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>Task of RESTAmazonFolderToReceiveS3Aws</returns>
        System.Threading.Tasks.Task<RESTAmazonFolderToReceiveS3Aws> AmazonS3ObjectStorageGetFolderAsync(string name, string bucketName, Guid? accountId, string regionType);

        /// <summary>
        /// Get a folder
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <returns>Task of ApiResponse (RESTAmazonFolderToReceiveS3Aws)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAmazonFolderToReceiveS3Aws>> AmazonS3ObjectStorageGetFolderAsyncWithHttpInfo(string name, string bucketName, Guid? accountId, string regionType);
        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of List&lt;RESTAmazonFolderToReceiveS3Aws&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAmazonFolderToReceiveS3Aws>> AmazonS3ObjectStorageGetFoldersAsync(string bucketName, Guid? accountId, string regionType, string name = null);

        /// <summary>
        /// List root-level folders
        /// </summary>
        /// <param name="bucketName">Bucket name</param>
        /// <param name="accountId">Cloud Account ID</param>
        /// <param name="regionType">Region name</param>
        /// <param name="name">Filter by name</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAmazonFolderToReceiveS3Aws&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAmazonFolderToReceiveS3Aws>>> AmazonS3ObjectStorageGetFoldersAsyncWithHttpInfo(string bucketName, Guid? accountId, string regionType, string name = null);
        #endregion Asynchronous Operations
    }
}
