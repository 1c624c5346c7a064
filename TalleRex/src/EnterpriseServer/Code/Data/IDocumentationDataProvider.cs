/*
 * Declares the data-access contract for gallery albums and the image records filed under them.
 * Reads return an IDataReader over matching rows, adds return a long, and updates and deletes
 * address a record by a long id. Image calls carry a galleryAlbumId, which ties each image record
 * to an album.
 */
using TalleRex.Core.Common;
using System;
using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public interface IDocumentationDataProvider
    {
        #region Galleries
        /// <summary>
        /// IDataReader is IDisposable, so each reader returned here and below should be disposed by
        /// the caller once its rows are read.
        /// </summary>
        IDataReader GetGalleryAlbumById(long id);
        IDataReader GetGalleryAlbumByUserId(long userId);

        long AddGalleryAlbum(int userId, string name, int createdBy, bool isPrivate);

        void UpdateGalleryAlbum(long id, int userId, string name, int updatedBy, bool isPrivate);

        void DeleteGalleryAlbum(long id);

        IDataReader GetGalleryImageInfoById(long id);
        IDataReader GetGalleryImageInfoByGalleryAlbumId(long id);
        long AddGalleryImageInfo(long galleryAlbumId, Guid idDocument, string externalPath, string name, DateTime dateOfCreation, string title, string hashtags, int createdBy, bool isMainImage);

        void UpdateGalleryImageInfo(long id, long galleryAlbumId, Guid idDocument, string externalPath, string name, DateTime dateOfCreation, string title, string hashtags, int updatedBy, bool isMainImage);

        void DeleteGalleryImageInfo(long id);
        #endregion
    }
}
