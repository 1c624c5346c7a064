/*
 * Manages photo albums and their images by keeping four stores in step: album and image rows
 * through the documentation data provider, image files in Azure blob storage, tags through the
 * tagged items controller, and per-album access peers through the access items controller. Each
 * storage call builds a new BlobService from the user's "DocumentationAzureBlobConnection" setting
 * and names the file by organization, document id, file name and album name. Public methods check
 * arguments before their try block, open a logged task, send any failure through LogWriteError and
 * close the task in finally. Logging goes through the task manager only when _useTaskManager is
 * set.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data;
using System.Xml;
using Simple = System.Xml.Serialization;
using System.Data.SqlTypes;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Gallery.Entities;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Gallery.Models;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Tags;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Access;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Code.Documentation.Gallery
{
    /// <summary>
    /// Every public method validates its arguments, then does its work inside try/catch/finally. A
    /// failed argument check throws before the try block, so that exception is not passed through
    /// LogWriteError.
    /// </summary>
    public class GalleryService : IGalleryService
	{
        /// <summary>
        /// Not set by any constructor. Each method that touches storage assigns a new BlobService
        /// here before using it, so no blob state carries over from one call to the next.
        /// </summary>
        private IBlobService _blobService;
        /// <summary>
        /// Source of all album and image rows. The first constructor creates a
        /// DocumentationDataProvider itself; the other two take one as an argument.
        /// </summary>
        private readonly IDocumentationDataProvider _documentationDataProvider;
        /// <summary>
        /// Resolved on first use of .Value. Supplies user settings, including the blob connection
        /// string and the photo access hours.
        /// </summary>
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;
        /// <summary>
        /// Holds tags that link users, locations and devices to images. Entries are keyed by the
        /// image id and LinkedItemType.Image.
        /// </summary>
        private readonly Lazy<TalleRex.EnterpriseServer.Code.Documentation.TaggedItems.ITaggedItemsController> _taggedItemsController;
        /// <summary>
        /// Holds the peers of private albums. Entries are keyed by the album id and
        /// LinkedItemType.Album.
        /// </summary>
        private readonly Lazy<TalleRex.EnterpriseServer.Code.Documentation.Access.IAccessItemsController> _accessItemsController;
        /// <summary>
        /// Switches on every Log* helper except LogWrite. Only the third constructor sets it, so it
        /// stays false otherwise.
        /// </summary>
        private readonly bool _useTaskManager;
        private readonly Lazy<ITaskManager> _taskManager;


        /// <summary>
        /// Supplies all the controllers and the task manager but leaves _useTaskManager false, so
        /// the logging helpers that check the flag do nothing.
        /// </summary>
        public GalleryService(
            Lazy<IUserController> userController, 
            Lazy<IOrganizationController> organizationController,
            Lazy<TalleRex.EnterpriseServer.Code.Documentation.TaggedItems.ITaggedItemsController> taggedItemsController,
            Lazy<TalleRex.EnterpriseServer.Code.Documentation.Access.IAccessItemsController> accessItemsController,
            Lazy<ITaskManager> taskManager)
		{
            _taskManager = taskManager;
            _userController = userController;
            _organizationController = organizationController;
            _taggedItemsController = taggedItemsController;
            _accessItemsController = accessItemsController;
            // This constructor creates its own provider instead of taking one.
            _documentationDataProvider = new DocumentationDataProvider();
        }

        /// <summary>
        /// Assigns only the provider. The Lazy controller fields and the task manager remain
        /// unassigned, and logging stays off.
        /// </summary>
        public GalleryService(IDocumentationDataProvider documentationDataProvider)
            : base()
        {
            _documentationDataProvider = documentationDataProvider;
        }

        /// <summary>
        /// Assigns the provider plus the flag that switches the flag-checking Log* helpers on. The
        /// Lazy controller fields and the task manager are not assigned here.
        /// </summary>
        public GalleryService(IDocumentationDataProvider documentationDataProvider, bool use_taskManager)
            : base()
        {
            _documentationDataProvider = documentationDataProvider;
            _useTaskManager = use_taskManager;

        }

        /// <summary>
        /// Returns the user's albums as view models, each with a cover path, a photo count and
        /// access peers. When tagType parses to Devices, Locations or Users, an album is kept only
        /// if at least one of its images carries a tag of that kind. Finally it appends placeholder
        /// entries for the configured system album names the user does not already have.
        /// </summary>
        public List<GalleryAlbumViewModel> GetAlbumsByUserId(int userId, string tagType = null)
        {
            LogStartTask("GalleryService", "GET_ALBUMS_BY_USER_ID");
            LogWriteParameter("USER_ID", userId);
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            try
            {
                var result = new List<GalleryAlbumViewModel>();
                var albums = ObjectUtils.CreateListFromDataReader<GalleryAlbum>(_documentationDataProvider.GetGalleryAlbumByUserId(userId));
                // The policy settings group gives the hour window that GetHaveAccess uses for
                // access items that carry no window of their own.
                var userSettings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                if (userSettings == null) throw new Exception("Photos Policy not configured.");
                // Convert.ToInt32 turns a null setting into 0 and throws FormatException on
                // non-numeric text; that exception is rethrown through LogWriteError.
                int availableHours = Convert.ToInt32(userSettings["DocumentationPhotosAvailableHours"]);

                // Enum.TryParse is case-sensitive and also accepts numeric strings. "Locations"
                // turns filtering on, "locations" or "foo" leave it off, and null or an empty
                // string skip parsing entirely.
                TagType tagTypeEnum = new TagType();
                bool isTagTypeExistsInEnum = false;
                if (!String.IsNullOrEmpty(tagType))
                    isTagTypeExistsInEnum = Enum.TryParse(tagType, out tagTypeEnum);

                foreach (var album in albums)
                {
                    // GetAlbumImages runs a separate tag lookup for every image, so this loop
                    // costs one tag query per image in each album.
                    var images = GetAlbumImages(album.Id);
                    // A value that parses to any other TagType member matches none of the branches
                    // below, so that album is not filtered.
                    if (isTagTypeExistsInEnum)
                    {
                        if (tagTypeEnum == TagType.Devices)
                        {
                            // Example: with tagType "Devices", an album whose images have only
                            // location tags is skipped.
                            if (!images.Exists(ai => ai.ImageTags.SelectedDevicesTags.Count > 0))
                                continue;
                        } 
                        else if (tagTypeEnum == TagType.Locations)
                        {
                            if (!images.Exists(ai => ai.ImageTags.SelectedLocationsTags.Count > 0))
                                continue;
                        } 
                        else if (tagTypeEnum == TagType.Users)
                        {
                            if (!images.Exists(ai => ai.ImageTags.SelectedUsersTags.Count > 0))
                                continue;
                        } 
                    }

                    // Cover choice: the first image flagged as main, otherwise the first image,
                    // otherwise an empty string. Example: images A (not main) and B (main) give
                    // B's path; images A and B with neither main give A's path.
                    var mainImage = images.FirstOrDefault(ai => ai.IsMainImage == true);
                    var mainStringImage = mainImage != null ? mainImage.ExternalPath : (images.Any() ? images.First().ExternalPath : String.Empty);
                    var galleryAlbumViewModel = new GalleryAlbumViewModel()
                    {
                        Id = album.Id,
                        Name = album.Name,
                        UserId = album.UserId,
                        ExternalPath = mainStringImage,
                        Photos = images.Count,
                        IsPrivate = album.IsPrivate,
                        AvailablePeersIds = GetAlbumAccesItems((long)album.Id, availableHours),
                    };
                    result.Add(galleryAlbumViewModel);
                }
                // Each SettingsArray entry is read at index 1 as the album name. Placeholders are
                // added even when a tag filter is active, since they have no images to test.
                var systemAlbums = _userController.Value.GetUserSettings(userId, "PhotosSystemAlbums");
                var systemAlbumNames = systemAlbums.SettingsArray;
                foreach (var item in systemAlbumNames)
                {
                    // Names are compared case-insensitively. Example: a system name "Receipts" is
                    // not added when the user already has an album called "receipts".
                    if (!result.Exists(r => r.Name.Equals(item[1], StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // Id -1 marks a placeholder. GetAlbumImages returns an empty list for it
                        // instead of throwing.
                        result.Add(new GalleryAlbumViewModel()
                        {
                            ExternalPath = "",
                            Name = item[1],
                            Id =-1,
                            AvailablePeersIds = new List<AccessPeerViewModel>(),
                            IsPrivate = false,
                            Photos = 0,
                            UserId = userId

                        });
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // LogWriteError returns the exception to throw: the task manager's result when
                // logging is on, otherwise ex itself.
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Returns the album's images mapped to view models, each filled with its own tags. -1 is
        /// the placeholder id used by GetAlbumsByUserId and yields an empty list. Any other id
        /// below 1 is rejected.
        /// </summary>
        public List<GalleryAlbumImageViewModel> GetAlbumImages(long galleryAlbumId)
        {
            LogStartTask("GalleryService", "GET_ALBUMS_IMAGES_BY_ALBUM_ID");
            LogWriteParameter("GALLERY_ALBUM_ID", galleryAlbumId);
            if (galleryAlbumId == -1L)
            {
                return new List<GalleryAlbumImageViewModel>();
            }
            else if (galleryAlbumId < 1)
            {
                throw new ArgumentException("Incorrect gallery album id");
            }
            try
            {
                // The Select is lazy. It runs at ToList inside the try block, so a failure in
                // GetImagesTags is caught and logged here.
                var albumImages = ObjectUtils.CreateListFromDataReader<GalleryImageInfo>(_documentationDataProvider.GetGalleryImageInfoByGalleryAlbumId(galleryAlbumId))
                                        .Select(albumImage => new GalleryAlbumImageViewModel()
                                        {
                                            Id = albumImage.Id,
                                            Name = albumImage.Name,
                                            ExternalPath = albumImage.ExternalPath,
                                            DateOfCreation = albumImage.DateOfCreation.ToString("G"),
                                            Title = albumImage.Title,
                                            IsMainImage = albumImage.IsMainImage,
                                            Hashtags = albumImage.Hashtags,
                                            AlbumId = albumImage.GalleryAlbumId,
                                            IdDocument = albumImage.IdDocument,
                                            ImageTags = GetImagesTags(albumImage.CreatedBy, new List<long>() { albumImage.Id })

                                        });
                return albumImages.ToList();
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex); ;
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Inserts the album row and returns its new id. For a private album it also records the
        /// given peers as access items.
        /// </summary>
        public long AddAlbum(GalleryAlbumViewModel newAlbum)
        {
            LogStartTask("GalleryService", "ADD_ALBUM");
            if (newAlbum == null)
            {
                throw new ArgumentNullException("Not passed album");
            }
            if (String.IsNullOrEmpty(newAlbum.Name))
            {
                LogWriteError("Album name can't be empty");
                throw new ArgumentException("Album name can't be empty");
            }
            LogWriteParameter("ALBUM_NAME", newAlbum.Name);
            try
            {
                // newAlbum.UserId fills both user arguments of the insert.
                long result = _documentationDataProvider.AddGalleryAlbum(newAlbum.UserId, newAlbum.Name, newAlbum.UserId, newAlbum.IsPrivate);
                LogWriteParameter("ALBUM_CREATED", result);
                // Public albums ignore AvailablePeersIds. For private ones that list must be
                // non-null, and each PeerId is narrowed to int.
                if (newAlbum.IsPrivate)
                {
                    var accessUsers = new List<AccessItemModel>();
                    foreach (var availablePeer in newAlbum.AvailablePeersIds)
                    {
                        var accessUserModel = new AccessItemModel
                        {
                            AccessUserId = (int)availablePeer.PeerId,
                            AccessUserName = availablePeer.PeerName,
                        };
                        accessUsers.Add(accessUserModel);
                    }
                    var availableHours = GetAvailableHours(newAlbum.UserId);
                    // One access item with status Open covers all peers. It stores the policy hour
                    // window, the UTC times and the new album id narrowed to int.
                    _accessItemsController.Value.AddAccessItem(AccessStatus.Open, accessUsers.ToArray(), LinkedItemType.Album, (int)result, DateTime.UtcNow, string.Empty, newAlbum.UserId, DateTime.UtcNow, DateTime.UtcNow, availableHours, false);
                    LogWrite("ACCESS_PEERS_ADDED");
                }

                return result;
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Removes an album the user owns. First it deletes each image's tags and blob, then the
        /// album's access items, and last the album row. Any failed check throws before anything is
        /// deleted.
        /// </summary>
        public void DeleteAlbum(long id, int userId, int itemId)
        {
            LogStartTask("GalleryService", "DELETE_ALBUM");
            if (id < 1)
            {
                throw new ArgumentException("Incorrect album id");
            }
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (itemId < 1)
            {
                throw new ArgumentException("Incorrect item id");
            }
            LogWriteParameter("ALBUM_ID", id);
            LogWriteParameter("USER_ID", userId);
            LogWriteParameter("ITEM_ID", itemId);
            try
            {
                // Ownership check. This loads every album of the user, with images and tags, just
                // to find the id. Placeholders have id -1 and cannot match, because ids below 1
                // were already rejected.
                var myAlbums = GetAlbumsByUserId(userId);
                if (!myAlbums.Exists(a => a.Id == id))
                {
                    throw new Exception(string.Format("Album with id = {0} not exists for user with id = {1}", id, userId));
                }
                // The album name is needed because it is part of each blob's location.
                var Album = GetAlbumById(id);
                if (Album == null)
                {
                    throw new Exception(string.Format("Album with id = {0} not found", id));
                }
                var images = GetAlbumImages(id);
                var userSettings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                // An empty connection string stops the deletion before any tag or blob is touched.
                if (string.IsNullOrEmpty(userSettings["DocumentationAzureBlobConnection"]))
                {
                    throw new Exception(string.Format("Settings by user id = {0} not found.", userId));
                }
                // itemId selects the organization whose name or id, chosen by GetPropertyName, is
                // the first part of every blob location.
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new Exception(string.Format("Organization with itemid = {0} not found.", itemId));
                }
                foreach (var image in images)
                {
                    _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType((int)image.Id, (int)LinkedItemType.Image);
                    // A new BlobService is built for every image.
                    _blobService = new BlobService(userSettings["DocumentationAzureBlobConnection"],_taskManager);
                    // A blob is found by organization name, document id, file name and album name,
                    // the same values AddImage used to upload it.
                    _blobService.DeleteFile(GetPropertyName(organization), image.IdDocument, image.Name, Album.Name);
                }
                // Access items go before the row. A failure in any earlier step leaves the row in
                // place, because the exception skips this point.
                _accessItemsController.Value.DeleteAccessItemsByLinkedItemIdAndLinkedItemType((int)id, LinkedItemType.Album, userId);
                _documentationDataProvider.DeleteGalleryAlbum(id);
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Renames the album while keeping its stored privacy flag. userId fills both user
        /// arguments. Blob calls elsewhere use the album's current name as part of each file's
        /// location.
        /// </summary>
        public void UpdateAlbumName(long id, int userId, string newName)
        {
            LogStartTask("GalleryService", "UPDATE_ALBUM_NAME");
            if (id < 1)
            {
                throw new ArgumentException("Incorrect album id");
            }
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (String.IsNullOrEmpty(newName))
            {
                throw new ArgumentException("Incorrect album name");
            }
            LogWriteParameter("ALBUM_ID", id);
            LogWriteParameter("USER_ID", userId);
            LogWriteParameter("NEW_ALBUM_NAME", newName);
            try
            {
                var album = GetAlbumById(id);
                if (album == null)
                {
                    throw new Exception(string.Format("Album with id = {0} not found", id));
                }
                _documentationDataProvider.UpdateGalleryAlbum(id, userId, newName, userId, album.IsPrivate);
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Rewrites name and privacy, then replaces the access list: existing peers are always
        /// deleted, and new ones are added only when the album is private. Example: switching an
        /// album from private to public leaves it with no access items.
        /// </summary>
        public void UpdateAlbum(GalleryAlbumViewModel updateAlbum)
        {
            LogStartTask("GalleryService", "UPDATE_ALBUM");
            if (updateAlbum == null)
            {
                throw new ArgumentException("Incorrect album");
            }
            if (updateAlbum.Id < 1)
            {
                throw new ArgumentException("Incorrect album id");
            }
            if (updateAlbum.UserId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (String.IsNullOrEmpty(updateAlbum.Name))
            {
                throw new ArgumentException("Incorrect album name");
            }
            LogWriteParameter("ALBUM_ID", updateAlbum.Id);
            LogWriteParameter("USER_ID", updateAlbum.UserId);
            LogWriteParameter("NEW_ALBUM_NAME", updateAlbum.Name);
            LogWriteParameter("IS_PRIVATE", updateAlbum.IsPrivate.ToString());
            try
            {
                var album = GetAlbumById(updateAlbum.Id);
                if (album == null)
                {
                    throw new Exception(string.Format("Album with id = {0} not found", updateAlbum.Id));
                }
                _documentationDataProvider.UpdateGalleryAlbum(updateAlbum.Id, updateAlbum.UserId, updateAlbum.Name, updateAlbum.UserId, updateAlbum.IsPrivate);
                LogWriteParameter("ALBUM_UPDATEED", updateAlbum.Id);
                LogWriteParameter("DELETE_CURRENT_AVAILABLE_PEERS", updateAlbum.Id);
                // The delete runs before the privacy check, so a non-private update also clears
                // the album's peers.
                _accessItemsController.Value.DeleteAccessItemsByLinkedItemIdAndLinkedItemType((int)updateAlbum.Id, LinkedItemType.Album, updateAlbum.UserId);
                LogWriteParameter("DELETED_CURRENT_AVAILABLE_PEERS", updateAlbum.Id);
                if (updateAlbum.IsPrivate)
                {
                    var accessUsers = new List<AccessItemModel>();
                    foreach (var availablePeer in updateAlbum.AvailablePeersIds)
                    {
                        var accessUserModel = new AccessItemModel
                        {
                            AccessUserId = (int)availablePeer.PeerId,
                            AccessUserName = availablePeer.PeerName,
                        };
                        accessUsers.Add(accessUserModel);
                    }
                    var availableHours = GetAvailableHours(updateAlbum.UserId);
                    LogWriteParameter("CREATE_AVAILABLE_PEERS", updateAlbum.Id);
                    // Same single Open access item as in AddAlbum, with the policy hour window
                    // read just above.
                    _accessItemsController.Value.AddAccessItem(AccessStatus.Open, accessUsers.ToArray(), LinkedItemType.Album, (int)updateAlbum.Id, DateTime.UtcNow, string.Empty, updateAlbum.UserId, DateTime.UtcNow, DateTime.UtcNow, availableHours, false);
                    LogWriteParameter("CREATED_AVAILABLE_PEERS", updateAlbum.Id);
                    // LogWrite does not check _useTaskManager, and this line is reached only in
                    // the private branch.
                    LogWrite("ALBUM_UPDATED");
                }
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Reads the same policy setting as GetAlbumsByUserId. A null value becomes 0 hours, and no
        /// null check is made on the settings object.
        /// </summary>
        private int GetAvailableHours(int userId)
        {
            var userSettings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
            return Convert.ToInt32(userSettings["DocumentationPhotosAvailableHours"]);
        }

        /// <summary>
        /// Maps the album row to a view model. Every caller treats a null result as "not found".
        /// </summary>
        public GalleryAlbumViewModel GetAlbumById(long id)
        {
            LogStartTask("GalleryService", "GET_ALBUM_BY_ID");
            if (id < 1)
            {
                throw new ArgumentException("Incorrect album id");
            }
            LogWriteParameter("ALBUM_ID", id);
            try
            {
                return ObjectUtils.FillObjectFromDataReader<GalleryAlbumViewModel>(_documentationDataProvider.GetGalleryAlbumById(id));
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Like GetAlbumById, but it also fills the peers. userId is used only to read the policy
        /// hour window that decides each peer's HaveAccess.
        /// </summary>
        public GalleryAlbumViewModel GetAlbumWithAvailablePeersById(long id, int userId)
        {
            LogStartTask("GalleryService", "GET_ALBUM_WITH_AVAILABLE_PEERS_BY_ID");
            if (id < 1)
            {
                throw new ArgumentException("Incorrect album id");
            }
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            LogWriteParameter("ALBUM_ID", id);
            LogWriteParameter("USER_ID", userId);
            try
            {
                var album = ObjectUtils.FillObjectFromDataReader<GalleryAlbumViewModel>(_documentationDataProvider.GetGalleryAlbumById(id));
                var userSettings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                int availableHours = Convert.ToInt32(userSettings["DocumentationPhotosAvailableHours"]);
                album.AvailablePeersIds = GetAlbumAccesItems(id, availableHours);
                return album;
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Uploads one image and records it. It checks the album and user, decodes the base64
        /// content, uploads it under a new document Guid inside the album's folder name, then
        /// inserts the image row. An optional tagInfo adds blob metadata and one tagged item.
        /// </summary>
        public GalleryAlbumImageViewModel AddImage(
            long albumId,
            int userId,
            string fileName,
            string base64StringContent,
            DateTime dateOfCreation,
            int itemId,
            string tagInfo = null)
        {
            LogStartTask("GalleryService", "ADD_IMAGE");
            if (albumId < 1)
            {
                throw new ArgumentException("Incorrect album id");
            }
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("Incorrect file name");
            }
            if (String.IsNullOrEmpty(base64StringContent))
            {
                throw new ArgumentException("File base64 content can't be empty");
            }
            if (itemId < 1)
            {
                throw new ArgumentException("Incorrect item id");
            }
            LogWriteParameter("ALBUM_ID", albumId);
            LogWriteParameter("USER_ID", userId);
            LogWriteParameter("FILE_ID", fileName);
            LogWriteParameter("DAY_OF_CREATINON", dateOfCreation);
            LogWriteParameter("BASE64_CONTENT_LENGTH", base64StringContent.Length);
            LogWriteParameter("ITEM_ID", itemId);
            try
            {
                var album = GetAlbumById(albumId);
                if (album == null)
                {
                    throw new Exception(string.Format("Album with id = {0} not found", albumId));
                }
                var user = _userController.Value.GetUser(userId);
                if (user == null)
                {
                    throw new Exception(string.Format("User with id = {0} not found", userId));
                }
                // The Guid becomes the image's IdDocument, and it forms part of the blob's
                // location from then on.
                var idDocument = Guid.NewGuid();
                // Invalid base64 throws FormatException here. The exception is caught below and
                // rethrown through LogWriteError.
                var byteArray = Convert.FromBase64String(base64StringContent);
                var stream = new MemoryStream(byteArray);
                var userSettings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                if (string.IsNullOrEmpty(userSettings["DocumentationAzureBlobConnection"]))
                {
                    throw new Exception(string.Format("Settings by user id = {0} not found.", userId));
                }
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new Exception(string.Format("Organization with itemid = {0} not found.", itemId));
                }
                _blobService = new BlobService(userSettings["DocumentationAzureBlobConnection"],_taskManager);
                // The upload returns the URL that is stored as the image's ExternalPath.
                // UpdateImagesAlbums later downloads the image from that URL.
                var urlPhoto = _blobService.UpLoadFile(GetPropertyName(organization), stream, idDocument, fileName, album.Name);
                // fileName fills both the name and the title. The hashtags field starts empty and
                // the main flag starts false.
                var albumImageId = _documentationDataProvider.AddGalleryImageInfo(albumId, idDocument, urlPhoto, fileName, dateOfCreation, fileName, String.Empty, userId, false);
                if (!string.IsNullOrEmpty(tagInfo))
                {
                    // tagInfo is read as "Type:Id:Name", and at least three parts are required.
                    // Example: "Devices:42:Printer" gives the metadata key "Devices_42" with value
                    // fileName, and a tag with type Devices, item 42 and name "Printer".
                    var splitedTagInfo = tagInfo.Split(':');
                    LogWriteParameter("TAG_INFO", tagInfo);
                    var metaData = new Dictionary<string, string>
                    {
                        {splitedTagInfo[0]+"_"+splitedTagInfo[1], fileName}
                    };
                    _blobService.UpdateMetaData(metaData, GetPropertyName(organization), idDocument, fileName, album.Name);

                    TagType itemType;
                    // The TryParse result is not checked. If parsing fails, itemType holds
                    // default(TagType).
                    Enum.TryParse(splitedTagInfo[0], out itemType);

                    // Convert.ToInt32 throws FormatException when the second part is not numeric.
                    var itemId2 = Convert.ToInt32(splitedTagInfo[1]);
                    // The tag timestamp uses local time, while access items get UTC times.
                    _taggedItemsController.Value.AddTaggedItem(userId, (int)itemType, itemId2, (int)LinkedItemType.Image, (int)albumImageId, DateTime.Now, splitedTagInfo[2]);
                }
                // Only album id, image id, date and name are filled in the returned model.
                return new GalleryAlbumImageViewModel
                {
                    AlbumId = albumId,
                    Id = albumImageId,
                    DateOfCreation = dateOfCreation.ToString("G"),
                    Name = fileName
                };
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Deletes the images one id at a time: their tags, their blob, then their row. The first
        /// failing id stops the loop, and images handled before it stay deleted. The ids list must
        /// be non-null, because Count is read before the try block.
        /// </summary>
        public void DeleteImages(List<long> ids, int userId, int itemId)
        {
            LogStartTask("GalleryService", "DELETE_IMAGE");
            if (ids.Count < 1)
            {
                throw new ArgumentException("No images");
            }
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (itemId < 1)
            {
                throw new ArgumentException("Incorrect item id");
            }
            LogWriteParameter("IMAGE_ID", String.Join(", ", ids));
            LogWriteParameter("USER_ID", userId);
            LogWriteParameter("ITEM_ID", itemId);
            try
            {
                foreach (var id in ids)
                {
                    LogWriteParameter("GET_IMAGE_WITH_ID", id);
                    var image = GetImageById(id);
                    if (image == null)
                    {
                        throw new Exception(string.Format("Image with id = {0} not found", id));
                    }
                    LogWriteParameter("DELETE_IMAGE_WITH_ID_FROM_AZURE", image.Id);
                    LogWriteParameter("DELETE_IMAGE_WITH_ID_DOCUMENT_FROM_AZURE", image.IdDocument);
                    // Settings, organization and album are read again for every image.
                    var userSettings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                    if (string.IsNullOrEmpty(userSettings["DocumentationAzureBlobConnection"]))
                    {
                        throw new Exception(string.Format("Settings by user id = {0} not found.", userId));
                    }
                    // Tags are removed before the organization and album checks below.
                    _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType((int)image.Id, (int)LinkedItemType.Image);
                    var organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        throw new Exception(string.Format("Organization with itemid = {0} not found.", itemId));
                    }
                    // The image's own AlbumId is used to find the album name, so one call can
                    // delete images from several albums.
                    var album = GetAlbumById(image.AlbumId);
                    if (album == null)
                    {
                        throw new Exception(string.Format("Album with id = {0} not found", image.AlbumId));
                    }
                    _blobService = new BlobService(userSettings["DocumentationAzureBlobConnection"],_taskManager);
                    _blobService.DeleteFile(GetPropertyName(organization), image.IdDocument, image.Name, album.Name);
                    LogWriteParameter("DELETE_IMAGE_WITH_ID_FROM_DB", image.Id);
                    _documentationDataProvider.DeleteGalleryImageInfo(id);
                }
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Maps one image row to a view model. Every caller treats a null result as "not found".
        /// </summary>
        public GalleryAlbumImageViewModel GetImageById(long id)
        {
            LogStartTask("GalleryService", "GET_IMAGE_BY_ID");
            if (id < 1)
            {
                throw new ArgumentException("Incorrect image id");
            }
            LogWriteParameter("IMAGE_ID", id);
            try
            {
                return ObjectUtils.FillObjectFromDataReader<GalleryAlbumImageViewModel>(_documentationDataProvider.GetGalleryImageInfoById(id));
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Read-modify-write: every stored field is copied back unchanged except the title, which
        /// becomes newTitle.
        /// </summary>
        public void UpdateImageTitle(long id, int userId, string newTitle)
        {
            LogStartTask("GalleryService", "UPDATE_IMAGE_TITLE");
            if (id < 1)
            {
                throw new ArgumentException("Incorrect image id");
            }
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (String.IsNullOrEmpty(newTitle))
            {
                throw new ArgumentException("Title can't be empty");
            }
            LogWriteParameter("IMAGE_ID", id);
            LogWriteParameter("USER_ID", userId);
            LogWriteParameter("NEW_TITLE", newTitle);
            try
            {
                var image = GetImageById(id);
                if (image == null)
                {
                    throw new Exception(string.Format("Image with id = {0} not found", id));
                }
                // DateOfCreation is held as a string in the view model and is parsed back with the
                // current culture.
                var dateOfCreation = DateTime.Parse(image.DateOfCreation);
                _documentationDataProvider.UpdateGalleryImageInfo(id, image.AlbumId, image.IdDocument, image.ExternalPath, image.Name, dateOfCreation, newTitle, image.Hashtags, userId, image.IsMainImage);
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Rewrites the image row with newDescription in the argument position that the other
        /// update calls fill from image.Hashtags. Reading the Hashtags field back therefore returns
        /// the description.
        /// </summary>
        public void UpdateImageDescription(long id, int userId, string newDescription)
        {
            LogStartTask("GalleryService", "UPDATE_IMAGE_DESCRIPTION");
            if (id < 1)
            {
                throw new ArgumentException("Incorrect image id");
            }
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (String.IsNullOrEmpty(newDescription))
            {
                throw new ArgumentException("Description can't be empty");
            }
            LogWriteParameter("IMAGE_ID", id);
            LogWriteParameter("USER_ID", userId);
            LogWriteParameter("NEW_DESCRIPTION", newDescription);
            try
            {
                var image = GetImageById(id);
                if (image == null)
                {
                    throw new Exception(string.Format("Image with id = {0} not found", id));
                }
                var dateOfCreation = DateTime.Parse(image.DateOfCreation);
                _documentationDataProvider.UpdateGalleryImageInfo(id, image.AlbumId, image.IdDocument, image.ExternalPath, image.Name, dateOfCreation, image.Title, newDescription, userId, image.IsMainImage);
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Moves the album's cover flag. First the album's first image flagged main is cleared,
        /// then the target image is written with isMainImage. Example: with isMainImage false the
        /// album ends with no main image, and GetAlbumsByUserId falls back to the first image as
        /// cover.
        /// </summary>
        public void UpdateImageIsMainFlag(long id, int userId, long albumId, bool isMainImage)
        {
            LogStartTask("GalleryService", "UPDATE_IMAGE_IS_MAIN");
            if (id < 1)
            {
                throw new ArgumentException("Incorrect image id");
            }
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (albumId < 1)
            {
                throw new ArgumentException("Incorrect album id");
            }
            LogWriteParameter("IMAGE_ID", id);
            LogWriteParameter("USER_ID", userId);
            LogWriteParameter("ALBUM_ID", albumId);
            LogWriteParameter("IS_MAIN", isMainImage);

            try
            {
                var image = GetImageById(id);
                if (image == null)
                {
                    throw new Exception(string.Format("Image with id = {0} not found", id));
                }
                var album = GetAlbumById(albumId);
                if (album == null)
                {
                    throw new Exception(string.Format("Album with id = {0} not found", albumId));
                }
                // Only the first main image found is cleared. If the target is that image, it is
                // cleared here and then set again below.
                var albumImages = GetAlbumImages(album.Id);
                var firstMainInAlbum = albumImages.FirstOrDefault(ai => ai.IsMainImage == true);
                if (firstMainInAlbum != null)
                {
                    var dateCreateMain = DateTime.Parse(firstMainInAlbum.DateOfCreation);
                    _documentationDataProvider.UpdateGalleryImageInfo(firstMainInAlbum.Id, firstMainInAlbum.AlbumId, firstMainInAlbum.IdDocument, firstMainInAlbum.ExternalPath, firstMainInAlbum.Name, dateCreateMain, firstMainInAlbum.Title, firstMainInAlbum.Hashtags, userId, false);
                }

                var dateOfCreation = DateTime.Parse(image.DateOfCreation);
                // The target keeps its own AlbumId in the row; albumId only selects which album's
                // main image is cleared.
                _documentationDataProvider.UpdateGalleryImageInfo(id, image.AlbumId, image.IdDocument, image.ExternalPath, image.Name, dateOfCreation, image.Title, image.Hashtags, userId, isMainImage);
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Gives every listed image the same tag selection. For each image it overwrites blob
        /// metadata with one "Type_Id" to name entry per selected tag, deletes the image's tagged
        /// items, then adds the user, location and device tags again. A failure stops the loop with
        /// earlier images already updated.
        /// </summary>
        public void UpdateImagesTags(int userId, ImagesTagsViewModel imagesTagsViewModel, int itemId)
        {
            LogStartTask("GalleryService", "UPDATE_IMAGES_TAGS");
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (imagesTagsViewModel == null)
            {
                throw new ArgumentException("Incorrect images tags model");
            }
            if (itemId < 1)
            {
                throw new ArgumentException("Incorrect item id");
            }
            LogWriteParameter("USER_ID", userId);
            LogWriteParameter("ITEM_ID", itemId);
            try
            {
                var userSettings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                if (string.IsNullOrEmpty(userSettings["DocumentationAzureBlobConnection"]))
                {
                    throw new Exception(string.Format("Settings by user id = {0} not found.", userId));
                }
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new Exception(string.Format("Organization with itemid = {0} not found.", itemId));
                }
                _blobService = new BlobService(userSettings["DocumentationAzureBlobConnection"],_taskManager);
                foreach (var imageId in imagesTagsViewModel.ImagesIds)
                {
                    LogWriteParameter("START_GET_IMAGE", imageId);
                    var image = GetImageById(imageId);
                    if (image == null)
                    {
                        throw new Exception(string.Format("Image by image id = {0} not found.", imageId));
                    }
                    LogWriteParameter("FINISHED_GET_IMAGE", imageId);
                    LogWriteParameter("START_UPDATE_METADATA", imageId);
                    // The metadata dictionary is rebuilt for each image. Dictionary.Add throws
                    // ArgumentException when two selected tags have the same TagType and ItemId.
                    var metaData = new Dictionary<string, string>();
                    // Example: a location tag with TagType "Locations", ItemId 3 and ItemName
                    // "Lobby" adds the entry "Locations_3" with value "Lobby". All three lists
                    // must be non-null.
                    imagesTagsViewModel.SelectedUsersTags.ForEach(item => metaData.Add(string.Format("{0}_{1}", item.TagType, item.ItemId), item.ItemName));
                    imagesTagsViewModel.SelectedLocationsTags.ForEach(item => metaData.Add(string.Format("{0}_{1}", item.TagType, item.ItemId), item.ItemName));
                    imagesTagsViewModel.SelectedDevicesTags.ForEach(item => metaData.Add(string.Format("{0}_{1}", item.TagType, item.ItemId), item.ItemName));
                    var album = GetAlbumById(image.AlbumId);
                    if (album == null)
                    {
                        throw new Exception(string.Format("Album with id = {0} not found", image.AlbumId));
                    }
                    _blobService.UpdateMetaData(metaData, GetPropertyName(organization), image.IdDocument, image.Name, album.Name);
                    LogWriteParameter("FINISHED_UPDATE_METADATA", imageId);
                    LogWriteParameter("START_DELETE_IMAGE_EXIST_TAGS", imageId);
                    // Removing old tags first makes the image's tag set equal to the selection,
                    // without duplicates from earlier calls.
                    _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType((int)imageId, (int)LinkedItemType.Image);
                    LogWriteParameter("FINISHED_DELETE_IMAGE_EXIST_TAGS", imageId);
                    LogWrite("START_ADD_SELECTED_USER_TAGS");
                    // The stored tag type comes from which list a tag is in, not from the tag's
                    // own TagType string. The metadata key above uses that string.
                    AddImageTags(userId, imageId, TagType.Users, imagesTagsViewModel.SelectedUsersTags);
                    LogWrite("FINISHED_ADD_SELECTED_USER_TAGS");
                    LogWrite("START_ADD_SELECTED_LOCATIONS_TAGS");
                    AddImageTags(userId, imageId, TagType.Locations, imagesTagsViewModel.SelectedLocationsTags);
                    LogWrite("FINISHED_ADD_SELECTED_LOCATIONS_TAGS");
                    LogWrite("START_ADD_SELECTED_DEIVCES_TAGS");
                    AddImageTags(userId, imageId, TagType.Devices, imagesTagsViewModel.SelectedDevicesTags);
                    LogWrite("FINISHED_ADD_SELECTED_DEIVCES_TAGS");
                }
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Adds one tagged item per selected tag, with ItemId narrowed to int and a local-time
        /// timestamp.
        /// </summary>
        private void AddImageTags(int userId, long imageId, TagType tagType, List<ImageTagViewModel> selectedTags)
        {
            foreach (var item in selectedTags)
            {
                _taggedItemsController.Value.AddTaggedItem(userId, (int)tagType, (int)item.ItemId, (int)LinkedItemType.Image, (int)imageId, DateTime.Now, item.ItemName);
            }
        }

        /// <summary>
        /// Collects the tags of all the given images into one model, sorted into user, location and
        /// device lists. A tag present on two images appears twice. Tags of any other type are
        /// skipped. userId is only validated and logged.
        /// </summary>
        public ImagesTagsViewModel GetImagesTags(int userId, List<long> imageIds)
        {
            LogStartTask("GalleryService", "GET_IMAGES_TAGS");
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            // GetAlbumImages always passes one id, so this check only matters for direct callers.
            if (imageIds.Count < 1)
            {
                throw new ArgumentException("Need minimum 1 image id");
            }
            LogWriteParameter("USER_ID", userId);
            try
            {
                var result = new ImagesTagsViewModel
                {
                    ImagesIds = imageIds,
                    SelectedUsersTags = new List<ImageTagViewModel>(),
                    SelectedDevicesTags = new List<ImageTagViewModel>(),
                    SelectedLocationsTags = new List<ImageTagViewModel>()
                };
                foreach (var imageId in imageIds)
                {
                    var tags = _taggedItemsController.Value.GetTaggedItemsByLinkedItemIdAndLinkedItemType((int)imageId, LinkedItemType.Image);
                    foreach (var tag in tags)
                    {
                        var itemTag = new ImageTagViewModel
                        {
                            ItemId = tag.TagTypeId,
                            ItemName = tag.TagTypeName
                        };
                        if (tag.TagType == TagType.Users)
                        {
                            // TagType is stored as the enum name, for example "Users".
                            // UpdateImagesTags uses the same string to build metadata keys, and
                            // GetTagsImages lowercases it to compare.
                            itemTag.TagType = TagType.Users.ToString();
                            result.SelectedUsersTags.Add(itemTag);
                        }
                        else if (tag.TagType == TagType.Locations)
                        {
                            itemTag.TagType = TagType.Locations.ToString();
                            result.SelectedLocationsTags.Add(itemTag);
                        }
                        else if (tag.TagType == TagType.Devices)
                        {
                            itemTag.TagType = TagType.Devices.ToString();
                            result.SelectedDevicesTags.Add(itemTag);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Returns one entry for each tagged item in the user's album that matches any selected tag
        /// by item id and by type name, compared in lower case. An image that matches two selected
        /// tags appears twice.
        /// </summary>
        public List<TaggedImageViewModel> GetTagsImages(int userId, long albumId, List<ImageTagViewModel> selectedTags)
        {
            LogStartTask("GalleryService", "GET_IMAGES_TAGS");
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (albumId < 1)
            {
                throw new ArgumentException("Incorrect album id");
            }
            if (selectedTags.Count < 1)
            {
                throw new ArgumentException("Need minimum 1 image id");
            }
            LogWriteParameter("USER_ID", userId);
            try
            {
                var result = new List<TaggedImageViewModel>();

                foreach (var userTaggedItem in _taggedItemsController.Value.GetGalleryTaggedItems(userId, (int)albumId))
                {
                    // Example: a tagged item of type Devices with TagTypeId 5 gives "devices", and
                    // it matches a selected tag with ItemId 5 and TagType "Devices".
                    var userTag = ((TagType)userTaggedItem.TagType).ToString().ToLower();
                    if (selectedTags.FirstOrDefault(st => st.ItemId == userTaggedItem.TagTypeId && st.TagType.ToLower() == userTag) != null)
                    {
                        var taggedImage = new TaggedImageViewModel
                        {
                            ImageId = userTaggedItem.ImageId,
                            TagId = userTaggedItem.TagTypeId,
                            TagType = userTag
                        };
                        result.Add(taggedImage);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Moves images into the album named by albumsIds[0]; any further entries are ignored. For
        /// each image it downloads the file from its ExternalPath, uploads it under a new Guid into
        /// the target album, deletes the old blob, and rewrites the row with the new path, document
        /// id and album id.
        /// </summary>
        public void UpdateImagesAlbums(List<long> imagesIds, List<long> albumsIds, int userId, int itemId)
        {
            LogStartTask("GalleryService", "UPDATE_IMAGES_ALBUMS");
            if (imagesIds.Count < 1)
            {
                throw new ArgumentException("Need minimum 1 image");
            }
            if (albumsIds.Count < 1)
            {
                throw new ArgumentException("Need minimum 1 album");
            }
            if (userId < 1)
            {
                throw new ArgumentException("Incorrect user id");
            }
            if (itemId < 1)
            {
                throw new ArgumentException("Incorrect item id");
            }
            LogWriteParameter("IMAGES_IDS_COUNT", imagesIds.Count);
            LogWriteParameter("ALBUMS_IDS_COUNT", albumsIds.Count);
            LogWriteParameter("USER_ID", userId);
            LogWriteParameter("ITEM_ID", itemId);
            try
            {
                var userSettings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                if (string.IsNullOrEmpty(userSettings["DocumentationAzureBlobConnection"]))
                {
                    throw new Exception(string.Format("Settings by user id = {0} not found.", userId));
                }
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new Exception(string.Format("Organization with itemid = {0} not found.", itemId));
                }
                _blobService = new BlobService(userSettings["DocumentationAzureBlobConnection"],_taskManager);
                // Only the first album id is used.
                var albumId = albumsIds[0];
                var album = GetAlbumById(albumId);
                if (album == null)
                {
                    throw new Exception(string.Format("New Album with id = {0} not found", albumId));
                }
                // This replaces the BlobService built a few lines above with an identical one.
                _blobService = new BlobService(userSettings["DocumentationAzureBlobConnection"],_taskManager);
                foreach (var itemImageId in imagesIds)
                {
                    var image = GetImageById(itemImageId);
                    if (image == null)
                    {
                        throw new Exception(string.Format("Image with id {0} not found", itemImageId));
                    }
                    // The source album's name is needed to locate the old blob for deletion.
                    var currentAlbum = GetAlbumById(image.AlbumId);
                    if (currentAlbum == null)
                    {
                        throw new Exception(string.Format("Album with id = {0} not found", image.AlbumId));
                    }
                    string newExternalpath = String.Empty;
                    Guid newIdDocument = Guid.NewGuid();
                    // DownloadData reads the whole file into memory from the stored URL. The
                    // upload runs before the delete, so a failed upload leaves the original blob
                    // in place.
                    using (WebClient wc = new WebClient())
                    {
                        var stream = new MemoryStream(wc.DownloadData(image.ExternalPath));
                        // An image already in the target album is still copied under a new Guid,
                        // and its old blob is then deleted.
                        newExternalpath = _blobService.UpLoadFile(GetPropertyName(organization), stream, newIdDocument, image.Name, album.Name);
                        _blobService.DeleteFile(GetPropertyName(organization), image.IdDocument, image.Name, currentAlbum.Name);
                    }
                    image.ExternalPath = newExternalpath;
                    image.IdDocument = newIdDocument;
                    image.AlbumId = albumId;
                    var dateOfCreation = DateTime.Parse(image.DateOfCreation);
                    // The row is written last. If an earlier step fails, the row keeps pointing at
                    // the old path and id, and the loop stops at that image.
                    _documentationDataProvider.UpdateGalleryImageInfo(image.Id, albumId, image.IdDocument, image.ExternalPath, image.Name, dateOfCreation, image.Title, image.Hashtags, userId, image.IsMainImage);

                }
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
            finally
            {
                LogCompleteTask();
            }
        }

        /// <summary>
        /// Chooses the organization part of each blob location: OrganizationId if set, otherwise
        /// Name, otherwise "Serveradmin". Example: an organization with no id and the name "Acme"
        /// gives "Acme". Upload and delete must see the same organization values for the paths to
        /// match.
        /// </summary>
        private string GetPropertyName(Organization organization)
        {
            if (string.IsNullOrEmpty(organization.OrganizationId))
            {
                if (string.IsNullOrEmpty(organization.Name))
                {
                    return "Serveradmin";
                }
                else { return organization.Name; }
            }

            return organization.OrganizationId;
        }
        
        /// <summary>
        /// Opens a logged task only when logging is switched on.
        /// </summary>
        private void LogStartTask(string source, string taskName)
        {
            if (_useTaskManager)
            {
                _taskManager.Value.StartTask(source, taskName);
            }
        }

        private void LogWriteParameter(string parameterName, object parameterValue)
        {
            if (_useTaskManager)
            {
                _taskManager.Value.WriteParameter(parameterName, parameterValue);
            }
        }

        /// <summary>
        /// Returns the exception for the caller to throw. With logging on, the task manager's
        /// WriteError result is returned; otherwise ex is returned unchanged.
        /// </summary>
        private Exception LogWriteError(Exception ex)
        {
            if (_useTaskManager)
            {
                return _taskManager.Value.WriteError(ex);
            }
            else return ex;
        }

        private void LogCompleteTask()
        {
            if (_useTaskManager)
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// String overload. It writes the error text only when logging is on and throws nothing
        /// itself.
        /// </summary>
        private void LogWriteError(string text, params string[] textParameters)
        {
            if (_useTaskManager)
            {
                _taskManager.Value.WriteError(text, textParameters);
            }
        }

        /// <summary>
        /// Unlike the other helpers, this one does not check _useTaskManager before using the task
        /// manager.
        /// </summary>
        private void LogWrite(string text, params string[] textParameters)
        {
            _taskManager.Value.Write(text, textParameters);
        }

        /// <summary>
        /// Builds one peer view model per access item on the album. PeerName is left empty, and
        /// HaveAccess is computed against the hour window.
        /// </summary>
        private List<AccessPeerViewModel> GetAlbumAccesItems(long albumId, int availableHours)
        {
            var accessPeers = _accessItemsController.Value.GetAccessItemsByLinkedItemIdAndLinkedItemType((int)albumId, (int)LinkedItemType.Album);
            var accessPeersViewModels = new List<AccessPeerViewModel>();
            foreach (var accessItem in accessPeers)
            {
                var accessPeer = new AccessPeerViewModel
                {
                    PeerId = accessItem.AccessUserId,
                    PeerName = String.Empty,
                    HaveAccess = GetHaveAccess(accessItem, availableHours)
                };
                accessPeersViewModels.Add(accessPeer);
            }
            return accessPeersViewModels;
        }

        /// <summary>
        /// A peer has access only while its item is Open and not expired. If the item has both a
        /// set time and its own hour window, it expires that many hours after the set time;
        /// otherwise it expires availableHours after UpdatedDate. The check uses a strict "greater
        /// than": set at 10:00 UTC with 24 hours, the peer still has access at 10:00 the next day
        /// and loses it after that.
        /// </summary>
        private bool GetHaveAccess(AccessItem item, int availableHours)
        {
            if (item.AccessStatus != AccessStatus.Open)
                return false;

            // If only one of the two values is present, the item falls through to the UpdatedDate
            // rule.
            if (item.SettedAccessAvailable.HasValue && item.ViewAvaialbleHours.HasValue)
            {
                if ((DateTime.UtcNow - item.SettedAccessAvailable.Value).TotalHours > item.ViewAvaialbleHours.Value)
                    return false;

                return true;
            }

            // DateTime subtraction ignores DateTimeKind, so UpdatedDate is compared as if it were
            // UTC.
            if ((DateTime.UtcNow - item.UpdatedDate).TotalHours > availableHours)
                return false;

            return true;
        }
    }
}
