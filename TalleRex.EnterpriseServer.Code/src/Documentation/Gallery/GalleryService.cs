/*
 * Manages photo gallery albums and images for a user: it reads and writes album and image records
 * through the documentation data provider, and it stores image bytes in blob storage using a
 * connection string read from the user's blob connection policy settings. Album listing builds
 * view models with cover image, photo count and peer access, can narrow images to one tag, and
 * adds placeholder system albums with Id -1. Deleting or moving data touches several stores in a
 * fixed order: tags, blobs, access items, then the database row. Most public members run inside a
 * task-manager log scope whose helpers are no-ops unless task logging is switched on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Entities;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using UserSettings = TalleRex.EnterpriseServer.Base.Users.UserSettings;
using UserInfo = TalleRex.EnterpriseServer.Base.Users.UserInfo;

namespace TalleRex.EnterpriseServer.Code.Documentation.Gallery;
    /// <summary>
    /// Each public method validates its ids first, then wraps the work in a log scope and a try
    /// block whose catch passes the exception through LogWriteError and rethrows it. Many members
    /// call each other (GetAlbumById, GetImageById, GetAlbumImages), so one request can open nested
    /// log scopes and repeat database reads.
    /// </summary>
    public class GalleryService : IGalleryService
    {
        /// <summary>
        /// The deferred controllers are read through .Value only when a method needs them, so
        /// building the service does not resolve them.
        /// </summary>
        private readonly TalleRex.Base.Defer.Defer<IAccessItemsController> _accessItemsController;
        private readonly IDocumentationDataProvider _documentationDataProvider;
        private readonly TalleRex.Base.Defer.Defer<IOrganizationController> _organizationController;
        private readonly TalleRex.Base.Defer.Defer<ITaggedItemsController> _taggedItemsController;
        private readonly ITaskManager _taskManager;
        private readonly TalleRex.Base.Defer.Defer<IUserController> _userController;
        /// <summary>
        /// Stays false unless the three-argument constructor sets it; with the first two
        /// constructors, every Log* helper except LogWrite does nothing.
        /// </summary>
        private readonly bool _useTaskManager;
        /// <summary>
        /// Null when a shorter constructor is used; the listing and download code checks for null
        /// before using it.
        /// </summary>
        private readonly SecurityContext _securityContext;
        /// <summary>
        /// A new BlobService is assigned here at the start of each blob operation, built from the
        /// acting user's connection string, so no instance carries over between calls.
        /// </summary>
        private IBlobService _blobService;
        /// <summary>
        /// Used only by the EF Core queries in GetImagesCountByUserId and DownloadPhoto; every
        /// other read goes through the data provider.
        /// </summary>
        private IDbContextFactory _contextFactory;

        /// <summary>
        /// The full constructor, and the only one that sets the controllers, task manager and
        /// security context; it leaves task logging off.
        /// </summary>
        public GalleryService(
            TalleRex.Base.Defer.Defer<IUserController> userController,
            TalleRex.Base.Defer.Defer<IOrganizationController> organizationController,
            TalleRex.Base.Defer.Defer<ITaggedItemsController> taggedItemsController,
            TalleRex.Base.Defer.Defer<IAccessItemsController> accessItemsController,
            ITaskManager taskManager, IDocumentationDataProvider documentationDataProvider, IDbContextFactory contextFactory,
            SecurityContext securityContext)
        {
            _taskManager = taskManager;
            _userController = userController;
            _organizationController = organizationController;
            _taggedItemsController = taggedItemsController;
            _accessItemsController = accessItemsController;
            _documentationDataProvider = documentationDataProvider;
            _contextFactory = contextFactory;
            _securityContext = securityContext;
        }

        /// <summary>
        /// Sets only the data provider and context factory, so only members that use just those two
        /// can run on an instance built this way.
        /// </summary>
        public GalleryService(IDocumentationDataProvider documentationDataProvider, IDbContextFactory contextFactory)
        {
            _documentationDataProvider = documentationDataProvider;
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Like the two-argument form, but lets the caller turn task-manager logging on through
        /// use_taskManager.
        /// </summary>
        public GalleryService(IDocumentationDataProvider documentationDataProvider, bool use_taskManager,
            IDbContextFactory contextFactory)
        {
            _documentationDataProvider = documentationDataProvider;
            _useTaskManager = use_taskManager;
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Returns the user's albums as view models. When linkedItemId and a parsable tag type are
        /// both given, each album's images are narrowed to those tagged with that type and id, and
        /// an album is kept only if images remain or the album itself carries the tag. Without a
        /// filter, placeholder entries for configured system album types are added. fillUserAccess
        /// asks the security context to set each album's Access before anything is filtered.
        /// </summary>
        public List<GalleryAlbumViewModel> GetAlbumsByUserId(int userId, string? tagType = null,
            bool fillUserAccess = false, int? linkedItemId = null)
        {
            TagType parsedTagType;
            using (LogStartTask("GalleryService", "GET_ALBUMS_BY_USER_ID"))
            {
                //Write log
                LogWriteParameter("USER_ID", userId);
                LogWriteParameter("LINKED_ITEM_ID", linkedItemId?.ToString() ?? "null");
                LogWriteParameter("TAG_TYPE", tagType ?? "null");

                // Checked before the try block, so this ArgumentException is thrown directly and
                // not routed through LogWriteError.
                if (userId < 1) throw new ArgumentException("Incorrect user id");
                try
                {
                    var albums = new List<GalleryAlbumViewModel>();

                    var dtAlbums = _documentationDataProvider.GetGalleryAlbumByUserId(userId);
                    var netAlbums = ObjectUtils.CreateListFromDataReader<GalleryAlbum>(dtAlbums);
                    // The blob connection policy must exist for any listing to work, even if no
                    // image is touched, because it supplies the peer access window in hours.
                    var userSettings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");

                    if (userSettings == null)
                    {
                        throw new Exception("Photos Policy not configured.");
                    }

                    // The hours value is used below to decide HaveAccess for each peer of each
                    // album.
                    var availableHours = Convert.ToInt32(userSettings[UserSettings.DOCUMENTATION_PHOTOS_AVAILABLE_HOURS]);

                    // Runs on the raw album list, so the access status set here is what the view
                    // models copy into Access.
                    if (fillUserAccess && _securityContext != null)
                    {
                        // Fill access before any tag-based filtering
                        _securityContext.FillUserAccessStatus(userId, netAlbums.ToArray(), LinkedItemType.GalleryAlbum);
                    }

                    // Parsing accepts enum names in any case plus the trimmed alias "Peer"; a null
                    // or blank tagType gives false, which turns the filter off.
                    var parsedTagTypeSucceeded = TryParseGalleryTagType(tagType, out parsedTagType);

                    //Write log
                    LogWriteParameter("TAG_TYPE_TRY_PARSE", parsedTagTypeSucceeded);
                    LogWriteParameter("PARSED_TAG_TYPE", parsedTagTypeSucceeded ? parsedTagType.ToString() : "null");

                    // The filter needs both a linked item id and a real tag type; the -1 sentinel
                    // and TagType.Default both mean no filter. Example: linkedItemId 5 with
                    // tagType "location" parses to Location and turns filtering on.
                    var filterByTag = linkedItemId.HasValue && parsedTagTypeSucceeded &&
                                      parsedTagType != (TagType)(-1) && parsedTagType != TagType.Default;

                    // Write log
                    LogWriteParameter("FILTER_BY_TAG", filterByTag);

                    foreach (var netAlbum in netAlbums)
                    {
                        // Each album loads its images with their tags, one tag query per image, so
                        // the cost grows with the total number of photos.
                        var images = GetAlbumImages(netAlbum.Id);

                        var photosBeforeFilter = images.Count;

                        // Keeps images with any tag of the parsed type whose ItemId equals
                        // linkedItemId. For example, three images of which only one has Location 5
                        // leave a list of one.
                        var filteredImages = filterByTag
                            ? images.Where(img => ImageMatchesTagFilter(img, parsedTagType, linkedItemId!.Value))
                                .ToList()
                            : images;

                        var photosAfterFilter = filteredImages.Count;

                        // Write log
                        LogWriteParameter("ALBUM_ID", netAlbum.Id);
                        LogWriteParameter("PHOTOS_BEFORE_FILTER", photosBeforeFilter);
                        LogWriteParameter("PHOTOS_AFTER_FILTER", photosAfterFilter);

                        var mainImage = filteredImages.FirstOrDefault(ai => ai.IsMainImage);

                        // The cover is the filtered main image, else the first filtered image,
                        // else an empty string. If the main image was filtered out, another image
                        // becomes the cover.
                        var albumExternalPath = mainImage != null
                            ? mainImage.ExternalPath
                            : filteredImages.Any()
                                ? filteredImages.First().ExternalPath
                                : string.Empty;
                        // Photos reports the filtered count, not the album's full size, whenever a
                        // filter is active.
                        var totalCount = filteredImages.Count;

                        // An album with no matching images can still be listed if the album itself
                        // is tagged with the same type and id; OrgUser filtering never keeps empty
                        // albums. The album-level tag lookup runs only when the count is zero,
                        // because of the && short-circuit.
                        var albumMatchesFilter = filterByTag && parsedTagType != TagType.OrgUser && totalCount == 0 &&
                                                 AlbumMatchesTagFilter(netAlbum.Id, parsedTagType, linkedItemId!.Value);

                        // Keep currently non-empty albums, and label-linked albums even when empty.
                        if (!filterByTag || totalCount != 0 || albumMatchesFilter)
                        {
                            var albumViewModel = new GalleryAlbumViewModel
                            {
                                Id = netAlbum.Id,
                                Name = netAlbum.Name,
                                Type = netAlbum.Type,
                                UserId = netAlbum.UserId,
                                ExternalPath = albumExternalPath,
                                Photos = totalCount,
                                IsPrivate = netAlbum.IsPrivate,
                                Access = netAlbum.Access,
                                AvailablePeersIds = GetAlbumAccesItems(netAlbum.Id, availableHours)
                            };
                            albums.Add(albumViewModel);
                        }
                    }

                    // Filtered results skip system placeholders, so the caller gets only real
                    // albums that match.
                    if (filterByTag)
                    {
                        return albums;
                    }

                    // Each settings row holds a value in slot 1 of the form "name;type", where
                    // type must be a GalleryAlbumType member name. A bad name or a missing ';'
                    // throws, and that aborts the whole listing.
                    var systemAlbums =
                        _userController.Value.GetUserSettings(userId, UserSettings.PHOTOS_SYSTEM_ALBUMS);
                    foreach (var systemAlbum in systemAlbums.SettingsArray)
                    {
                        var name = systemAlbum[1].Split(';');
                        var type = Enum.Parse<GalleryAlbumType>(name[1]);
                        // A placeholder is added only when no real album of that type exists, so
                        // each system type appears once. Placeholders use Id -1, which
                        // GetAlbumImages treats as empty and DeleteAllUserAlbums skips.
                        if (!albums.Exists(r => r.Type == type))
                        {
                            albums.Add(new GalleryAlbumViewModel
                            {
                                ExternalPath = "",
                                Name = name[0],
                                Type = type,
                                Id = -1,
                                AvailablePeersIds = new List<AccessPeerViewModel>(),
                                IsPrivate = false,
                                Access = AccessStatus.Open,
                                Photos = 0,
                                UserId = userId
                            });
                        }
                    }

                    return albums;
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Loads an album's images from the data provider and maps them to view models, attaching
        /// each image's tags by calling GetImagesTags with the image creator's id.
        /// </summary>
        public List<GalleryAlbumImageViewModel> GetAlbumImages(long galleryAlbumId)
        {
            using (LogStartTask("GalleryService", "GET_ALBUMS_IMAGES_BY_ALBUM_ID"))
            {
                //Write log
                LogWriteParameter("GALLERY_ALBUM_ID", galleryAlbumId);

                // Id -1 marks a system placeholder album that has no database row, so an empty
                // list comes back instead of an error.
                if (galleryAlbumId == -1)
                {
                    return new List<GalleryAlbumImageViewModel>();
                }

                if (galleryAlbumId < 1)
                    throw new ArgumentException("Incorrect gallery album id");

                try
                {
                    var galleryImages =
                        ObjectUtils.CreateListFromDataReader<GalleryImageInfo>(
                            _documentationDataProvider.GetGalleryImageInfoByGalleryAlbumId(galleryAlbumId));

                    // DateOfCreation is formatted with "G", the current culture's general
                    // date-time pattern. The update methods read it back with DateTime.Parse, so
                    // both must run under the same culture.
                    return galleryImages.Select(
                        albumImage => new GalleryAlbumImageViewModel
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
                        }).ToList();
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Counts every image in all of the user's albums through the album navigation property,
        /// with no logging or validation; a user with no albums gets 0.
        /// </summary>
        public async Task<int> GetImagesCountByUserId(int userId)
        {
            await using var dbContext = _contextFactory.Create();
            return await dbContext.GalleryImageInfo.Where(x => x.GalleryAlbum.UserId == userId).CountAsync();
        }

        /// <summary>
        /// Creates an album row and, for a private album, grants the listed peers access to it.
        /// Returns the new album id from the data provider.
        /// </summary>
        public long AddAlbum(GalleryAlbumViewModel newAlbum)
        {
            using (LogStartTask("GalleryService", "ADD_ALBUM"))
            {
                if (newAlbum == null)
                {
                    throw new ArgumentNullException("Not passed album");
                }

                if (String.IsNullOrEmpty(newAlbum.Name))
                {
                    LogWriteError("Album name can't be empty");
                    throw new ArgumentException("Album name can't be empty");
                }

                //Write log
                LogWriteParameter("ALBUM_NAME", newAlbum.Name);

                try
                {
                    // The album's UserId is passed in both user positions of the provider call,
                    // and the album type is stored as its integer value.
                    var albumCreated = _documentationDataProvider.AddGalleryAlbum(newAlbum.UserId, newAlbum.Name,
                        newAlbum.UserId, newAlbum.IsPrivate, (int)newAlbum.Type);
                    LogWriteParameter("ALBUM_CREATED", albumCreated);
                    // Public albums get no access items, so AvailablePeersIds is ignored for them.
                    if (newAlbum.IsPrivate)
                    {
                        var peers = new List<AccessItemModel>();
                        foreach (var p in newAlbum.AvailablePeersIds)
                        {
                            var peer = new AccessItemModel()
                            {
                                AccessUserId = (int)p.PeerId,
                                AccessUserName = p.PeerName
                            };
                            peers.Add(peer);
                        }

                        // Reads the peer access window from the blob connection policy; a missing
                        // setting makes Convert.ToInt32 fail or yield 0 depending on its value.
                        var availableHours = GetAvailableHours(newAlbum.UserId);

                        // All peers share one Open grant, with its timestamps set to the current
                        // UTC time, so GetHaveAccess measures their window from now. The new id is
                        // narrowed to int for the access item.
                        _accessItemsController.Value.AddAccessItem(AccessStatus.Open, peers.ToArray(),
                            LinkedItemType.GalleryAlbum,
                            (int)albumCreated, DateTime.UtcNow, "", DateTime.UtcNow, DateTime.UtcNow, availableHours,
                            false);
                        LogWrite("ACCESS_PEERS_ADDED");
                    }


                    return albumCreated;
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Deletes an album the user owns, together with its images' tags and blobs, its access
        /// items and its own tags, then the album row. The row is removed last, so a failure part
        /// way leaves the album record in place.
        /// </summary>
        public void DeleteAlbum(long id, int userId)
        {
            using (LogStartTask("GalleryService", "DELETE_ALBUM"))
            {
                if (id < 1)
                    throw new ArgumentException("Incorrect album id");

                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                //Write log
                LogWriteParameter("ALBUM_ID", id);
                LogWriteParameter("USER_ID", userId);
                try
                {
                    // Ownership is checked against the user's listing; placeholder albums with Id
                    // -1 never pass, because ids below 1 were already rejected.
                    var albums = GetAlbumsByUserId(userId);
                    if (!albums.Exists(a => a.Id == id))
                    {
                        throw new Exception($"Album with id = {id} not exists for user with id = {userId}");
                    }

                    var album = GetAlbumById(id);

                    if (album == null)
                    {
                        throw new Exception($"Album with id = {id} not found");
                    }

                    // Images are collected before anything is deleted, because the blob and tag
                    // cleanup below needs each image's document id and name.
                    var images = GetAlbumImages(id);

                    // The connection string must be present even if the album is empty; an empty
                    // value stops the delete before any change is made.
                    var settings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");

                    if (string.IsNullOrEmpty(settings["DocumentationAzureBlobConnection"]))
                    {
                        throw new Exception($"Settings by user id = {userId} not found.");
                    }

                    // For each image, its gallery tags go first, then its blob. The blob path is
                    // made from the property name the data provider holds for that image, its
                    // document id, file name and album name.
                    foreach (var image in images)
                    {
                        _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType((int)image.Id,
                            (int)LinkedItemType.Gallery);
                        _blobService =
                            new BlobService(settings["DocumentationAzureBlobConnection"], _taskManager);

                        _blobService.DeleteFile(GetPropertyName(image.Id), image.IdDocument, image.Name,
                            album.Name);
                    }

                    // Access grants and the album's own tags are removed only after all images are
                    // gone, so an exception in the loop leaves them intact.
                    _accessItemsController.Value.DeleteAccessItemsByLinkedItemIdAndLinkedItemType((int)id,
                        LinkedItemType.GalleryAlbum, false);

                    _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType((int)id,
                        (int)LinkedItemType.GalleryAlbum);


                    _documentationDataProvider.DeleteGalleryAlbum(id);
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Renames an album and keeps its current privacy flag, which it reads from the stored
        /// album first. Peer access is left unchanged.
        /// </summary>
        public void UpdateAlbumName(long id, int userId, string newName)
        {
            using (LogStartTask("GalleryService", "UPDATE_ALBUM_NAME"))
            {
                if (id < 1)
                    throw new ArgumentException("Incorrect album id");

                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                if (String.IsNullOrEmpty(newName))
                    throw new ArgumentException("Incorrect album name");

                //Write log
                LogWriteParameter("ALBUM_ID", id);
                LogWriteParameter("USER_ID", userId);
                LogWriteParameter("NEW_ALBUM_NAME", newName);

                try
                {
                    var album = GetAlbumById(id);
                    if (album == null)
                    {
                        throw new Exception($"Album with id = {id} not found");
                    }

                    // The user id is passed in both user positions, and IsPrivate comes from the
                    // stored album, not from the caller.
                    _documentationDataProvider.UpdateGalleryAlbum(id, userId, newName, userId,
                        album.IsPrivate);
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Overwrites an album's name and privacy, then rebuilds its peer list from the model. The
        /// existing access grants are always deleted, so saving an album as public leaves it with
        /// no peers.
        /// </summary>
        public void UpdateAlbum(GalleryAlbumViewModel updateAlbum)
        {
            using (LogStartTask("GalleryService", "UPDATE_ALBUM"))
            {
                if (updateAlbum == null)
                    throw new ArgumentException("Incorrect album");

                if (updateAlbum.Id < 1)
                    throw new ArgumentException("Incorrect album id");

                if (updateAlbum.UserId < 1)
                    throw new ArgumentException("Incorrect user id");

                if (String.IsNullOrEmpty(updateAlbum.Name))
                    throw new ArgumentException("Incorrect album name");

                //Write log
                LogWriteParameter("ALBUM_ID", updateAlbum.Id);
                LogWriteParameter("USER_ID", updateAlbum.UserId);
                LogWriteParameter("NEW_ALBUM_NAME", updateAlbum.Name);
                LogWriteParameter("IS_PRIVATE", updateAlbum.IsPrivate.ToString());
                try
                {
                    var galleryAlbum = GetAlbumById(updateAlbum.Id);
                    if (galleryAlbum == null)
                    {
                        throw new Exception($"Album with id = {updateAlbum.Id} not found");
                    }

                    // The stored album is loaded only to confirm that it exists; its old values
                    // are not merged into the update.
                    _documentationDataProvider.UpdateGalleryAlbum(updateAlbum.Id, updateAlbum.UserId, updateAlbum.Name,
                        updateAlbum.UserId, updateAlbum.IsPrivate);
                    LogWriteParameter("ALBUM_UPDATEED", updateAlbum.Id);

                    LogWriteParameter("DELETE_CURRENT_AVAILABLE_PEERS", updateAlbum.Id);
                    // Deleting all grants before adding the new ones makes the model's
                    // AvailablePeersIds the complete peer list, not an addition to it.
                    _accessItemsController.Value.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(
                        (int)updateAlbum.Id, LinkedItemType.GalleryAlbum, false);
                    LogWriteParameter("DELETED_CURRENT_AVAILABLE_PEERS", updateAlbum.Id);
                    // New grants get fresh UTC timestamps, so every peer's access window restarts
                    // on each update.
                    if (updateAlbum.IsPrivate)
                    {
                        var peers = new List<AccessItemModel>();
                        foreach (var p in updateAlbum.AvailablePeersIds)
                        {
                            var peer = new AccessItemModel()
                            {
                                AccessUserId = (int)p.PeerId,
                                AccessUserName = p.PeerName
                            };
                            peers.Add(peer);
                        }

                        var availableHours = GetAvailableHours(updateAlbum.UserId);
                        LogWriteParameter("CREATE_AVAILABLE_PEERS", updateAlbum.Id);
                        _accessItemsController.Value.AddAccessItem(AccessStatus.Open, peers.ToArray(),
                            LinkedItemType.GalleryAlbum, (int)updateAlbum.Id, DateTime.UtcNow, "", DateTime.UtcNow,
                            DateTime.UtcNow, availableHours, false);
                        LogWriteParameter("CREATED_AVAILABLE_PEERS", updateAlbum.Id);
                        LogWrite("ALBUM_UPDATED");
                    }
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Reads one album row and maps it onto the view model by column name; AvailablePeersIds
        /// and Photos are not filled here.
        /// </summary>
        public GalleryAlbumViewModel GetAlbumById(long id)
        {
            using (LogStartTask("GalleryService", "GET_ALBUM_BY_ID"))
            {
                if (id < 1)
                    throw new ArgumentException("Incorrect album id");

                //Write log
                LogWriteParameter("ALBUM_ID", id);
                try
                {
                    var dr = _documentationDataProvider.GetGalleryAlbumById(id);
                    return ObjectUtils.FillObjectFromDataReader<GalleryAlbumViewModel>(dr);
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Same read as GetAlbumById, but also loads the album's peers with their current
        /// HaveAccess values. The album is not checked against userId; the user id only selects
        /// whose access-hours policy applies.
        /// </summary>
        public GalleryAlbumViewModel GetAlbumWithAvailablePeersById(long id, int userId)
        {
            using (LogStartTask("GalleryService", "GET_ALBUM_WITH_AVAILABLE_PEERS_BY_ID"))
            {
                if (id < 1)
                    throw new ArgumentException("Incorrect album id");

                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                //Write log
                LogWriteParameter("ALBUM_ID", id);
                LogWriteParameter("USER_ID", userId);
                try
                {
                    var dr = _documentationDataProvider.GetGalleryAlbumById(id);
                    var result = ObjectUtils.FillObjectFromDataReader<GalleryAlbumViewModel>(dr);
                    int availableHours;
                    // The policy result is indexed without a null check, unlike GetAlbumsByUserId.
                    var userSettings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                    availableHours =
                        Convert.ToInt32(userSettings[UserSettings.DOCUMENTATION_PHOTOS_AVAILABLE_HOURS]);
                    result.AvailablePeersIds = GetAlbumAccesItems(id, availableHours);
                    return result;
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Decodes the base64 image, uploads it to blob storage under the uploader's property name
        /// and the album name, and records it in the database. An optional tagInfo of the form
        /// "type:id:name" also tags the image and writes blob metadata.
        /// </summary>
        public GalleryAlbumImageViewModel AddImage(long albumId, int userId, string fileName,
            string base64StringContent, DateTime dateOfCreation, string? tagInfo = null)
        {
            using (LogStartTask("GalleryService", "ADD_IMAGE"))
            {
                if (albumId < 1)
                    throw new ArgumentException("Incorrect album id");
                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");
                if (string.IsNullOrEmpty(fileName))
                    throw new ArgumentException("Incorrect file name");
                if (string.IsNullOrEmpty(base64StringContent))
                    throw new ArgumentException("File base64 content can't be empty");

                //Write log
                LogWriteParameter("ALBUM_ID", albumId);
                LogWriteParameter("USER_ID", userId);
                LogWriteParameter("FILE_ID", fileName);
                LogWriteParameter("DAY_OF_CREATINON", dateOfCreation);
                LogWriteParameter("BASE64_CONTENT_LENGTH", base64StringContent.Length);
                try
                {
                    var album = GetAlbumById(albumId);
                    if (album == null)
                    {
                        throw new Exception($"Album with id = {albumId} not found");
                    }

                    var user = _userController.Value.GetUser(userId);
                    if (user == null)
                    {
                        throw new Exception($"User with id = {userId} not found");
                    }

                    // A fresh GUID names the blob and is stored as the image's document id. Delete
                    // and move operations later locate the blob with it.
                    var documentId = Guid.NewGuid();
                    // Invalid base64 makes Convert.FromBase64String throw a FormatException, which
                    // is logged and rethrown, and nothing is uploaded.
                    using (var ms = new MemoryStream(Convert.FromBase64String(base64StringContent)))
                    {
                        var settings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                        if (string.IsNullOrEmpty(settings["DocumentationAzureBlobConnection"]))
                        {
                            throw new Exception($"Settings by user id = {userId} not found.");
                        }

                        _blobService =
                            new BlobService(settings["DocumentationAzureBlobConnection"], _taskManager);

                        // Built from the current user name with punctuation and spaces removed, so
                        // two names that differ only in those characters share one storage
                        // location.
                        var propertyName = GetPropertyName(user);

                        var externalPath = _blobService.UpLoadFile(propertyName, ms, documentId, fileName,
                            album.Name, null);
                        // The file name is stored as both the name and the title, hashtags start
                        // empty, the image is not the main image, and the property name is saved
                        // with the record.
                        var imageId = _documentationDataProvider.AddGalleryImageInfo(albumId, documentId, externalPath,
                            fileName, dateOfCreation, fileName, string.Empty, userId, false, propertyName);

                        if (!string.IsNullOrEmpty(tagInfo))
                        {
                            
                            // The three colon-separated parts are read by index; fewer than three
                            // parts throw an index error after the image has been uploaded and
                            // recorded. Example: "Location:42:Office" gives metadata key
                            // "Location_42", tag id 42 and tag name "Office".
                            var tgInfo = tagInfo.Split(':');
                            LogWriteParameter("TAG_INFO", tagInfo);
                            var meta = new Dictionary<string, string>
                            {
                                {tgInfo[0] + "_" + tgInfo[1], fileName}
                            };
                            // The metadata maps "type_id" to the file name and is set on the blob
                            // that was just uploaded.
                            _blobService.UpdateMetaData(meta, propertyName, documentId, fileName, album.Name);
                            TagType.TryParse(tgInfo[0], out TagType tagType);
                            var ltId = Convert.ToInt32(tgInfo[1]);
                            // The tag is stored with local time, while the access items elsewhere
                            // use UTC.
                            _taggedItemsController.Value.AddTaggedItem(userId, (int) tagType, ltId,
                                (int) LinkedItemType.Gallery, (int) imageId, DateTime.Now, tgInfo[2]);
                        }

                        // The returned model carries only the album id, image id, formatted date
                        // and name. ExternalPath and tags are not included, so callers who need
                        // them must reload the image.
                        return new GalleryAlbumImageViewModel
                        {
                            AlbumId = albumId,
                            Id = imageId,
                            DateOfCreation = dateOfCreation.ToString("G"),
                            Name = fileName
                        };
                    }
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Deletes each listed image's tags, blob and database row in that order. Images are
        /// handled one at a time, so an error on one id stops the loop and keeps earlier deletions.
        /// </summary>
        public void DeleteImages(List<long> ids, int userId)
        {
            using (LogStartTask("GalleryService", "DELETE_IMAGE"))
            {
                // A null list throws a NullReferenceException here, before logging starts; an
                // empty list is rejected.
                if (ids.Count < 1)
                    throw new ArgumentException("No images");

                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                //Write log
                LogWriteParameter("IMAGE_ID", string.Join(", ", ids));
                LogWriteParameter("USER_ID", userId);

                try
                {
                    // The image is not checked against userId; userId only chooses which
                    // connection policy is used.
                    foreach (var id in ids)
                    {
                        LogWriteParameter("GET_IMAGE_WITH_ID", id);
                        var image = GetImageById(id);
                        if (image == null)
                        {
                            throw new Exception($"Image with id = {id} not found");
                        }

                        LogWriteParameter("DELETE_IMAGE_WITH_ID_FROM_AZURE", image.Id);
                        LogWriteParameter("DELETE_IMAGE_WITH_ID_DOCUMENT_FROM_AZURE", image.IdDocument);
                        var settings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                        if (string.IsNullOrEmpty(settings["DocumentationAzureBlobConnection"]))
                        {
                            throw new Exception($"Settings by user id = {userId} not found.");
                        }

                        // Tags are removed before the album lookup, so a missing album leaves an
                        // image with its tags gone but its blob and row still present.
                        _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType((int)image.Id,
                            (int)LinkedItemType.Gallery);

                        var album = GetAlbumById(image.AlbumId);
                        if (album == null)
                        {
                            throw new Exception($"Album with id = {image.AlbumId} not found");
                        }

                        _blobService =
                            new BlobService(settings["DocumentationAzureBlobConnection"], _taskManager);
                        // The property name is read through the data provider for this image id,
                        // not rebuilt from the current user name.
                        _blobService.DeleteFile(GetPropertyName(id), image.IdDocument, image.Name, album.Name);

                        LogWriteParameter("DELETE_IMAGE_WITH_ID_FROM_DB", image.Id);
                        _documentationDataProvider.DeleteGalleryImageInfo(id);
                    }
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Reads one image row and maps it onto the view model by column name. ImageTags is not
        /// filled here, unlike in GetAlbumImages.
        /// </summary>
        public GalleryAlbumImageViewModel GetImageById(long id)
        {
            using (LogStartTask("GalleryService", "GET_IMAGE_BY_ID"))
            {
                if (id < 1)
                    throw new ArgumentException("Incorrect image id");

                //Write log
                LogWriteParameter("IMAGE_ID", id);
                try
                {
                    var dr = _documentationDataProvider.GetGalleryImageInfoById(id);
                    return ObjectUtils.FillObjectFromDataReader<GalleryAlbumImageViewModel>(dr);
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Changes only the title by rewriting the whole image record with its stored values,
        /// stamped with the acting user.
        /// </summary>
        public void UpdateImageTitle(long id, int userId, string newTitle)
        {
            using (LogStartTask("GalleryService", "UPDATE_IMAGE_TITLE"))
            {
                if (id < 1)
                    throw new ArgumentException("Incorrect image id");

                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                if (String.IsNullOrEmpty(newTitle))
                    throw new ArgumentException("Title can't be empty");

                //Write log
                LogWriteParameter("IMAGE_ID", id);
                LogWriteParameter("USER_ID", userId);
                LogWriteParameter("NEW_TITLE", newTitle);

                try
                {
                    var dbImage = GetImageById(id);
                    if (dbImage == null)
                    {
                        throw new Exception($"Image with id = {id} not found");
                    }

                    // Parses the "G"-formatted date produced when the view model was built; a
                    // culture mismatch between the two steps would throw or change the date.
                    var date = DateTime.Parse(dbImage.DateOfCreation);

                    _documentationDataProvider.UpdateGalleryImageInfo(id, dbImage.AlbumId, dbImage.IdDocument,
                        dbImage.ExternalPath, dbImage.Name, date, newTitle, dbImage.Hashtags, userId,
                        dbImage.IsMainImage);
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Changes the description by rewriting the whole image record. The new text is passed in
        /// the hashtags position, so it becomes the Hashtags value that GetAlbumImages returns.
        /// </summary>
        public void UpdateImageDescription(long id, int userId, string newDescription)
        {
            using (LogStartTask("GalleryService", "UPDATE_IMAGE_DESCRIPTION"))
            {
                if (id < 1)
                    throw new ArgumentException("Incorrect image id");

                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                //Write log
                LogWriteParameter("IMAGE_ID", id);
                LogWriteParameter("USER_ID", userId);
                LogWriteParameter("NEW_DESCRIPTION", newDescription);

                try
                {
                    var dbImage = GetImageById(id);
                    if (dbImage == null)
                    {
                        throw new Exception($"Image with id = {id} not found");
                    }

                    var date = DateTime.Parse(dbImage.DateOfCreation);
                    _documentationDataProvider.UpdateGalleryImageInfo(id, dbImage.AlbumId, dbImage.IdDocument,
                        dbImage.ExternalPath, dbImage.Name, date, dbImage.Title, newDescription, userId,
                        dbImage.IsMainImage);
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Sets or clears the main-image flag. It first clears the album's current main image, so
        /// at most one image carries the flag, and passing false leaves the album with no main
        /// image.
        /// </summary>
        public void UpdateImageIsMainFlag(long id, int userId, long albumId, bool isMainImage)
        {
            using (LogStartTask("GalleryService", "UPDATE_IMAGE_IS_MAIN"))
            {
                if (id < 1)
                    throw new ArgumentException("Incorrect image id");

                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                if (albumId < 1)
                    throw new ArgumentException("Incorrect album id");

                //Write log
                LogWriteParameter("IMAGE_ID", id);
                LogWriteParameter("USER_ID", userId);
                LogWriteParameter("ALBUM_ID", albumId);
                LogWriteParameter("IS_MAIN", isMainImage);

                try
                {
                    var dbImage = GetImageById(id);
                    if (dbImage == null)
                    {
                        throw new Exception($"Image with id = {id} not found");
                    }

                    var dbAlbum = GetAlbumById(albumId);
                    if (dbAlbum == null)
                    {
                        throw new Exception($"Album with id = {albumId} not found");
                    }

                    // Only the first flagged image is cleared. If the target already was the main
                    // image, it is cleared here and then set again below.
                    var dbMainImage = GetAlbumImages(dbAlbum.Id).FirstOrDefault(ai => ai.IsMainImage);
                    if (dbMainImage != null)
                    {
                        var image2UpdateDate = DateTime.Parse(dbMainImage.DateOfCreation);
                        _documentationDataProvider.UpdateGalleryImageInfo(dbMainImage.Id, dbMainImage.AlbumId,
                            dbMainImage.IdDocument, dbMainImage.ExternalPath, dbMainImage.Name, image2UpdateDate,
                            dbMainImage.Title, dbMainImage.Hashtags, userId, false);
                    }

                    var date = DateTime.Parse(dbImage.DateOfCreation);
                    // This write happens last, so the target's flag wins over the clear above even
                    // when it is the same image.
                    _documentationDataProvider.UpdateGalleryImageInfo(id, dbImage.AlbumId, dbImage.IdDocument,
                        dbImage.ExternalPath, dbImage.Name, date, dbImage.Title, dbImage.Hashtags, userId,
                        isMainImage);
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Replaces every gallery tag on each listed image with the four selected lists. The same
        /// selection goes to every image.
        /// </summary>
        public void UpdateImagesTags(int userId, ImagesTagsViewModel imagesTagsViewModel)
        {
            using (LogStartTask("GalleryService", "UPDATE_IMAGES_TAGS"))
            {
                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                if (imagesTagsViewModel == null)
                    throw new ArgumentException("Incorrect images tags model");

                //Write log
                LogWriteParameter("USER_ID", userId);

                try
                {
                    foreach (var imageId in imagesTagsViewModel.ImagesIds)
                    {
                        //Write log
                        LogWriteParameter("START_GET_IMAGE", imageId);

                        var image = GetImageById(imageId);

                        if (image == null)
                        {
                            throw new Exception($"Image by image id = {imageId} not found.");
                        }

                        //Write log
                        LogWriteParameter("FINISHED_GET_IMAGE", imageId);
                        LogWriteParameter("START_DELETE_IMAGE_EXIST_TAGS", imageId);

                        // Existing tags of every type are deleted, including PeerAccess ones that
                        // GetImagesTags reported in the users list.
                        _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType((int)imageId,
                            (int)LinkedItemType.Gallery);

                        //Write log
                        LogWriteParameter("FINISHED_DELETE_IMAGE_EXIST_TAGS", imageId);

                       LogWrite("START_ADD_SELECTED_USER_TAGS");

                        // Every entry in SelectedUsersTags is stored as OrgUser whatever its
                        // TagType string says, so a PeerAccess tag read back and saved becomes
                        // OrgUser.
                        AddImageTags(userId, imageId, TagType.OrgUser, imagesTagsViewModel.SelectedUsersTags);

                        LogWrite("FINISHED_ADD_SELECTED_USER_TAGS");

                        LogWrite("START_ADD_SELECTED_LOCATIONS_TAGS");

                        AddImageTags(userId, imageId, TagType.Location, imagesTagsViewModel.SelectedLocationsTags);

                        LogWrite("FINISHED_ADD_SELECTED_LOCATIONS_TAGS");

                        LogWrite("START_ADD_SELECTED_DEVICES_TAGS");

                        AddImageTags(userId, imageId, TagType.Device, imagesTagsViewModel.SelectedDevicesTags);

                        LogWrite("FINISHED_ADD_SELECTED_DEVICES_TAGS");

                        LogWrite("START_ADD_SELECTED_ASSETS_TAGS");

                        AddImageTags(userId, imageId, TagType.Assets, imagesTagsViewModel.SelectedAssetsTags);

                        LogWrite("FINISHED_ADD_SELECTED_ASSETS_TAGS");
                    }
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Gathers the tags of all the given images into one model, grouped into users, locations,
        /// devices and assets. Tags from several images are appended together without removing
        /// duplicates, and tag types outside these cases are dropped.
        /// </summary>
        public ImagesTagsViewModel GetImagesTags(int userId, List<long> imageIds)
        {
            using (LogStartTask("GalleryService", "GET_IMAGES_TAGS"))
            {
                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                if (imageIds.Count < 1)
                    throw new ArgumentException("Need minimum 1 image id");

                //Write log
                LogWriteParameter("USER_ID", userId);

                try
                {
                    var tagsViewModel = new ImagesTagsViewModel
                    {
                        ImagesIds = imageIds,
                        SelectedUsersTags = new List<ImageTagViewModel>(),
                        SelectedDevicesTags = new List<ImageTagViewModel>(),
                        SelectedLocationsTags = new List<ImageTagViewModel>(),
                        SelectedAssetsTags = new List<ImageTagViewModel>()
                    };
                    foreach (var imageId in imageIds)
                    {
                        var taggedItem =
                            _taggedItemsController.Value.GetTaggedItemsByLinkedItemIdAndLinkedItemType((int)imageId,
                                LinkedItemType.Gallery);
                        foreach (var item in taggedItem)
                        {
                            var selectedTag = new ImageTagViewModel
                            {
                                ItemId = item.TagTypeId,
                                ItemName = item.TagTypeName
                            };
                            // The TagType string set here is the enum name, and
                            // ImageMatchesTagFilter parses it back.
                            switch (item.TagType)
                            {
                                // OrgUser and PeerAccess both go into the users list but keep
                                // their own type name, so the two kinds can still be told apart.
                                case TagType.OrgUser:
                                case TagType.PeerAccess:
                                    selectedTag.TagType = item.TagType.ToString();
                                    tagsViewModel.SelectedUsersTags.Add(selectedTag);
                                    break;
                                case TagType.Location:
                                    selectedTag.TagType = TagType.Location.ToString();
                                    tagsViewModel.SelectedLocationsTags.Add(selectedTag);
                                    break;
                                case TagType.Device:
                                    selectedTag.TagType = TagType.Device.ToString();
                                    tagsViewModel.SelectedDevicesTags.Add(selectedTag);
                                    break;
                                case TagType.Assets:
                                    selectedTag.TagType = TagType.Assets.ToString();
                                    tagsViewModel.SelectedAssetsTags.Add(selectedTag);
                                    break;
                            }
                        }
                    }

                    return tagsViewModel;
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns one entry for each image-tag pair in the album whose tag id and type match any
        /// selected tag. The type names are compared in lower case, so "Location" and "location"
        /// match.
        /// </summary>
        public List<TaggedImageViewModel> GetTagsImages(int userId, long albumId,
            List<ImageTagViewModel> selectedTags)
        {
            using (LogStartTask("GalleryService", "GET_IMAGES_TAGS"))
            {
                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                if (albumId < 1)
                    throw new ArgumentException("Incorrect album id");

                // An empty selection is rejected rather than returning every tagged image.
                if (selectedTags.Count < 1)
                    throw new ArgumentException("Need minimum 1 image id");

                //Write log
                LogWriteParameter("USER_ID", userId);

                try
                {
                    var tagsViewModel = new List<TaggedImageViewModel>();
                    // Loads all gallery tagged items for this user and album at once, then filters
                    // them in memory.
                    var usersTags = _taggedItemsController.Value.GetGalleryTaggedItems(userId, (int)albumId);
                    foreach (var userTaggedItem in usersTags)
                    {
                        // Converts the numeric tag type to its lower-case enum name; the same
                        // string is returned as TagType in the result.
                        var userTag = ((TagType)userTaggedItem.TagType).ToString().ToLower();
                        if (selectedTags.FirstOrDefault(st =>
                                st.ItemId == userTaggedItem.TagTypeId && st.TagType.ToLower() == userTag) !=
                            null)
                        {
                            var newTagItem = new TaggedImageViewModel
                            {
                                ImageId = userTaggedItem.ImageId,
                                TagId = userTaggedItem.TagTypeId,
                                TagType = userTag
                            };

                            tagsViewModel.Add(newTagItem);
                        }
                    }

                    return tagsViewModel;
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Moves images to the album given first in albumsIds; any further album ids are ignored.
        /// Each image is downloaded from its current URL, uploaded again under a new document id in
        /// the target album, its old blob is deleted, and its record is updated.
        /// </summary>
        public async Task UpdateImagesAlbums(List<long> imagesIds, List<long> albumsIds, int userId)
        {
            using (LogStartTask("GalleryService", "UPDATE_IMAGES_ALBUMS"))
            {
                if (imagesIds.Count < 1)
                    throw new ArgumentException("Need minimum 1 image");

                if (albumsIds.Count < 1)
                    throw new ArgumentException("Need minimum 1 album");

                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                //Write log
                LogWriteParameter("IMAGES_IDS_COUNT", imagesIds.Count);
                LogWriteParameter("ALBUMS_IDS_COUNT", albumsIds.Count);
                LogWriteParameter("USER_ID", userId);

                try
                {
                    // One connection policy, belonging to the acting user, serves every image,
                    // whoever owns it.
                    var settings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                    if (string.IsNullOrEmpty(settings["DocumentationAzureBlobConnection"]))
                    {
                        throw new Exception($"Settings by user id = {userId} not found.");
                    }

                    _blobService = new BlobService(settings["DocumentationAzureBlobConnection"], _taskManager);

                    // The target album must exist before any image is moved; a missing target
                    // changes nothing.
                    var newAlbumId = albumsIds[0];
                    var newAlbum = GetAlbumById(newAlbumId);
                    if (newAlbum == null)
                    {
                        throw new Exception($"New Album with id = {newAlbumId} not found");
                    }

                    _blobService = new BlobService(settings["DocumentationAzureBlobConnection"], _taskManager);

                    // Images are moved one by one, so an error on one stops the loop and the
                    // earlier moves stay done.
                    foreach (var imageId in imagesIds)
                    {
                        var image = GetImageById(imageId);

                        if (image == null)
                        {
                            throw new Exception($"Image with id {imageId} not found");
                        }

                        var album = GetAlbumById(image.AlbumId);

                        if (album == null)
                        {
                            throw new Exception($"Album with id = {image.AlbumId} not found");
                        }


                        var externalPath = string.Empty;
                        var newId = Guid.NewGuid();

                        // The image bytes are fetched over HTTP from the stored ExternalPath, so
                        // that URL must be readable from the server.
                        using (var httpClient = new HttpClient())
                        using (var ms = new MemoryStream(await httpClient.GetByteArrayAsync(image.ExternalPath)))
                        {
                            // The property name is looked up by image id, so the new blob goes
                            // under the same property name as the old one.
                            var propertyName = GetPropertyName(imageId);
                            externalPath = _blobService.UpLoadFile(propertyName, ms, newId, image.Name,
                                newAlbum.Name, null);
                            // Upload comes before delete, so a failed upload leaves the original
                            // blob in place.
                            _blobService.DeleteFile(propertyName, image.IdDocument, image.Name, album.Name);
                        }

                        // The in-memory model is updated before the write so the record gets the
                        // new path, document id and album. Title, hashtags and the main flag carry
                        // over, including the flag into the new album.
                        image.ExternalPath = externalPath;
                        image.IdDocument = newId;
                        image.AlbumId = newAlbumId;
                        _documentationDataProvider.UpdateGalleryImageInfo(image.Id, newAlbumId, image.IdDocument,
                            image.ExternalPath, image.Name, DateTime.Parse(image.DateOfCreation), image.Title, image.Hashtags, userId,
                            image.IsMainImage);
                    }
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Deletes every real album of the user through DeleteAlbum, one at a time. It logs through
        /// the task manager directly, so it needs the full constructor.
        /// </summary>
        public void DeleteAllUserAlbums(int userId)
        {
            using (_taskManager.StartTask("Albums", "DELETE_ALL_ALBUMS_FOR_USER"))
            {
                _taskManager.WriteParameter("USER_ID", userId);
                try
                {
                    // Placeholder system albums (Id -1) have no rows or blobs, so they are left
                    // out.
                    var albumsForDelete = GetAlbumsByUserId(userId).Where(a => a.Id != -1).ToList();
                    
                    foreach (var album in albumsForDelete)
                    {
                        DeleteAlbum(album.Id, userId);
                    }
                }
                catch (Exception ex)
                {
                    // The error is written to the task manager and not rethrown, so callers are
                    // not told that deletion stopped part way.
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Uploads an image embedded by the HTML editor and returns the value given by the blob
        /// service's UploadHtmlEditorImage. The upload is keyed by the user name and, when found,
        /// the organization name.
        /// </summary>
        public string UploadHtmlEditorImage(int userId, int? orgItemId, string base64StringContent)
        {
            using (LogStartTask("GalleryService", "UPLOAD_HTML_EDITOR_IMAGE"))
            {
                if (string.IsNullOrEmpty(base64StringContent))
                    throw new ArgumentException("File base64 content can't be empty");

                if (userId < 1)
                    throw new ArgumentException("Incorrect user id");

                LogWriteParameter("USER_ID", userId);
                LogWriteParameter("BASE64_CONTENT_LENGTH", base64StringContent.Length);

                try
                {
                    using (var ms = new MemoryStream(Convert.FromBase64String(base64StringContent)))
                    {
                        var settings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                        var connectionString = settings["DocumentationAzureBlobConnection"];
                        if (string.IsNullOrEmpty(connectionString))
                        {
                            throw new Exception($"Settings by user id = {userId} not found.");
                        }

                        var userInfo = _userController.Value.GetUser(userId);
                        var org = string.Empty;
                        // A missing or unknown organization leaves org as an empty string instead
                        // of failing.
                        if (orgItemId.HasValue)
                        {
                            var organization = _organizationController.Value.GetOrganization(orgItemId.Value);
                            if (organization != null)
                            {
                                org = organization.Name;
                            }
                        }
                        _blobService = new BlobService(connectionString, _taskManager);
                        // The user from GetUser is used without a null check.
                        return _blobService.UploadHtmlEditorImage(ms, userInfo.UserName, org);
                    }
                }
                catch (Exception ex)
                {
                    throw LogWriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns a photo's bytes and content type by its stored external path, but only to a user
        /// who owns an album holding that path or who, through the security context, has access to
        /// such an owner.
        /// </summary>
        public PhotoContent DownloadPhoto(int userId, string externalPath)
        {
            if (userId < 1)
                throw new ArgumentException("Incorrect user id");

            if (string.IsNullOrEmpty(externalPath))
                throw new ArgumentException("Empty external path", nameof(externalPath));

            try
            {
                // Verify the userId is authorized: the caller owns the photo's album,
                // or is in the impersonation chain (has access to that owner's resources)
                using (var dbContext = _contextFactory.Create())
                {
                    // The same path may be stored in several image rows, so every distinct album
                    // owner is collected. If no row matches, the list is empty and access is
                    // denied.
                    var ownerIds = dbContext.GalleryImageInfo
                        .Where(i => i.ExternalPath == externalPath)
                        .Select(i => i.GalleryAlbum.UserId)
                        .Distinct()
                        .ToList();

                    // The caller passes if any owner matches. Without a security context, only a
                    // direct owner match counts.
                    if (!ownerIds.Any(ownerId =>
                            ownerId == userId || (_securityContext != null && _securityContext.HasAccessToUserId(ownerId))
                        ))
                    {
                        throw new UnauthorizedAccessException("Access to the photo is denied.");
                    }
                }

                // Resolve the storage connection string from the trusted userId only,
                // never from client-supplied parameters
                var settings = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
                // The connection string comes from the caller's own settings, not from the photo
                // owner's.
                var connectionString = settings["DocumentationAzureBlobConnection"];
                if (string.IsNullOrEmpty(connectionString))
                {
                    throw new Exception($"Settings by user id = {userId} not found.");
                }

                _blobService = new BlobService(connectionString, _taskManager);
                var (content, contentType) = _blobService.DownloadByExternalPath(externalPath);
                return new PhotoContent
                {
                    Content = content,
                    ContentType = contentType
                };
            }
            catch (Exception ex)
            {
                throw LogWriteError(ex);
            }
        }

        /// <summary>
        /// Checks whether an image carries a tag of the given type with the given id, in any of its
        /// four tag lists. A null image or null tag model gives false.
        /// </summary>
        private static bool ImageMatchesTagFilter(GalleryAlbumImageViewModel image, TagType tagType, int tagTypeId)
        {
            // The TagType on each tag is a string, so it is parsed back with the same rules used
            // for the request's tag type before comparing.
            bool AnyMatch(List<ImageTagViewModel>? tags, TagType b, int c) =>
                tags != null && tags.Any(t => TryParseGalleryTagType(t.TagType, out var tt) && tt == b && t.ItemId == c);

            var tags = image?.ImageTags;
            if (tags == null) return false;

            // The lists are searched in order and the search stops at the first match.
            return AnyMatch(tags.SelectedUsersTags, tagType, tagTypeId)
                   || AnyMatch(tags.SelectedDevicesTags, tagType, tagTypeId)
                   || AnyMatch(tags.SelectedLocationsTags, tagType, tagTypeId)
                   || AnyMatch(tags.SelectedAssetsTags, tagType, tagTypeId);
        }

        /// <summary>
        /// Looks up tags attached to the album itself, not to its images. The listing uses this to
        /// keep empty albums that are linked to the filtered item.
        /// </summary>
        private bool AlbumMatchesTagFilter(long albumId, TagType tagType, int tagTypeId)
        {
            var albumTags = _taggedItemsController.Value.GetTaggedItemsByLinkedItemIdAndLinkedItemType((int)albumId, LinkedItemType.GalleryAlbum);
            return albumTags.Any(tag => tag.TagType == tagType && tag.TagTypeId == tagTypeId);
        }

        /// <summary>
        /// Turns a raw tag type string into TagType. It returns false for null or blank input, and
        /// accepts case-insensitive enum names or numbers, plus the trimmed alias "Peer", which
        /// maps to PeerAccess.
        /// </summary>
        private static bool TryParseGalleryTagType(string? rawTagType, out TagType parsedTagType)
        {
            // -1 is the "not parsed" sentinel, and the listing code tests for it. A failed
            // Enum.TryParse overwrites it with the enum's default value, so -1 remains only after
            // blank input.
            parsedTagType = (TagType) (-1);

            if (string.IsNullOrWhiteSpace(rawTagType))
            {
                return false;
            }

            if (Enum.TryParse(rawTagType, true, out parsedTagType))
            {
                return true;
            }

            // The fallback matches on trimmed text with exact case. For example, " Peer " gives
            // PeerAccess, while "peer" fails both steps.
            switch (rawTagType.Trim())
            {
                case "OrgUser":
                    parsedTagType = TagType.OrgUser;
                    return true;
                case "Peer":
                    parsedTagType = TagType.PeerAccess;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Adds one tagged item per selected tag, using the item id as the tag id and the item name
        /// as its label. An empty list adds nothing.
        /// </summary>
        private void AddImageTags(int userId, long imageId, TagType tagType, List<ImageTagViewModel> selectedTags)
        {
            foreach (var tag in selectedTags)
            {
                _taggedItemsController.Value.AddTaggedItem(userId, (int)tagType, (int)tag.ItemId,
                    (int)LinkedItemType.Gallery, (int)imageId, DateTime.Now, tag.ItemName);
            }
        }

        /// <summary>
        /// Fetches through the data provider the property name used for an existing image's blob
        /// path.
        /// </summary>
        private string GetPropertyName(long imageId)
        {
            return _documentationDataProvider.GetPropertyName(imageId);
        }

        /// <summary>
        /// Removes '.', ',', ' ', '_' and '&amp;' from the user name. For example, "a.b_c d&amp;e"
        /// becomes "abcde". A null UserName throws.
        /// </summary>
        private string GetPropertyName(UserInfo user)
        {
            return user.UserName.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "").Replace("&", "");
        }

        /// <summary>
        /// Returns null when task logging is off; a using statement accepts null and skips
        /// disposal, so callers need no check.
        /// </summary>
        private RunningBackgroundTask LogStartTask(string source, string taskName)
        {
            if (_useTaskManager) return _taskManager.StartTask(source, taskName);
            else return null;
        }

        private void LogWriteParameter(string parameterName, object parameterValue)
        {
            if (_useTaskManager) _taskManager.WriteParameter(parameterName, parameterValue);
        }

        /// <summary>
        /// Lets callers write "throw LogWriteError(ex)" in both modes: it returns the task
        /// manager's result when logging is on, and the original exception otherwise.
        /// </summary>
        private Exception LogWriteError(Exception ex)
        {
            if (_useTaskManager) return _taskManager.WriteError(ex);
            else return ex;
        }

        private void LogWriteError(string text, params string[] textParameters)
        {
            if (_useTaskManager) _taskManager.WriteError(text, textParameters);
        }

        /// <summary>
        /// Unlike the other helpers, this ignores _useTaskManager and always calls the task
        /// manager, so it needs an instance built with one.
        /// </summary>
        private void LogWrite(string text, params string[] textParameters)
        {
            _taskManager.Write(text, textParameters);
        }

        /// <summary>
        /// Reads the peer access window in hours from the blob connection policy by its literal
        /// key, for use when creating access grants.
        /// </summary>
        private int GetAvailableHours(int userId)
        {
            var userSetting = _userController.Value.GetUserSettings(userId, "AzureBlobConnectionPolicy");
            return Convert.ToInt32(userSetting["DocumentationPhotosAvailableHours"]);
        }

        /// <summary>
        /// Builds the album's peer list from its access items, computing HaveAccess for each.
        /// PeerName is left empty, so callers that need names must resolve them.
        /// </summary>
        private List<AccessPeerViewModel> GetAlbumAccesItems(long albumId, int availableHours)
        {
            var albumAccessItems =
                _accessItemsController.Value.GetAccessItemsByLinkedItemIdAndLinkedItemType((int)albumId,
                    (int)LinkedItemType.GalleryAlbum);

            var availablePeers = new List<AccessPeerViewModel>();
            foreach (var accessItem in albumAccessItems)
            {
                var peer = new AccessPeerViewModel
                {
                    PeerId = accessItem.AccessUserId,
                    PeerName = string.Empty,
                    HaveAccess = GetHaveAccess(accessItem, availableHours)
                };
                availablePeers.Add(peer);
            }

            return availablePeers;
        }

        /// <summary>
        /// Decides whether an access grant is still usable: it must be Open and still inside its
        /// time window.
        /// </summary>
        private bool GetHaveAccess(AccessItem item, int availableHours)
        {
            if (item.AccessStatus != AccessStatus.Open) return false;
            // When an availability start time is set, the window is counted from it. The grant's
            // own ViewAvaialbleHours limit is used if present, otherwise the policy hours are
            // measured from UpdatedDate. Example: a start 10 hours ago with an 8-hour limit gives
            // 10 > 8, so no access.
            if (item.SettedAccessAvailable.HasValue)
            {
                if (item.ViewAvaialbleHours.HasValue)
                {
                    if ((DateTime.UtcNow - item.SettedAccessAvailable.Value).TotalHours > item.ViewAvaialbleHours.Value)
                        return false;
                }
                else
                {
                    if ((DateTime.UtcNow - item.UpdatedDate).TotalHours > availableHours) return false;
                }
            }
            else
            {
                // Without a start time, the policy hours are measured from UpdatedDate. With a
                // 24-hour policy, a grant updated 30 hours ago is closed and one updated 20 hours
                // ago is open.
                if ((DateTime.UtcNow - item.UpdatedDate).TotalHours > availableHours) return false;
            }

            return true;
        }
    }
