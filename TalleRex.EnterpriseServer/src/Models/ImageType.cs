/*
 * Lists three image kinds: server icons, OS logos and ClrLogo images.
 */
namespace TalleRex.EnterpriseServer.Models
{
    public enum ImageType
    {
        ServerIcon,
        OsLogo,
        ClrLogo,
    }
}
