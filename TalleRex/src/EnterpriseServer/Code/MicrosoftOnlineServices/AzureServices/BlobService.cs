/*
 * Stores files as block blobs in one Azure Storage container named "photos", deletes them and
 * updates their metadata, blocking on each async storage call through AsyncHelpers.RunSync. Blob
 * names are built from the property name, album, file id and file name, so the upload, delete,
 * metadata and lookup paths reach the same blob when given the same values. Storage errors become
 * null from UpLoadFile, false from DeleteFile and a task manager error from UpdateMetaData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Photos.Models;
using TalleRex.CoreEsToServerProxy.Proxy;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices
{
    public class BlobService : IBlobService
    {
        private readonly CloudStorageAccount _storageAccount;
        private readonly Lazy<ITaskManager> _taskManager;
        private const string MAIN_CONTAINER = "photos";

        public BlobService(string storageConnectionString, Lazy<ITaskManager> taskManager)
        {
            _storageAccount = CloudStorageAccount.Parse(storageConnectionString);
            _taskManager = taskManager;
        }

        public string UpLoadFile(string propertyName, Stream stream, Guid id, string name, string albumName, IDictionary<string, string> metadata = null)
        {
            try
            {
                var blobName = GetBlobName(PreparePropertyName(propertyName.Trim().ToLower()), albumName, id, name);
                var blobClient = _storageAccount.CreateCloudBlobClient();
                CloudBlobContainer container = blobClient.GetContainerReference(MAIN_CONTAINER);

                // The container is created on first upload with public read access to blobs (not
                // to listing), so the returned URI can be opened without credentials.
                if (!AsyncHelpers.RunSync(() => container.ExistsAsync()))
                {
                    AsyncHelpers.RunSync(() => container.CreateAsync());
                    AsyncHelpers.RunSync(() => container.SetPermissionsAsync(new BlobContainerPermissions { PublicAccess = BlobContainerPublicAccessType.Blob }));
                }

                var blockBlob = container.GetBlockBlobReference(blobName);
                if (metadata != null)
                {
                    foreach (var data in metadata)
                    {
                        blockBlob.Metadata.Add(data.Key, data.Value);
                    }
                }

                // The stream is rewound so bytes the caller already read are still uploaded. A
                // non-seekable stream throws here, outside the StorageException catch.
                stream.Position = 0;
                AsyncHelpers.RunSync(() => blockBlob.UploadFromStreamAsync(stream));

                // The returned full blob address is the form that DeleteFile(externalPath)
                // accepts.
                return blockBlob.Uri.OriginalString;
            }
            catch (StorageException)
            {
                return null;
            }
        }

        public bool DeleteFile(string propertyName, Guid id, string name, string albumName)
        {
            try
            {
                // No existence check is made; a missing blob fails the delete with a
                // StorageException and gives false.
                var blockBlob = GetBlockBlob(propertyName, id, name, albumName);
                AsyncHelpers.RunSync(() => blockBlob.DeleteAsync());
                return true;
            }
            catch (StorageException)
            {
                return false;
            }
        }

        public bool DeleteFile(string externalPath)
        {
            try
            {
                // The blob is addressed directly by its URI rather than by container and name. A
                // malformed string throws UriFormatException, which is not caught.
                var blockBlob = new CloudBlockBlob(new Uri(externalPath), _storageAccount.Credentials);
                AsyncHelpers.RunSync(() => blockBlob.DeleteAsync());
                return true;
            }
            catch (StorageException)
            {
                return false;
            }
        }

        public void UpdateMetaData(IDictionary<string, string> metadata, string propertyName, Guid id, string name, string albumName)
        {
            try
            {
                var blobName = GetBlobName(PreparePropertyName(propertyName.Trim().ToLower()), albumName, id, name);
                CloudBlobClient blobClient = _storageAccount.CreateCloudBlobClient();
                CloudBlobContainer container = blobClient.GetContainerReference(MAIN_CONTAINER);

                if (!AsyncHelpers.RunSync(() => container.ExistsAsync()))
                {
                    // A missing container throws a general Exception, which the StorageException
                    // handler below does not catch.
                    throw new Exception("Container " + propertyName + " not found");
                }

                CloudBlockBlob blockBlob = container.GetBlockBlobReference(blobName);
                if (metadata != null)
                {
                    foreach (var data in metadata)
                    {
                        blockBlob.Metadata.Add(data.Key, data.Value);
                    }
                }

                // Only the pairs set on this fresh reference are sent; the blob's stored metadata
                // is not fetched first.
                AsyncHelpers.RunSync(() => blockBlob.SetMetadataAsync());
            }
            catch (StorageException stEx)
            {
                // Storage failures are passed to the task manager's WriteError, and whatever it
                // returns is thrown.
                throw _taskManager.Value.WriteError(stEx);
            }
        }

        private CloudBlockBlob GetBlockBlob(string propertyName, Guid id, string name, string albumName)
        {
            var blobName = GetBlobName(PreparePropertyName(propertyName.Trim().ToLower()), albumName, id, name);
            var blobClient = _storageAccount.CreateCloudBlobClient();
            CloudBlobContainer container = blobClient.GetContainerReference(MAIN_CONTAINER);
            return container.GetBlockBlobReference(blobName);
        }

        private static string GetBlobName(DocumentType type, Guid id, string name)
        {
            return type.ToString().ToLower() + "/" + id + "_" + name.Replace(" ", "_");
        }

        private static string GetBlobName(string organization, string album, Guid id, string name)
        {
            // Take property " My-Org " (made "myorg"), album "Summer", a file id and name "Beach
            // Day.jpg". The name becomes "myorg/summer/<id>_Beach_Day.jpg": album lower-cased,
            // file name case kept, spaces turned into underscores.
            return organization.ToLower() + "/" + album.ToLower() + "/" + id + "_" + name.Replace(" ", "_");
        }

        /// <summary>
        /// Removes dots, hyphens, both slashes and spaces, so the property name forms exactly one
        /// path segment.
        /// </summary>
        private string PreparePropertyName(string currentPopertyName)
        {
            return currentPopertyName.Replace(".", "").Replace("-", "").Replace("/", "").Replace("\\", "").Replace(" ", "");
        }
    }
}
