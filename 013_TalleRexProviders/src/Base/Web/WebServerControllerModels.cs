// Models the enterprise server's web server controller (015 IWebServerController) takes and returns, declared by no
// folder; 021's esWebServers client and 023's esWebServersController hand them through. No line of the first commit
// reads a member of their own yet, so they carry none; SharedSSLFolder is a service item of a space like the web site.
using System;

namespace TalleRex.Providers.Base.Web
{
    [Serializable]
    public class SharedSSLFolder : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
    }

    [Serializable]
    public class WebSiteAddSettings
    {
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
