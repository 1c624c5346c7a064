using System;

namespace TalleRex.Providers.Base.ResultObjects
{
    /// <summary>
    /// A web site's WordPress install as the Wordpress report lists it: its owner and site, versions, where it
    /// runs and its database, and its plugins.
    /// </summary>
    [Serializable]
    public class WordpressInfo
    {
        public string UserName { get; set; }
        public string SiteName { get; set; }
        public string Version { get; set; }
        public string LatestVersion { get; set; }
        public string PhpVersion { get; set; }
        public string WebServerName { get; set; }
        public string DbServerName { get; set; }
        public string DbName { get; set; }
        public WordpressPlugin[] Plugins { get; set; }
    }

    /// <summary>A WordPress plugin; Update is "Available" when a newer version can be installed.</summary>
    [Serializable]
    public class WordpressPlugin
    {
        public string Name { get; set; }
        public string Status { get; set; }
        public string Update { get; set; }
        public string Version { get; set; }
    }
}
