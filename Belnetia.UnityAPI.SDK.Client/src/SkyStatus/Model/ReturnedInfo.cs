using System;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    /// <summary>
    /// Used to control what information is returned from a status api Post call.
    /// </summary>
    [Flags]
    public enum ReturnedInfo
    {
        /// <summary>
        /// Return basic status information
        /// </summary>
        BasicInfo = 1 << 0,
        /// <summary>
        /// Return extended information
        /// </summary>
        ExtendedInfo = 1 << 1,
        /// <summary>
        /// Return times and statistics
        /// </summary>
        TimesAndStats = 1 << 2,
        /// <summary>
        /// Return scheduling information
        /// </summary>
        Scheduling = 1 << 3,
        /// <summary>
        /// Return enabled features
        /// </summary>
        EnabledFeatures = 1 << 4,
        /// <summary>
        /// Return system analyzer information
        /// </summary>
        SystemAnalyzer = 1 << 5,
        /// <summary>
        /// Return OS and version number
        /// </summary>
        OSAndVersions = 1 << 6,
    }
}
