namespace TalleRex.WebPortal.Models.Documentation.PhotoGallery
{
    /// <summary>
    /// Image tag
    /// </summary>
    public class ImageTag
    {
        /// <summary>
        /// Tag type
        /// </summary>
        public string TagType { get; set; }

        /// <summary>
        /// Tag item id
        /// </summary>
        public long ItemId { get; set; }

        /// <summary>
        /// Tag item name
        /// </summary>
        public string ItemName { get; set; }
    }
}
