/*
 * Pairs an album id with two user ids, UserId and LoggedUserId.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

public class AccessAlbumViewModel
{
    public long AlbumId { get; set; }
    public int UserId { get; set; }
    public int LoggedUserId { get; set; }
}
