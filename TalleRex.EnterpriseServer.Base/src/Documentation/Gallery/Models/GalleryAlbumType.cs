/*
 * Gallery album kinds 0 to 5; Custom, 0, is the default.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models
{
    public enum GalleryAlbumType
    {
        Custom = 0,
        Servers = 1,
        Computers = 2,
        Infrastructure = 3,
        Assets = 4,
        IntuneAppLogos = 5
    }
}
