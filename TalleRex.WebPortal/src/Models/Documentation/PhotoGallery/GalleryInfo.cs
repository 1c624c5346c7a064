namespace TalleRex.WebPortal.Models.Documentation.PhotoGallery
{
    /// <summary>
    /// Gallery Info
    /// </summary>
    public class GalleryInfo
    {
        /// <summary>
        /// Album id
        /// </summary>
        public long AlbumId { get; set; }

        /// <summary>
        /// Image id
        /// </summary>
        public long ImageId { get; set; }

        /// <summary>
        /// User Id
        /// </summary>
        public int UserId { get; set; }
    }
}
