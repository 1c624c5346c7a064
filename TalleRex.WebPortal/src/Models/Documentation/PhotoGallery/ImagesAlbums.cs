using System.Collections.Generic;

namespace TalleRex.WebPortal.Models.Documentation.PhotoGallery
{
    /// <summary>
    /// Images Albums
    /// </summary>
    public class ImagesAlbums
    {
        /// <summary>
        /// List of selected images
        /// </summary>
        public List<long> ImagesIds { get; set; }

        /// <summary>
        /// List of selected albums
        /// </summary>
        public List<long> AlbumsIds { get; set; }

        /// <summary>
        /// User Id
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// User token id
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// List of new albums names
        /// </summary>
        public List<string> AlbumsNames { get; set; }
    }
}
