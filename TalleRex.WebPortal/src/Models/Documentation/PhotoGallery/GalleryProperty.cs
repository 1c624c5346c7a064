namespace TalleRex.WebPortal.Models.Documentation.PhotoGallery
{
    /// <summary>
    /// Gallery Property
    /// </summary>
    public class GalleryProperty
    {
        /// <summary>
        /// User Id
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
        /// Tag Type
        /// </summary>
        public string TagType { get; set; }
    }
}
