using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The forms in which the portal's GalleryController calls the gallery: with the organization item it works in
    /// (itemId), which the enterprise server's esGallery actions do not take, so it is not sent.
    /// </summary>
    public partial class esGallery : ServiceProxy
    {
        public GalleryAlbumImageViewModel AddImage(long albumId, int userId, string fileName, string base64StringContent, DateTime dateOfCreation,
            int itemId, string tagInfo)
        {
            return AddImage(albumId, userId, fileName, base64StringContent, dateOfCreation, tagInfo);
        }

        public void UpdateImagesTags(int userId, ImagesTagsViewModel imagesTagsViewModel, int itemId)
        {
            UpdateImagesTags(userId, imagesTagsViewModel);
        }

        public void UpdateImagesAlbums(long[] imagesIds, long[] albumsIds, int userId, int itemId)
        {
            UpdateImagesAlbums(imagesIds, albumsIds, userId);
        }
    }
}
