using System.Collections.Generic;

namespace TalleRex.WebPortal.Models.Documentation.PhotoGallery
{
    /// <summary>
    /// Gallery Images
    /// </summary>
    public class GalleryImages
    {
        /// <summary>
        /// Gallery images ids
        /// </summary>
        public List<long> ImageIds { get; set; }

        /// <summary>
        /// Images user id
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Image tag id
        /// </summary>
        public int ItemId { get; set; }
    }
}
