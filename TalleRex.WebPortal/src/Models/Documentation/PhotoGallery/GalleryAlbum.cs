namespace TalleRex.WebPortal.Models.Documentation.PhotoGallery
{
    /// <summary>
    /// Gallery Album
    /// </summary>
    public class GalleryAlbum
    {
        /// <summary>
        /// Gallery album id
        /// </summary>
        public long AlbumId { get; set; }

        /// <summary>
        /// Gallery album name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Album user id
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Current page number
        /// </summary>
        public int? Page { get; set; }

        /// <summary>
        /// Items count per page
        /// </summary>
        public int? ItemsPerPage { get; set; }

        /// <summary>
        /// Tag id
        /// </summary>
        public int ItemId { get; set; }
    }
}
