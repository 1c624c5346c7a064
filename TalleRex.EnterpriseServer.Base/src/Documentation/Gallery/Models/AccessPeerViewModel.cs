/*
 * One peer with its name and whether it has access, as listed per album.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

public class AccessPeerViewModel
{
    public long PeerId { get; set; }
    public string PeerName { get; set; }
    public bool HaveAccess { get; set; }
}
