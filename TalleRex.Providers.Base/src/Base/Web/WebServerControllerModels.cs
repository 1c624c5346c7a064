// Models the enterprise server's web server controller (TalleRex.EnterpriseServer.Code IWebServerController) takes and returns;
// TalleRex.EnterpriseServer.Client's esWebServers client and TalleRex.EnterpriseServer's esWebServersController hand them through. They carry the members that
// TalleRex.EnterpriseServer.Code's WebServerController reads; SharedSSLFolder is a service item of a space like the web site.
using System;

namespace TalleRex.Providers.Base.Web
{
    // A rule of the web policy's "UrlRewriteRules" JSON (CommonUrlRewriteForAllWebsitesTask hands them to the agent unread).
    [Serializable]
    public class UrlRewriteRule
    {
    }

    [Serializable]
    public class SharedSSLFolder : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
        // The folder of the space (relative to its home folder) that the shared SSL site's virtual directory serves.
        [Persistent]
        public string ContentPath { get; set; }
    }

    /// <summary>The arguments of the enterprise server's widest AddWebSite call, in one object.</summary>
    [Serializable]
    public class WebSiteAddSettings
    {
        public int PackageId { get; set; }
        public string HostName { get; set; }
        public int DomainId { get; set; }
        public int PackageAddressId { get; set; }
        public bool AddInstantAlias { get; set; }
        public bool IgnoreGlobalDNSRecords { get; set; }
        public System.Collections.Generic.List<TalleRex.Providers.Base.DNS.DnsRecord> WebsiteDnsRecords { get; set; }
    }

    [Serializable]
    public class WebSiteHSTSSetting
    {
    }

    [Serializable]
    public class WordpressInstallSettings
    {
    }

    [Serializable]
    public class WebIpSecurityAddress
    {
    }

    [Serializable]
    public class IpSecureFolder
    {
    }

    [Serializable]
    public class PhpVersion
    {
    }

    [Serializable]
    public class PortalLetsEncryptInstallStatus
    {
    }
}

namespace TalleRex.Providers.Base.ResultObjects
{
    /// <summary>A result carrying text lines (the Let's Encrypt install and renew calls).</summary>
    [Serializable]
    public class StringArrayResultObject : ValueResultObject<string[]>
    {
    }

    [Serializable]
    public class WordpressUpdatePluginResult
    {
    }
}
