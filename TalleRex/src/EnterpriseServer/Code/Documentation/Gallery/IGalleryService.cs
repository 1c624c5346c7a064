/*
 * Declares the gallery service contract, which works in view models rather than data readers.
 * Albums are listed per user, optionally filtered by a tag type string. Images are added from a
 * file name plus base64 content. Most album and image changes take the acting userId, and several
 * also take an itemId. Tag calls read and write tags over sets of image ids and list the images in
 * an album that match selected tags.
 */
using System;
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Gallery.Models;


namespace TalleRex.EnterpriseServer.Code.Documentation.Gallery
{
    public interface IGalleryService
    {
        #region Galleries

        List<GalleryAlbumViewModel> GetAlbumsByUserId(int userId, string tagType = null);
        List<GalleryAlbumImageViewModel> GetAlbumImages(long galleryAlbumId);
        long AddAlbum(GalleryAlbumViewModel newAlbum);

        void DeleteAlbum(long id, int userId, int itemId);
        
        void UpdateAlbumName(long id, int userId, string newName);

        void UpdateAlbum(GalleryAlbumViewModel updateAlbum);
        GalleryAlbumViewModel GetAlbumById(long id);
        GalleryAlbumViewModel GetAlbumWithAvailablePeersById(long id, int userId);

        /// <summary>
        /// Content arrives as a base64 string, which is about four thirds the size of the raw
        /// bytes: a 3-byte file becomes 4 characters. tagInfo is optional and defaults to null.
        /// </summary>
        GalleryAlbumImageViewModel AddImage(long albumId, int userId, string fileName, string base64StringContent, DateTime dateOfCreation, int itemId, string tagInfo = null);
        void DeleteImages(List<long> ids, int userId, int itemId);
        void UpdateImageTitle(long id, int userId, string newTitle);
        void UpdateImageDescription(long id, int userId, string newDescription);
        GalleryAlbumImageViewModel GetImageById(long id);
        void UpdateImageIsMainFlag(long id, int userId, long albumId, bool isMainImage);

        void UpdateImagesTags(int userId, ImagesTagsViewModel imagesTagsViewModel, int itemId);

        ImagesTagsViewModel GetImagesTags(int userId, List<long> imageIds);

        List<TaggedImageViewModel> GetTagsImages(int userId, long albumId, List<ImageTagViewModel> selectedTags);

        void UpdateImagesAlbums(List<long> imagesIds, List<long> albumsIds, int userId, int itemId);
        #endregion
    }
}
