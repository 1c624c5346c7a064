using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Common;

// The data that the server agent's "WebServer" service (TalleRex.Providers.WebServices) and its controller (TalleRex.Server) pass
// between the enterprise server (TalleRex.CoreEsToServerProxy's WebServer proxy) and the web server provider; the classes carry no members.
namespace TalleRex.Providers.Web
{
    [Serializable]
    public class WebVirtualDirectory
    {
        public string Name { get; set; }
        public string ContentPath { get; set; }
        public TalleRex.Providers.Base.Web.UrlRewriteRule[] UrlRewriteRules { get; set; }
    }

    [Serializable]
    public class WebFolder
    {
    }

    [Serializable]
    public class WebUser
    {
    }

    [Serializable]
    public class WebGroup
    {
    }

    [Serializable]
    public class HtaccessFolder
    {
    }

    [Serializable]
    public class HtaccessUser
    {
    }

    [Serializable]
    public class HeliconApeStatus
    {
    }

    [Serializable]
    public class ClamAVSettings
    {

        /// <summary>
        /// The port is kept as a string, so no numeric range check happens here.
        /// </summary>
        public string ServerAddress { get; set; }

        public string ServerPort { get; set; }

        public string DBMirror { get; set; }

        public string DatabaseCustomURLs { get; set; }

        /// <summary>
        /// A single string. Any list format is decided by whatever reads it.
        /// </summary>
        public string ExcludePaths { get; set; }

        public string Path { get; set; }

        public bool Enabled { get; set; }
    }
}

namespace TalleRex.Providers
{
    [Serializable]
    public class ServerBinding
    {
        public string IP { get; set; }
        public string Port { get; set; }
        public string Host { get; set; }
    }
}

namespace TalleRex.Providers.ResultObjects
{
    [DataContract]
    [Serializable]
    public class GalleryApplicationsResult : ResultObject
    {
    }

    [DataContract]
    [Serializable]
    public class GalleryApplicationResult : ResultObject
    {
    }

    [DataContract]
    [Serializable]
    public class GalleryCategoriesResult : ResultObject
    {
    }

    [DataContract]
    [Serializable]
    public class GalleryLanguagesResult : ResultObject
    {
    }

    [DataContract]
    [Serializable]
    public class DeploymentParametersResult : ResultObject
    {
    }

    [DataContract]
    [Serializable]
    public class LetsEncryptResult : ResultObject
    {
    }
}

namespace TalleRex.Providers.WebAppGallery
{
    /// <summary>
    /// Members carry implicit values from zero upward, so inserting or reordering a member shifts
    /// every later stored or serialized value.
    /// </summary>
    public enum GalleryWebAppStatus
    {
        NotDownloaded,
        Downloaded,
        Downloading,
        UnauthorizedAccessException,
        Failed
    }

    [Serializable]
    public class DeploymentParameter
    {
    }
}
