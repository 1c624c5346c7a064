/*
 * Declares gallery operations on albums and images, with albums and images keyed by long ids and
 * owners by int user ids. Most calls that change something also take the acting user's id. Images
 * can be tagged, flagged as an album's main image, moved between albums, and uploaded for an HTML
 * editor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

namespace TalleRex.EnterpriseServer.Code.Documentation.Gallery;

public interface IGalleryService
{
    /// <summary>
    /// All three filters are optional. Leaving them out (null tag type, no linked item, false for
    /// user access) asks for the user's albums without those restrictions.
    /// </summary>
    List<GalleryAlbumViewModel> GetAlbumsByUserId(int userId, string tagType = null, bool fillUserAccess = false, int? linkedItemId = null);
    List<GalleryAlbumImageViewModel> GetAlbumImages(long galleryAlbumId);
    Task<int> GetImagesCountByUserId(int userId);
    long AddAlbum(GalleryAlbumViewModel newAlbum);
    void DeleteAlbum(long id, int userId);
    void UpdateAlbumName(long id, int userId, string newName);
    void UpdateAlbum(GalleryAlbumViewModel updateAlbum);
    GalleryAlbumViewModel GetAlbumById(long id);
    GalleryAlbumViewModel GetAlbumWithAvailablePeersById(long id, int userId);


    /// <summary>
    /// Image content is passed as a base64 string rather than raw bytes. The caller supplies the
    /// creation date, and tagInfo may be left null.
    /// </summary>
    GalleryAlbumImageViewModel AddImage(long albumId, int userId,
            string fileName,
            string base64StringContent,
            DateTime dateOfCreation,
            string tagInfo = null);

    /// <summary>
    /// This works as a batch: one call takes every id to delete, together with the acting user.
    /// </summary>
    void DeleteImages(List<long> ids, int userId);
    void UpdateImageTitle(long id, int userId, string newTitle);
    void UpdateImageDescription(long id, int userId, string newDescription);


    GalleryAlbumImageViewModel GetImageById(long id);
    /// <summary>
    /// albumId is passed alongside the image id, so the main-image flag is set relative to that
    /// album.
    /// </summary>
    void UpdateImageIsMainFlag(long id, int userId, long albumId, bool isMainImage);
    void UpdateImagesTags(int userId, ImagesTagsViewModel imagesTagsViewModel);


    ImagesTagsViewModel GetImagesTags(int userId, List<long> imageIds);
    List<TaggedImageViewModel> GetTagsImages(int userId, long albumId, List<ImageTagViewModel> selectedTags);

    /// <summary>
    /// Both sides are lists, so one call can relate several images to several albums.
    /// </summary>
    Task UpdateImagesAlbums(List<long> imagesIds, List<long> albumsIds, int userId);

    void DeleteAllUserAlbums(int userId);

    /// <summary>
    /// orgItemId is nullable and may be omitted by passing null. The result is returned as a
    /// string.
    /// </summary>
    string UploadHtmlEditorImage(int userId, int? orgItemId, string base64StringContent);
    PhotoContent DownloadPhoto(int userId, string externalPath);
}
