/*
 * A display form of an album with a photo count, external path, privacy, access status and peers.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Documentation.Access;

namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

public class GalleryAlbumViewModel
{
    public long Id { get; set; }
    public int UserId { get; set; }
    public string Name { get; set; }
    public GalleryAlbumType Type { get; set; }
    public string ExternalPath { get; set; }
    public int Photos { get; set; }
    public bool IsPrivate { get; set; }
    public AccessStatus Access { get; set; }
	/// <summary>
	/// Holds AccessPeerViewModel objects rather than ids, and is null until set.
	/// </summary>
	public List<AccessPeerViewModel> AvailablePeersIds { get; set; }
}
