/*
 * Serves gallery albums and images over HTTP, passing each request to IGalleryService after a
 * permission check. Endpoints that name an album call DemandAlbumView or DemandAlbumEdit first.
 * Endpoints that name images first find the albums those images belong to, then run the same check
 * on each album. A failed check throws UnauthorizedAccessException before the service is called.
 * Each album or image lookup opens its own short-lived database context from the factory.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Gallery;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// Every action needs an authenticated caller, and the route maps each public method by name, for
/// example esGallery/GetAlbumImages.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esGalleryController(IGalleryService galleryService, IDbContextFactory dbContextFactory,
        SecurityContext securityContext)
    : ControllerBase
{
    private readonly IGalleryService _galleryService = galleryService;
    private readonly IDbContextFactory _dbContextFactory = dbContextFactory;
    private readonly SecurityContext _securityContext = securityContext;

    /// <summary>
    /// Every denial throws this one message, whether the album does not exist or the caller lacks
    /// rights, so a caller cannot tell the two cases apart.
    /// </summary>
    private const string GalleryAccessDeniedMessage = "Access to the album is denied.";

    /// <summary>
    /// Reads only the owner id and privacy flag of one album.
    /// </summary>
    private (int UserId, bool IsPrivate) FetchAlbum(long albumId)
    {
        using var context = _dbContextFactory.Create();
        var row = context.GalleryAlbum
            .Where(a => a.Id == albumId)
            .Select(a => new { a.UserId, a.IsPrivate })
            .FirstOrDefault();
        // A missing album yields (0, false); callers treat owner 0 as a denial.
        return row == null ? (0, false) : (row.UserId, row.IsPrivate);
    }

    private void DemandAlbumView(long albumId)
    {
        var (owner, isPrivate) = FetchAlbum(albumId);
        // The owner == 0 test runs first, so a missing album is refused without querying the
        // security context. The long id is cast to int because CanViewAlbumOf takes an int.
        if (owner == 0 || !CanViewAlbumOf(owner, isPrivate, (int)albumId))
            throw new UnauthorizedAccessException(GalleryAccessDeniedMessage);
    }

    /// <summary>
    /// Decides whether the caller may view an album owned by ownerId.
    /// </summary>
    private bool CanViewAlbumOf(int ownerId, bool isPrivate, int albumId)
    {
        try
        {
            // A private album needs document-authorizer or open access to this specific album,
            // while a public album needs only access to the owner's user.
            return isPrivate
                ? _securityContext.IsDocAuthorizerOrHasOpenAccess(ownerId, LinkedItemType.GalleryAlbum, albumId)
                : _securityContext.HasAccessToUserId(ownerId);
        }
        catch (Exception)
        {
            // Any exception from the security context counts as no access, so a failed check
            // denies the request instead of failing it.
            return false;
        }
    }

    /// <summary>
    /// Editing ignores the privacy flag and always requires access to the owner's user, even for a
    /// public album.
    /// </summary>
    private void DemandAlbumEdit(long albumId)
    {
        int owner = FetchAlbum(albumId).UserId;
        if (owner == 0 || !_securityContext.HasAccessToUserId(owner))
            throw new UnauthorizedAccessException(GalleryAccessDeniedMessage);
    }

    /// <summary>
    /// Distinct album ids of the given gallery images. The image endpoints take image ids only, so
    /// the security checks are derived from the images' own albums (one query per distinct album).
    /// </summary>
    private long[] AlbumsOfImages(IEnumerable<long> imageIds)
    {
        // A null input becomes an empty list, so the query matches no images and no album check
        // runs.
        var ids = imageIds?.ToList() ?? [];
        using var context = _dbContextFactory.Create();
        // Image ids with no row add nothing. Distinct means each album is checked once: images 5
        // and 6 in album 3 plus image 7 in album 4 give [3, 4], which is two checks.
        return context.GalleryImageInfo.Where(i => ids.Contains(i.Id))
            .Select(i => (long)i.GalleryAlbumId).Distinct().ToArray();
    }

    private void DemandImagesView(IEnumerable<long> imageIds)
    {
        // Throws at the first album the caller may not view.
        foreach (var albumId in AlbumsOfImages(imageIds)) DemandAlbumView(albumId);
    }

    private void DemandImagesEdit(IEnumerable<long> imageIds)
    {
        foreach (var albumId in AlbumsOfImages(imageIds)) DemandAlbumEdit(albumId);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Read)]
    [AiExposed]
    public GalleryAlbumViewModel[] GetAlbumsByUserId([UserId] int userId, string tagType = null,
        bool fillUserAccess = false, int? linkedItemId = null)
    {
        return _galleryService.GetAlbumsByUserId(userId, tagType, fillUserAccess, linkedItemId).ToArray();
    }
    
    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Read)]
    [AiExposed]
    public async Task<int> GetImagesCountByUserId([UserId] int userId)
    {
        return await _galleryService.GetImagesCountByUserId(userId);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Read)]
    [AiExposed]
    public GalleryAlbumImageViewModel[] GetAlbumImages(long galleryAlbumId)
    {
        // An id of -1 returns an empty array without any check or service call.
        if (galleryAlbumId == -1)
        {
            return [];
        }
        DemandAlbumView(galleryAlbumId);
        return _galleryService.GetAlbumImages(galleryAlbumId).ToArray();
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Read)]
    [AiExposed]
    public GalleryAlbumViewModel GetAlbumWithAvailablePeersById(long id, [UserId] int userId)
    {
        // The album is checked against the caller before the service is passed userId.
        DemandAlbumView(id);
        return _galleryService.GetAlbumWithAvailablePeersById(id, userId);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Write)]
    public long AddAlbum([UserId] GalleryAlbumViewModel newAlbum)
    {
        return _galleryService.AddAlbum(newAlbum);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Delete)]
    public void DeleteAlbum(long id, [UserId] int userId)
    {
        DemandAlbumEdit(id);
        _galleryService.DeleteAlbum(id, userId);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Edit)]
    public void UpdateAlbumName(long id, [UserId] int userId, string newName)
    {
        DemandAlbumEdit(id);
        _galleryService.UpdateAlbumName(id, userId, newName);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Edit)]
    public void UpdateAlbum([UserId] GalleryAlbumViewModel updateAlbum)
    {
        // The check uses the id in the posted model, so the stored album's owner decides access.
        DemandAlbumEdit(updateAlbum.Id);
        _galleryService.UpdateAlbum(updateAlbum);
    }
    
    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Write)]
    public GalleryAlbumImageViewModel AddImage(long albumId, [UserId] int userId, string fileName,
        string base64StringContent, DateTime dateOfCreation, string tagInfo = null)
    {
        // Adding an image needs edit rights on the target album.
        DemandAlbumEdit(albumId);
        return _galleryService.AddImage(albumId, userId, fileName, base64StringContent, dateOfCreation, tagInfo);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Delete)]
    public void DeleteImages(long[] ids, [UserId] int userId)
    {
        // The check runs on the albums the images are in now, before any deletion.
        DemandImagesEdit(ids);
        _galleryService.DeleteImages(ids.ToList(), userId);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Edit)]
    public void UpdateImageTitle(long id, [UserId] int userId, string newTitle)
    {
        DemandImagesEdit([id]);
        _galleryService.UpdateImageTitle(id, userId, newTitle);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Edit)]
    public void UpdateImageDescription(long id, [UserId] int userId, string newDescription)
    {
        DemandImagesEdit([id]);
        _galleryService.UpdateImageDescription(id, userId, newDescription);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Edit)]
    public void UpdateImageIsMainFlag(long id, [UserId] int userId, long albumId, bool isMainImage)
    {
        // The image's current album and the named albumId must both be editable.
        DemandImagesEdit([id]);
        DemandAlbumEdit(albumId);
        _galleryService.UpdateImageIsMainFlag(id, userId, albumId, isMainImage);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Edit)]
    public void UpdateImagesTags([UserId] int userId, ImagesTagsViewModel imagesTagsViewModel)
    {
        // A null model gives null ids, which the image check treats as an empty set.
        DemandImagesEdit(imagesTagsViewModel?.ImagesIds);
        _galleryService.UpdateImagesTags(userId, imagesTagsViewModel);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Read)]
    [AiExposed]
    public ImagesTagsViewModel GetImagesTags([UserId] int userId, List<long> imageIds)
    {
        // Read access is checked per album before the tags are returned.
        DemandImagesView(imageIds);
        return _galleryService.GetImagesTags(userId, imageIds);
    }
    
    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Read)]
    [AiExposed]
    public TaggedImageViewModel[] GetTagsImages([UserId] int userId, long albumId,
        List<ImageTagViewModel> selectedTags)
    {
        DemandAlbumView(albumId);
        return _galleryService.GetTagsImages(userId, albumId, selectedTags).ToArray();
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Edit)]
    public void UpdateImagesAlbums(List<long> imagesIds, List<long> albumsIds, [UserId] int userId)
    {
        // Both the albums the images are in now and every target album must be editable. A null
        // albumsIds list skips the target checks.
        DemandImagesEdit(imagesIds);
        foreach (var targetAlbumId in albumsIds ?? [])
            DemandAlbumEdit(targetAlbumId);
        _galleryService.UpdateImagesAlbums(imagesIds, albumsIds, userId);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Edit)]
    public string UploadEditorImage([UserId] int userId, [OrgItemId(AllowZero=true)] int? orgItemId, string imageContent)
    {
        // Passes through with no album check; the OrgItemId attribute accepts zero as an org item
        // id.
        return _galleryService.UploadHtmlEditorImage(userId, orgItemId, imageContent);
    }

    [HttpPost]
    [Access(PeerPerm.Gallery, RoleAccessType.Read)]
    public PhotoContent DownloadPhoto([UserId] int userId, string externalPath)
    {
        // The external path goes straight to the service with no album lookup.
        return _galleryService.DownloadPhoto(userId, externalPath);
    }
}
