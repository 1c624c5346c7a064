namespace TalleRex.WebPortal.Models.Documentation.PhotoGallery
{
    /// <summary>
    /// Gallery Image
    /// </summary>
    public class GalleryImage
    {
        /// <summary>
        /// Gallery image id
        /// </summary>
        public long ImageId { get; set; }

        /// <summary>
        /// Gallery image title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Album user id
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Gallery image description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gallery image url
        /// </summary>
        public string FileUrl { get; set; }
    }
}
