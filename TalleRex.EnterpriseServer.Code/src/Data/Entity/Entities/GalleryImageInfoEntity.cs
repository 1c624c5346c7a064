using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of GalleryImageInfo: an image of a gallery album (GalleryAlbumId).
    /// </summary>
    public partial class GalleryImageInfoEntity
    {
        [Key]
        public int Id { get; set; }
        public int GalleryAlbumId { get; set; }
        public Guid IdDocument { get; set; }
        public string ExternalPath { get; set; }
        public string Name { get; set; }
        public DateTime DateOfCreation { get; set; }
        public string Title { get; set; }
        public string Hashtags { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public bool IsMainImage { get; set; }

        public GalleryAlbumEntity GalleryAlbum { get; set; }
    }
}
