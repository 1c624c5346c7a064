/*
 * Exposes the photo gallery to the browser as JSON POST endpoints under api/gallery. They cover
 * album listing and paging, creating, renaming and deleting albums and images, choosing the main
 * image, tagging, access requests and image download. Nearly every action builds a fresh esGallery
 * or esAccessItems proxy and configures it through PortalUtils.ConfigureEnterpriseServerProxy
 * before its first call. It then forwards request fields to the proxy and wraps the outcome in an
 * anonymous object with a success flag and data. Any exception is caught per action and returned
 * as status 500 with success false and the exception message in data, and no state is kept between
 * requests.
 */
#region usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Code.Documentation;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

#endregion

namespace TalleRex.WebPortal.Controllers.Documentation.PhotoGallery
{
    public class GalleryController : ApiController
    {
        #region To JSON

        [HttpPost]
        [Route("api/gallery/getalbums")]
        public HttpResponseMessage GetAlbums(Models.Documentation.PhotoGallery.GalleryProperty galleryProperty)
        {
            try
            {
                // Page arrives 1-based and defaults to 1, so it is shifted to a 0-based index;
                // ItemsPerPage defaults to 15. For Page 3 at 15 per page, the query skips 30
                // albums and takes the next 15.
                int page = (galleryProperty.Page ?? 1) - 1;
                int itemsPerPage = galleryProperty.ItemsPerPage ?? 15;

                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // GetAlbumsByUserId takes no paging arguments, so the full list for the user and
                // tag type is fetched and then paged in memory below.
                var albums = proxy
                    .GetAlbumsByUserId(galleryProperty.UserId, galleryProperty.TagType)
                    .ToList();

                var albumsPaginated = albums
                    .ToList()
                    .Skip(page * itemsPerPage)
                    .Take(itemsPerPage);

                // numPages is the ceiling of count over page size, so 31 albums at 15 per page
                // give 3. An empty list still reports 1 page. A Page beyond the last yields an
                // empty data sequence rather than an error.
                return Request.CreateResponse(HttpStatusCode.OK, new
                {
                    success = true,
                    data = albumsPaginated,
                    numPages = albums.Count > 0 ? Math.Ceiling((double)albums.Count / itemsPerPage) : 1
                });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/getalbumimages")]
        public HttpResponseMessage GetAlbumImages(Models.Documentation.PhotoGallery.GalleryAlbum album)
        {
            try
            {
                // Same paging rule as GetAlbums: Page is 1-based and defaults to 1, with 15 items
                // per page by default.
                int page = (album.Page ?? 1) - 1;
                int itemsPerPage = album.ItemsPerPage ?? 15;

                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                var images = proxy
                    .GetAlbumImages(album.AlbumId)
                    .ToList();

                // All images of the album are fetched and paged in memory. numPages follows the
                // same ceiling rule, and an empty album reports 1 page.
                var imagesPaginated = images
                    .ToList()
                    .Skip(page * itemsPerPage)
                    .Take(itemsPerPage);

                return Request.CreateResponse(HttpStatusCode.OK, new
                {
                    success = true,
                    data = imagesPaginated,
                    numPages = images.Count > 0 ? Math.Ceiling((double)images.Count / itemsPerPage) : 1
                });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        #endregion

        #region Album Management
        [HttpPost]
        [Route("api/gallery/addalbum")]
        public HttpResponseMessage AddAlbum(GalleryAlbumViewModel newGalleryAlbum)
        {
            try
            {
                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // The proxy returns the id of the created album, which is sent back as data so the
                // client can address the new album.
                var newAlbumId = proxy.AddAlbum(newGalleryAlbum);

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true, data = newAlbumId });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/removealbum")]
        public HttpResponseMessage RemoveAlbum(Models.Documentation.PhotoGallery.GalleryAlbum album)
        {
            try
            {
                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // Deletion is keyed by the album id together with the user and item ids from the
                // request; on success the response carries no data.
                proxy.DeleteAlbum(album.AlbumId, album.UserId, album.ItemId);

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/updatealbum")]
        public HttpResponseMessage RenameAlbum(GalleryAlbumViewModel album)
        {
            try
            {
                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // The whole view model is forwarded to UpdateAlbum, so the route name updatealbum
                // reflects what is sent more closely than the method name does.
                proxy.UpdateAlbum(album);
                
                return Request.CreateResponse(HttpStatusCode.OK, new { success = true });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }
        #endregion

        #region Image Management
        [HttpPost]
        [Route("api/gallery/uploadimage")]
        public async Task<HttpResponseMessage> UploadImage()
        {
            try
            {
                // Only the first uploaded file is used and any further files in the multipart
                // request are ignored. A request without files throws here and ends in the 500
                // response from the catch block.
                var file = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0] : null;

                if (file is null)
                    throw new ArgumentNullException("Not passed files");

                // The TryParse results are not checked, so form fields that are missing or not
                // integers leave the value at 0. An AlbumId of -1 asks for a new album to be
                // created below.
                int.TryParse(HttpContext.Current.Request.Form["AlbumId"], out int albumId);
                int.TryParse(HttpContext.Current.Request.Form["UserId"], out int userId);
                int.TryParse(HttpContext.Current.Request.Form["ItemId"], out int itemId);

                var tagType = HttpContext.Current.Request.Form["TagType"];
                var tagTypeName = HttpContext.Current.Request.Form["TagTypeName"];
                int.TryParse(HttpContext.Current.Request.Form["TagTypeId"], out int tagTypeId);
                var albumName = HttpContext.Current.Request.Form["AlbumName"];

                var base64Image = new ImageHandler().PostedFileToBase64(file);
                // The tag is encoded as type:id:name, so TagType Device, TagTypeId 7 and
                // TagTypeName Pump give Device:7:Pump. Only the exact value Default suppresses the
                // tag, so a missing TagType field still produces a string with empty type and name
                // parts.
                var imageTag = tagType != "Default" ? $"{tagType}:{tagTypeId}:{tagTypeName}" : null;

                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // When AlbumId is -1, a public album named by the AlbumName field and with no
                // access peers is created first, and the image goes into it. Otherwise the parsed
                // id is used as is.
                long currentAlbumId = albumId;
                if (currentAlbumId == -1)
                    currentAlbumId = proxy.AddAlbum(new GalleryAlbumViewModel
                    { AvailablePeersIds = new List<AccessPeerViewModel>(), UserId = userId, IsPrivate = false, Name = albumName });

                // The image is sent as the base64 string from ImageHandler, together with the
                // uploaded file name and the web server's local time as the image date. The
                // proxy's result is returned as data.
                var addedImage = proxy.AddImage(currentAlbumId, userId, file.FileName, base64Image, DateTime.Now, 
                    itemId, imageTag);

                return Request.CreateResponse(System.Net.HttpStatusCode.OK, new { success = true, data = addedImage });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/removeimages")]
        public HttpResponseMessage RemoveImages(Models.Documentation.PhotoGallery.GalleryImages galleryImage)
        {
            try
            {
                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // ImageIds is converted to an array for the proxy call; a null list throws and is
                // reported as a 500 response.
                proxy.DeleteImages(galleryImage.ImageIds.ToArray(), galleryImage.UserId, galleryImage.ItemId);

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/renameimage")]
        public HttpResponseMessage RenameImage(Models.Documentation.PhotoGallery.GalleryImage image)
        {
            try
            {
                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // The title is always written, even when empty. The description is written only
                // when non-empty, so a blank description makes no description call at all.
                proxy.UpdateImageTitle(image.ImageId, image.UserId, image.Title);
                if (!string.IsNullOrEmpty(image.Description))
                {
                    proxy.UpdateImageDescription(image.ImageId, image.UserId, image.Description);
                }

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/getmainimage")]
        public HttpResponseMessage GetMainImage(Models.Documentation.PhotoGallery.GalleryAlbum album)
        {
            try
            {
                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // All images of the album are loaded, and the first one flagged IsMainImage is
                // picked.
                var albumImages = proxy.GetAlbumImages(album.AlbumId);

                var albumImagesList = albumImages.ToList();

                var mainImage = albumImagesList.FirstOrDefault(
                    i => i.IsMainImage);

                // When no image carries the flag or the album is empty, 0 is returned. Unlike the
                // other actions, the success body is the bare id rather than a success/data
                // wrapper.
                var imageId = mainImage?.Id ?? 0;

                return Request.CreateResponse(HttpStatusCode.OK, imageId);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/setmainimage")]
        public HttpResponseMessage SetMainImage(Models.Documentation.PhotoGallery.GalleryInfo info)
        {
            try
            {
                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // The flag is always passed as true, so this endpoint only marks an image as main
                // and offers no way to unset it.
                proxy.UpdateImageIsMainFlag(info.ImageId, info.UserId, info.AlbumId, true);

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/setimagestags")]
        public HttpResponseMessage SetImagesTags(Models.Documentation.PhotoGallery.ImagesTags imagesTags)
        {
            try
            {
                // The three portal tag lists are copied field by field into proxy
                // ImageTagViewModel items. A null list in the request makes Select throw, which
                // ends in a 500 response.
                var imagesTagsViewModel = new ImagesTagsViewModel
                {
                    ImagesIds = imagesTags.ImagesIds,
                    SelectedUsersTags= imagesTags.SelectedUsersTags.Select(ut => new ImageTagViewModel
                    {
                        TagType = ut.TagType,
                        ItemId = ut.ItemId,
                        ItemName = ut.ItemName
                    }).ToList(),
                    SelectedLocationsTags = imagesTags.SelectedLocationsTags.Select(lt => new ImageTagViewModel
                    {
                        TagType = lt.TagType,
                        ItemId = lt.ItemId,
                        ItemName = lt.ItemName
                    }).ToList(),
                    SelectedDevicesTags = imagesTags.SelectedDevicesTags.Select(dt => new ImageTagViewModel
                    {
                        TagType = dt.TagType,
                        ItemId = dt.ItemId,
                        ItemName = dt.ItemName
                    }).ToList()
                };

                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // The user and item ids travel as separate arguments beside the view model, which
                // holds only image ids and tags.
                proxy.UpdateImagesTags(imagesTags.UserId, imagesTagsViewModel, imagesTags.ItemId);

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/getimagetags")]
        public HttpResponseMessage GetImageTags(Models.Documentation.PhotoGallery.GalleryImage image)
        {
            try
            {
                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // The proxy takes an array of image ids, so the single id is wrapped. The result
                // is mapped back into the portal ImagesTags model, whose ImagesIds holds just that
                // id.
                var imagesTagsViewModel = proxy.GetImagesTags(image.UserId, new long[] { image.ImageId });

                var imageTags = new Models.Documentation.PhotoGallery.ImagesTags
                {
                    ImagesIds = new List<long> { image.ImageId },
                    SelectedUsersTags = imagesTagsViewModel.SelectedUsersTags.Select(ut => new Models.Documentation.PhotoGallery.ImageTag
                    {
                        TagType = ut.TagType,
                        ItemId = ut.ItemId,
                        ItemName = ut.ItemName
                    }).ToList(),
                    SelectedDevicesTags = imagesTagsViewModel.SelectedDevicesTags.Select(ut => new Models.Documentation.PhotoGallery.ImageTag
                    {
                        TagType = ut.TagType,
                        ItemId = ut.ItemId,
                        ItemName = ut.ItemName
                    }).ToList(),
                    SelectedLocationsTags = imagesTagsViewModel.SelectedLocationsTags.Select(ut => new Models.Documentation.PhotoGallery.ImageTag
                    {
                        TagType = ut.TagType,
                        ItemId = ut.ItemId,
                        ItemName = ut.ItemName
                    }).ToList()
                };

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true, data = imageTags });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/getimagesbyselectedtags")]
        public HttpResponseMessage GetImagesBySelectedTags(Models.Documentation.PhotoGallery.GalleryAlbumTags galleryAlbumTags)
        {
            try
            {
                // An AlbumId of -1 returns immediately without contacting the server and reports
                // data true, in the same shape as a normal answer.
                if (galleryAlbumTags.AlbumId == -1)
                {
                    return Request.CreateResponse(HttpStatusCode.OK, new { success = true, data = true });
                }

                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                var selectedTags = galleryAlbumTags.SelectedTags.Select(t => new ImageTagViewModel
                {
                    ItemId = t.ItemId,
                    ItemName = t.ItemName,
                    TagType = t.TagType
                }).ToArray();

                // The proxy answer is returned as data, and hideIfNotFound is always false in this
                // response.
                var isImageTagged = proxy.GetTagsImages(galleryAlbumTags.UserId, 
                    galleryAlbumTags.AlbumId, selectedTags);

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true, data = isImageTagged, hideIfNotFound = false });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        #endregion

        #region AccessItems

        /// <summary>
        /// This overload shares the name AddAlbum but creates no album; it records a Pending access
        /// request by the logged user for an album. A confirmation page link is built for the
        /// album, made absolute against the current request URL and stored with the request under a
        /// UTC timestamp. LoggedUserId fills two argument positions of AlbumRequestAccess.
        /// </summary>
        [HttpPost]
        [Route("api/gallery/album/requestaccess")]
        public HttpResponseMessage AddAlbum(AccessAlbumViewModel accessAlbum)
        {
            try
            {
                 var proxy = new esAccessItems();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // The link is built for the GalleryAlbum item type with the default TagType, a
                // zero argument and the album owner's UserId. AlbumId is cast to int here and in
                // the request.
                var confirmationPageUrl = AccessItemsHelper.GetConfirmationPageUrl((int)accessAlbum.AlbumId, 
                    accessAlbum.LoggedUserId, LinkedItemType.GalleryAlbum, default(TagType), 0, accessAlbum.UserId);

                var currentPageUrl = HttpContext.Current.Request.Url;

                var targetUrl = AccessItemsHelper.CreateFullUrl(currentPageUrl, confirmationPageUrl);
                proxy.AlbumRequestAccess((int)accessAlbum.AlbumId, accessAlbum.LoggedUserId, 
                    accessAlbum.UserId, accessAlbum.LoggedUserId, 
                    AccessStatus.Pending, targetUrl, DateTime.UtcNow);

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/album/getavalaibleaccess")]
        public HttpResponseMessage GetAlbumWithAvailableAccess(Models.Documentation.PhotoGallery.GalleryAlbum album)
        {
            try
            {
                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // Returns the album together with its available peers for the given user, in the
                // usual success/data wrapper.
                var albumWithAccess = proxy.GetAlbumWithAvailablePeersById(album.AlbumId, album.UserId);

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true, data = albumWithAccess });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }
        #endregion

        [HttpPost]
        [Route("api/gallery/downloadimage")]
        public HttpResponseMessage DownloadImage(Models.Documentation.PhotoGallery.GalleryImage image)
        {
            try
            {
                if (!Uri.TryCreate(image.FileUrl, UriKind.Absolute, out Uri fileUri)
                    || (fileUri.Scheme != Uri.UriSchemeHttp && fileUri.Scheme != Uri.UriSchemeHttps)
                    || !IsPublicHost(fileUri.DnsSafeHost))
                    throw new ArgumentException("Invalid file URL");

                using (var client = new WebClient())
                {
                    // The image bytes are returned inside the JSON body, and Web API's default
                    // JSON formatter writes a byte array as a base64 string. The file name comes
                    // from the request URL string, not from the download's response headers.
                    var imageRepresentation = client.DownloadData(fileUri);
                    return Request.CreateResponse(HttpStatusCode.OK,
                        new { success = true, data = imageRepresentation, fileName = GetFileNameFromUrl(image.FileUrl) });
                }
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        [HttpPost]
        [Route("api/gallery/album/updateimagesalbums")]
        public HttpResponseMessage UpdateImagesAlbums(Models.Documentation.PhotoGallery.ImagesAlbums imagesAlbums)
        {
            try
            {
                var newAlbumsIds = new List<long>();
                var foundAlbum = new GalleryAlbumViewModel();

                var proxy = new esGallery();
                global::TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(proxy);

                // All of the user's albums are loaded with a null tag type so they can be searched
                // by name.
                var imageGalleryAlbums = proxy.GetAlbumsByUserId(imagesAlbums.UserId, null);
                
                // Only the first entry of AlbumsNames is matched, by exact name, and an album with
                // Id -1 never counts as a match. An empty AlbumsNames or AlbumsIds list throws and
                // becomes a 500 response.
                foundAlbum = imageGalleryAlbums.ToList().FirstOrDefault(
                    item => item.Name == imagesAlbums.AlbumsNames[0] && item.Id != (-1));

                if (foundAlbum is null)
                {
                    // With no match, a public album with that name and no access peers is created,
                    // and its new id is used.
                    newAlbumsIds.Add(proxy.AddAlbum(new GalleryAlbumViewModel
                    {
                        AvailablePeersIds = new List<AccessPeerViewModel>(),
                        UserId = imagesAlbums.UserId,
                        IsPrivate = false,
                        Name = imagesAlbums.AlbumsNames[0]
                    }));
                }
                else
                {
                    newAlbumsIds.Add(foundAlbum.Id);
                }

                // The list holds exactly two ids: the named album first and the first entry of
                // AlbumsIds second. For example, a name found as album 12 with AlbumsIds [5] gives
                // [12, 5]. Further entries of either request list are ignored.
                newAlbumsIds.Add(imagesAlbums.AlbumsIds[0]);
                proxy.UpdateImagesAlbums(imagesAlbums.ImagesIds.ToArray(), newAlbumsIds.ToArray(), 
                    imagesAlbums.UserId, imagesAlbums.ItemId);

                return Request.CreateResponse(HttpStatusCode.OK, new { success = true });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { success = false, data = ex.Message });
            }
        }

        /// <summary>
        /// Relative URLs are resolved against a fixed absolute base only so that LocalPath can be
        /// read; the base contributes nothing to the result. Query and fragment are not part of
        /// LocalPath, so images/a/pump.jpg?v=2 yields pump.jpg, and a URL ending in a slash yields
        /// an empty name.
        /// </summary>
        string GetFileNameFromUrl(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                uri = new Uri(new Uri("http://canbeanything"), url);
            return Path.GetFileName(uri.LocalPath);
        }

        /// <summary>
        /// A host counts as public only if DNS returns at least one address and every returned
        /// address is public. A lookup failure or an empty result returns false, and a name
        /// resolving to a mix of public and private addresses is rejected.
        /// </summary>
        private static bool IsPublicHost(string host)
        {
            IPAddress[] addresses;
            try { addresses = Dns.GetHostAddresses(host); }
            catch (Exception) { return false; }
            return addresses.Length > 0 && addresses.All(IsPublicAddress);
        }

        private static bool IsPublicAddress(IPAddress address)
        {
            if (address.IsIPv4MappedToIPv6)
                address = address.MapToIPv4();
            // Loopback, IPv6 link-local and site-local addresses, and the unspecified address of
            // either family, are never public.
            if (IPAddress.IsLoopback(address) || address.IsIPv6LinkLocal || address.IsIPv6SiteLocal
                || address.Equals(IPAddress.Any) || address.Equals(IPAddress.IPv6Any))
                return false;
            var b = address.GetAddressBytes();
            if (address.AddressFamily == AddressFamily.InterNetwork)
                return !(b[0] == 0 || b[0] == 10 || b[0] == 127
                    || (b[0] == 172 && b[1] >= 16 && b[1] <= 31)
                    || (b[0] == 192 && b[1] == 168)
                    || (b[0] == 169 && b[1] == 254)
                    || (b[0] == 100 && b[1] >= 64 && b[1] <= 127));
            // For IPv6, masking the first byte with 0xFE tests for the fc00::/7 unique local
            // block. Since 0xFD & 0xFE gives 0xFC, fd00:: addresses fail, while 0x20 & 0xFE gives
            // 0x20, so 2001:: addresses pass.
            return (b[0] & 0xFE) != 0xFC;
        }
    }
}
