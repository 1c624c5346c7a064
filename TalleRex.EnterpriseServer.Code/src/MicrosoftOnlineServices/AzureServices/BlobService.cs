/*
 * Stores, deletes and reads image blobs in Azure Storage through one connection string and one set
 * of client options. Album files go to a fixed container under a path built from the cleaned
 * property name, the lowercased album, the id and the file name; editor images go to a second
 * container under user and organization folders. Each operation creates its own token that cancels
 * after OperationTimeout. Upload and metadata failures are logged through the task manager and
 * rethrown, while deletes report failure by returning false.
 */
using Azure;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using Azure.Storage.Sas;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices
{
    public class BlobService : IBlobService
    {
        private const string MAIN_CONTAINER = "photos";
        private const string UPLOADED_EDITOR_IMAGES_CONTAINER = "editorimages";
        /// <summary>
        /// Caps a whole operation, container checks and retries included, while NetworkTimeout
        /// below limits each single request.
        /// </summary>
        private static readonly TimeSpan OperationTimeout = TimeSpan.FromSeconds(240);


        private readonly string _storageConnectionString;
        private readonly ITaskManager _taskManager;
        private readonly BlobClientOptions _blobClientOptions;

        public BlobService(string storageConnectionString, ITaskManager taskManager)
        {
            _storageConnectionString = storageConnectionString;
            _taskManager = taskManager;
            // Pins the storage API version. MaxRetries of 2 allows up to three attempts of at most
            // 120 s each, and the 240 s token cuts off the call as a whole.
            _blobClientOptions = new BlobClientOptions(BlobClientOptions.ServiceVersion.V2021_12_02)
            {
                Retry =
                {
                    MaxRetries = 2,
                    NetworkTimeout = TimeSpan.FromSeconds(120)
                }
            };
        }
        public string UpLoadFile(string propertyName, Stream stream, Guid id, string name, string albumName, IDictionary<string, string>? metadata = null)
        {
            using var cts = new CancellationTokenSource(OperationTimeout);
            try
            {
                // Example: propertyName " My-Org.com ", album "Summer", name "beach day.jpg" gives
                // "my-org.com" after Trim and ToLower, then "myorgcom", so the blob name is
                // "myorgcom/summer/{id}_beach_day.jpg".
                var objectName = GetBlobName(PreparePropertyName(propertyName.Trim().ToLower()), albumName, id, name);
                var container = new BlobContainerClient(_storageConnectionString, MAIN_CONTAINER, _blobClientOptions);
                // The container is created on first use with no anonymous access.
                if (!container.Exists(cts.Token))
                {
                    container.Create(PublicAccessType.None, cancellationToken: cts.Token);
                }
                var blob = container.GetBlobClient(objectName);
                // Rewinds the stream in case the caller has already read it. A non-seekable stream
                // throws here and goes through the general catch.
                stream.Position = 0;
                // The Content-Type header comes from the file extension of name, not from the
                // stream contents.
                blob.Upload(stream, new BlobUploadOptions
                {
                    HttpHeaders = new BlobHttpHeaders
                    {
                        ContentType = GetImageContentType(name)
                    }
                }, cts.Token);

                if (metadata != null)
                {
                    // Metadata is written in a second request after the upload, as given, without
                    // SanitizeMetadata.
                    blob.SetMetadata(metadata, cancellationToken: cts.Token);
                }

                return blob.Uri.OriginalString;
            }
            catch (OperationCanceledException)
            {
                // Expiry of the token is turned into a TimeoutException naming the path, and
                // whatever WriteError returns is thrown.
                throw _taskManager.WriteError(new TimeoutException($"Blob upload timed out after {OperationTimeout.TotalSeconds}s for {propertyName}/{albumName}/{name}"));
            }
            catch (Exception exception)
            {
                throw _taskManager.WriteError(exception);
            }
        }

        public string UploadHtmlEditorImage(Stream stream, string userName, string organizationName)
        {
            using var cts = new CancellationTokenSource(OperationTimeout);
            try
            {
                var container = new BlobContainerClient(_storageConnectionString, UPLOADED_EDITOR_IMAGES_CONTAINER, _blobClientOptions);
                if (!container.Exists(cts.Token))
                {
                    // The container is created private and then opened to anonymous blob reads, so
                    // returned URIs can be fetched without credentials. This happens only at
                    // creation, so an existing container keeps its policy.
                    container.Create(PublicAccessType.None, cancellationToken: cts.Token);
                    container.SetAccessPolicy(PublicAccessType.Blob, cancellationToken: cts.Token);
                }

                userName = PreparePropertyName(userName);
                // organizationName must not be null, because Replace on null throws.
                organizationName = PreparePropertyName(organizationName);

                // Example: user "user.one" with an empty organization gives "userone/shared". With
                // organization "Acme Ltd" it gives "userone/AcmeLtd", keeping its case.
                var dir = string.IsNullOrEmpty(organizationName) ? $"{userName}/shared" : $"{userName}/{organizationName}";

                // A fresh Guid is the blob name, with no extension and no Content-Type header, so
                // two uploads never share a name.
                var blob = container.GetBlobClient($"{dir}/{Guid.NewGuid()}");
                stream.Position = 0;
                blob.Upload(stream, cts.Token);
                return blob.Uri.OriginalString;
            }
            catch (OperationCanceledException)
            {
                throw _taskManager.WriteError(new TimeoutException($"Blob upload timed out after {OperationTimeout.TotalSeconds}s for editor image"));
            }
            catch (Exception exception)
            {
                throw _taskManager.WriteError(exception);
            }
        }

        public bool DeleteFile(string propertyName, Guid id, string name, string albumName)
        {
            using var cts = new CancellationTokenSource(OperationTimeout);
            try
            {
                // Derives the same name UpLoadFile derives from the same arguments, so this
                // deletes the blob that upload created.
                var blob = GetBlobClient(propertyName, id, name, albumName);
                blob.Delete(cancellationToken: cts.Token);
                return true;
            }
            catch (OperationCanceledException)
            {
                // Timeouts, a missing blob and any other error all end in false and are not
                // logged.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only the container and blob names are taken from the URI; the blob is then deleted
        /// through the configured storage account.
        /// </summary>
        public bool DeleteFile(string externalPath)
        {
            using var cts = new CancellationTokenSource(OperationTimeout);
            try
            {
                // new Uri throws on a malformed or relative path, which also ends in false.
                var builder = new BlobUriBuilder(new Uri(externalPath));
                var blobClient = new BlobClient(_storageConnectionString, builder.BlobContainerName, builder.BlobName, _blobClientOptions);
                blobClient.Delete(cancellationToken: cts.Token);
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public (byte[] Bytes, string MimeType) DownloadByExternalPath(string externalPath)
        {
            using var cts = new CancellationTokenSource(OperationTimeout);

            // Unlike the other methods this one has no catch. A bad path, a missing blob or an
            // OperationCanceledException after the timeout all propagate to the caller unlogged.
            var uri = new Uri(externalPath);
            var builder = new BlobUriBuilder(uri);
            var containerName = builder.BlobContainerName;
            var blobName = builder.BlobName;

            // A URI naming only the account, or only a container, has no blob name and is rejected
            // before any request.
            if (string.IsNullOrEmpty(containerName) || string.IsNullOrEmpty(blobName))
            {
                throw new ArgumentException($"Invalid blob path: {externalPath}", nameof(externalPath));
            }

            var blobClient = new BlobClient(_storageConnectionString, containerName, blobName, _blobClientOptions);
            // DownloadContent buffers the entire blob in memory before it is copied to the array.
            var response = blobClient.DownloadContent(cts.Token);

            var imageData = response.Value.Content.ToArray();

            var contentType = response.Value.Details.ContentType;
            // A stored type is kept only if it starts with "image/". Example: "album/{id}_pic.PNG"
            // stored as "application/octet-stream" falls back to the extension and returns
            // "image/png".
            var imageContentType = !string.IsNullOrEmpty(contentType) && contentType.StartsWith("image/")
                ? contentType
                : GetImageContentType(blobName);

            return (imageData, imageContentType);
        }

        public void UpdateMetaData(IDictionary<string, string> metadata, string propertyName, Guid id, string name, string albumName)
        {
            using var cts = new CancellationTokenSource(OperationTimeout);
            try
            {
                // Uses the same name derivation as UpLoadFile, so the same arguments address the
                // same blob.
                var objectName = GetBlobName(PreparePropertyName(propertyName.Trim().ToLower()), albumName, id, name);
                var container = new BlobContainerClient(_storageConnectionString, MAIN_CONTAINER, _blobClientOptions);
                if (!container.Exists(cts.Token))
                {
                    // Thrown inside the try, so it is logged and rethrown by the general catch.
                    throw new Exception("Container " + propertyName + " not found");
                }
                var blob = container.GetBlobClient(objectName);

                if (!blob.Exists(cts.Token))
                {
                    // A missing blob is not an error: the skip is written as an ordinary message
                    // and the method returns.
                    this._taskManager.Write("Blob " + objectName + " not found, metadata update skipped");
                    return;
                }

                // Set Blob Metadata replaces the blob's whole metadata set. Example: {"1st-Name":
                // "Zoë"} becomes {"_1stName": "Zo"}, and null metadata clears all existing
                // entries.
                blob.SetMetadata(SanitizeMetadata(metadata), cancellationToken: cts.Token);
            }
            catch (OperationCanceledException)
            {
                throw _taskManager.WriteError(new TimeoutException($"Blob metadata update timed out after {OperationTimeout.TotalSeconds}s for {propertyName}/{albumName}/{name}"));
            }
            catch (Exception exception)
            {
                throw _taskManager.WriteError(exception);
            }
        }

        private BlobClient GetBlobClient(string propertyName, Guid id, string name, string albumName)
        {
            var objectName = GetBlobName(PreparePropertyName(propertyName.Trim().ToLower()), albumName, id, name);
            var container = new BlobContainerClient(_storageConnectionString, MAIN_CONTAINER, _blobClientOptions);
            return container.GetBlobClient(objectName);
        }

        /// <summary>
        /// Builds "type/id_name", with the enum name lowercased and spaces in name changed to
        /// underscores.
        /// </summary>
        private static string GetBlobName(DocumentType type, Guid id, string name)
        {
            return type.ToString().ToLower() + "/" + id.ToString() + "_" + name.Replace(" ", "_");
        }

        private static string GetBlobName(string organization, string album, Guid id, string name)
        {
            // organization is lowercased again, but album is only lowercased, so any '/' in it
            // adds a folder level.
            return organization.ToLower() + "/" + album.ToLower() + "/" + id.ToString() + "_" + name.Replace(" ", "_");
        }

        private static IDictionary<string, string> SanitizeMetadata(IDictionary<string, string>? metadata)
        {
            var sanitizedMetadata = new Dictionary<string, string>();

            if (metadata == null)
            {
                // Null gives an empty dictionary rather than null, so callers always pass a valid
                // set.
                return sanitizedMetadata;
            }

            foreach (var keyValue in metadata)
            {
                var sanitizedKey = SanitizeMetadataKey(keyValue.Key);
                if (string.IsNullOrEmpty(sanitizedKey))
                {
                    // Keys that lose every character in cleaning are dropped.
                    continue;
                }

                // Two keys that clean to the same string collide here, and the later one in
                // enumeration order wins.
                sanitizedMetadata[sanitizedKey] = SanitizeMetadataValue(keyValue.Value);
            }

            return sanitizedMetadata;
        }

        private static string SanitizeMetadataKey(string? key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            var sanitized = new global::System.Text.StringBuilder(key.Length);
            foreach (var character in key)
            {
                // && binds tighter than ||, so this keeps ASCII letters and digits plus the
                // underscore.
                if (char.IsLetterOrDigit(character) && character < 128 || character == '_')
                {
                    sanitized.Append(character);
                }
            }

            var result = sanitized.ToString();

            if (result.Length > 0 && char.IsDigit(result[0]))
            {
                // Prefixes an underscore so the key does not start with a digit, e.g. "2024"
                // becomes "_2024".
                result = "_" + result;
            }

            return result;
        }

        private static string SanitizeMetadataValue(string? value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var sanitized = new global::System.Text.StringBuilder(value.Length);
            foreach (var character in value)
            {
                // Keeps printable ASCII, 32 through 126, and drops control characters and anything
                // non-ASCII.
                if (character >= 32 && character < 127)
                {
                    sanitized.Append(character);
                }
            }

            return sanitized.ToString();
        }

        private string PreparePropertyName(string currentPopertyName)
        {
            // Strips path separators, dots, hyphens and spaces so the value forms a single folder
            // name. Case is left unchanged.
            return currentPopertyName.Replace(".", "").Replace("-", "").Replace("/", "").Replace("\\", "").Replace(" ", "");
        }

        private static string GetImageContentType(string? fileName)
        {
            // The extension check ignores case and is empty for a null name or one without a dot.
            // Example: "Photo.JPEG" gives "jpeg", which maps to "image/jpeg".
            var extension = Path.GetExtension(fileName ?? string.Empty).TrimStart('.').ToLowerInvariant();

            return extension switch
            {
                "jpg" or "jpeg" => "image/jpeg",
                "png" => "image/png",
                "heic" => "image/jpeg",
                "gif" => "image/gif",
                "webp" => "image/webp",
                "avif" => "image/avif",
                "bmp" => "image/bmp",
                "svg" => "image/svg+xml",
                "tif" or "tiff" => "image/tiff",
                "ico" => "image/x-icon",
                _ => "application/octet-stream"
            };
        }
    }
}
