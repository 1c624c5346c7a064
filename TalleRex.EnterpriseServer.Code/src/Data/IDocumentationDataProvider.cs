/*
 * Declares data access for gallery albums and for the image records filed under an album. Reads
 * come back as raw IDataReader results, adds return the new row id as a long, and updates and
 * deletes return nothing. An image points to its album through galleryAlbumId, so passing an album
 * id to GetGalleryImageInfoByGalleryAlbumId lists that album's images.
 */
using System;
using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public interface IDocumentationDataProvider
    {
        //gallery albums
        IDataReader GetGalleryAlbumById(long id);
        IDataReader GetGalleryAlbumByUserId(long userId);
        long AddGalleryAlbum(int userId, string name, int createdBy, bool isPrivate, int type);
        void UpdateGalleryAlbum(long id, int userId, string name, int updatedBy, bool isPrivate);
        void DeleteGalleryAlbum(long id);

        //gallery image info
        IDataReader GetGalleryImageInfoById(long id);
        IDataReader GetGalleryImageInfoByGalleryAlbumId(long id);
        long AddGalleryImageInfo(
            long galleryAlbumId, 
            Guid idDocument, 
            string externalPath, 
            string name, 
            DateTime dateOfCreation,
            string title, 
            string hashtags, 
            int createdBy,
            bool isMainImage, string propertyName);
        /// <summary>
        /// propertyName is accepted only when adding an image; this update takes no such parameter,
        /// and GetPropertyName reads it back by image id.
        /// </summary>
        void UpdateGalleryImageInfo(
            long id, 
            long galleryAlbumId,
            Guid idDocument,
            string externalPath,
            string name,
            DateTime dateOfCreation,
            string title,
            string hashtags,
            int updatedBy, 
            bool isMainImage);
        void DeleteGalleryImageInfo(long id);
        string GetPropertyName(long imageId);
        
    }
}
