using System;

namespace TalleRex.Providers.Web
{
    /// <summary>A WebDAV access rule of a folder; named by IEnterpriseStorage.</summary>
    [Serializable]
    public class WebDavFolderRule
    {
    }
}
