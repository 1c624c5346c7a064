using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

/// <summary>
/// A display form of a gallery image. DateOfCreation is a string rather than a DateTime, ids are
/// long, and ImageTags holds the image's grouped tags.
/// </summary>
public class GalleryAlbumImageViewModel
{
    public long Id { get; set; }
    public string Name { get; set; }
    public long AlbumId { get; set; }
    public string ExternalPath { get; set; }
    public string DateOfCreation { get; set; }
    public string Title { get; set; }
    public Guid IdDocument { get; set; }
    public string Hashtags { get; set; }
    public bool IsMainImage { get; set; }
    public ImagesTagsViewModel ImageTags { get; set; }
}
