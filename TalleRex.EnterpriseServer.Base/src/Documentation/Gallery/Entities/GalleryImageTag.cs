/*
 * Links one gallery image to a tag; every type is stored as a plain int, and the image and gallery
 * ids as long.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Entities;

public class GalleryImageTag
{
    public int TagType { get; set; }
    public int TagTypeId { get; set; }
    public int LinkedItemType { get; set; }
    public int LinkedItemId { get; set; }
    public long ImageId { get; set; }
    public long GalleryId { get; set; }
    public int UserId { get; set; }
}
