/*
 * Download states for a gallery web app; NotDownloaded is zero, the default.
 */
namespace TalleRex.Core.Common.ResultObjects
{
    public enum GalleryWebAppStatus
    {
        NotDownloaded,
        Downloaded,
        Downloading,
        UnauthorizedAccessException,
        Failed
    }
}
