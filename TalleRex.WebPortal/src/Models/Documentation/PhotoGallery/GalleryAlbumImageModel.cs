using System;

namespace TalleRex.WebPortal.Models.Documentation.PhotoGallery
{
    /// <summary>
    /// Gallery album image
    /// </summary>
    public class GalleryAlbumImageModel
    {
        /// <summary>
        /// Image id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Image external path
        /// </summary>
        public string ExternalPath { get; set; }

        /// <summary>
        /// Image name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Image date of creation
        /// </summary>
        public DateTime DateOfCreation { get; set; }

        /// <summary>
        /// Image title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Image album id
        /// </summary>
        public long AlbumId { get; set; }

        /// <summary>
        /// Image related unit id
        /// </summary>
        public long UnitId { get; set; }

        /// <summary>
        /// Hash tag
        /// </summary>
        public string Hashtag { get; set; }
    }
}
