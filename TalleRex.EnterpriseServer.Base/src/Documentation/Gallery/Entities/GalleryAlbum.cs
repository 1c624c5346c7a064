/*
 * A gallery album implementing IAccess, with owner, type, audit fields, a privacy flag and access
 * status.
 */
using System;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Entities;

public class GalleryAlbum : IAccess
{
    /// <summary>
    /// Id is an int here, while GalleryAlbumViewModel and AccessAlbumViewModel carry album ids as
    /// long.
    /// </summary>
    public int Id { get; set; }
    public int UserId { get; set; }
    public string Name { get; set; }
    public GalleryAlbumType Type { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime UpdatedDate { get; set; }
    public int CreatedBy { get; set; }
    public int UpdatedBy { get; set; }
    public bool IsPrivate { get; set; }
    public AccessStatus Access { get; set; }
}
