using System.Collections.Generic;

namespace TalleRex.WebPortal.Models.Documentation.PhotoGallery
{
    /// <summary>
    /// Images Tags
    /// </summary>
    public class ImagesTags
    {
        /// <summary>
        /// List of selected images
        /// </summary>
        public List<long> ImagesIds { get; set; }

        /// <summary>
        /// List of selected users tags
        /// </summary>
        public List<ImageTag> SelectedUsersTags { get; set; }

        /// <summary>
        /// List of selected locations tags
        /// </summary>
        public List<ImageTag> SelectedLocationsTags { get; set; }

        /// <summary>
        /// List of selected devices tags
        /// </summary>
        public List<ImageTag> SelectedDevicesTags { get; set; }

        /// <summary>
        /// User Id
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Tag id
        /// </summary>
        public int ItemId { get; set; }

    }
}
