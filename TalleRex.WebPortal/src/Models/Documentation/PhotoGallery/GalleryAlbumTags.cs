using System.Collections.Generic;

namespace TalleRex.WebPortal.Models.Documentation.PhotoGallery
{
    /// <summary>
    /// Gallery Album Tags
    /// </summary>
    public class GalleryAlbumTags
    {
        /// <summary>
        /// Album id
        /// </summary>
        public long AlbumId { get; set; }

        /// <summary>
        /// List of selected tags
        /// </summary>
        public List<ImageTag> SelectedTags { get; set; }

        /// <summary>
        /// User Id
        /// </summary>
        public int UserId { get; set; }
    }
}
