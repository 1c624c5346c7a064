/*
 * Maps the product's Web.config section onto typed elements for security, server endpoints, portal
 * providers, debugging and the enterprise server. Each property reads and writes the
 * ConfigurationElement indexer by attribute name. A generic section class ties the elements
 * together so a derived configuration can substitute its own element subclasses, and interface
 * members expose them as the base types. Settings gives static access through one shared section
 * instance. Check validates the values and throws NotSupportedException when the enterprise server
 * has no crypto key or when a URL has the wrong scheme.
 */
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Extensions;
using System;
using System.Configuration;

namespace TalleRex.Core
{
    #region TalleRexSection sub-elements

    /// <summary>
    /// The ConfigurationElement indexer returns a property's declared DefaultValue when the
    /// attribute is absent. The fallback after ?? in these getters therefore applies only when the
    /// stored value itself is null.
    /// </summary>
    public class SecurityElement : ConfigurationElement
    {

        [ConfigurationProperty("RequireSSL", IsRequired = false, DefaultValue = false)]
        public bool RequireSSL
        {
            get { return (bool?)this["RequireSSL"] ?? true; }
            set { this["RequireSSL"] = value; }
        }

        [ConfigurationProperty("RequireSSLOnLAN", IsRequired = false, DefaultValue = false)]
        public bool RequireSSLOnLAN
        {
            get { return (bool?)this["RequireSSLOnLAN"] ?? true; }
            set { this["RequireSSLOnLAN"] = value; }
        }

        [ConfigurationProperty("UpdateRequiresSSL", IsRequired = false, DefaultValue = true)]
        public bool UpdateRequiresSSL
        {
            get { return (bool?)this["UpdateRequiresSSL"] ?? true; }
            set { this["UpdateRequiresSSL"] = value; }
        }

        [ConfigurationProperty("RequireEncryption", IsRequired = false, DefaultValue = false)]
        public bool RequireEncryption
        {
            get { return (bool?)this["RequireEncryption"] ?? true; }
            set { this["RequireEncryption"] = value; }
        }

        [ConfigurationProperty("RequireEncryptionOnLAN", IsRequired = false, DefaultValue = false)]
        public bool RequireEncryptionOnLAN
        {
            get { return (bool?)this["RequireEncryptionOnLAN"] ?? true; }
            set { this["RequireEncryptionOnLAN"] = value; }
        }

        /// <summary>
        /// Not backed by any configuration attribute, so it reads true whatever the file contains.
        /// </summary>
        public bool RequireAuthorization { get { return true; } }

        [ConfigurationProperty("HttpsCertificate", IsRequired = false, DefaultValue = null)]
        public string HttpsCertificate
        {
            // A null value, or one that is not a string, reads as an empty string rather than
            // null.
            get { return this["HttpsCertificate"] as string ?? ""; }
            set { this["HttpsCertificate"] = value; }
        }

        [ConfigurationProperty("TcpCertificate", IsRequired = false, DefaultValue = null)]
        public string TcpCertificate
        {
            get { return this["TcpCertificate"] as string ?? ""; }
            set { this["TcpCertificate"] = value; }
        }

        [ConfigurationProperty("AllowUnsafeCertificates", IsRequired = false, DefaultValue = false)]
        public bool AllowUnsafeCertificates
        {
            get { return (bool?)this["AllowUnsafeCertificates"] ?? false; }
            set { this["AllowUnsafeCertificates"] = value; }
        }

        [ConfigurationProperty("EncryptionEnabled", DefaultValue = true, IsRequired = false)]
        public bool EncryptionEnabled
        {
            get { return (bool?)this["EncryptionEnabled"] ?? true; }
            set { this["EncryptionEnabled"] = value; }
        }

        [ConfigurationProperty("CryptoKey", DefaultValue = "1234567890", IsRequired = false)]
        public string CryptoKey
        {
            get { return (string)this["CryptoKey"] ?? "1234567890"; }
            set { this["CryptoKey"] = value; }
        }

        [ConfigurationProperty("AltCryptoKey", DefaultValue = "CryptoKey", IsRequired = false)]
        public string AltCryptoKey
        {
            get { return (string)this["AltCryptoKey"] ?? "CrpytoKey"; }
            set { this["AltCryptoKey"] = value; }
        }

        /// <summary>
        /// Has no fallback, so a null stored value is returned as null, unlike the certificate
        /// strings, which read as empty.
        /// </summary>
        [ConfigurationProperty("Password", IsRequired = false, DefaultValue = "")]
        public string Password
        {
            get { return (string)this["Password"]; }
            set { this["Password"] = value; }
        }

        [ConfigurationProperty("DefaultSessionTimeout", IsRequired = false, DefaultValue = null)]
        public TimeSpan DefaultSessionTimeout
        {
            // Falls back to 20.Minutes() whenever the stored value is null.
            get { return (TimeSpan?)this["DefaultSessionTimeout"] ?? 20.Minutes(); }
            set { this["DefaultSessionTimeout"] = value; }
        }
    }


    /// <summary>
    /// Endpoint URLs, data settings and bindings for the hosting server. The URL setters accept any
    /// string; the scheme prefixes are enforced only by the section's Check.
    /// </summary>
    public class ServerElement : ConfigurationElement
    {
        [ConfigurationProperty("HttpUrl", IsRequired = false, DefaultValue = null)]
        public string HttpUrl
        {
            get { return (string)this["HttpUrl"]; }
            set { this["HttpUrl"] = value; }
        }

        [ConfigurationProperty("HttpsUrl", IsRequired = false, DefaultValue = null)]
        public string HttpsUrl
        {
            get { return (string)this["HttpsUrl"]; }
            set { this["HttpsUrl"] = value; }
        }

        [ConfigurationProperty("NetTcpUrl", IsRequired = false, DefaultValue = null)]
        public string NetTcpUrl
        {
            get { return (string)this["NetTcpUrl"]; }
            set { this["NetTcpUrl"] = value; }
        }

        [ConfigurationProperty("NetPipeUrl", IsRequired = false, DefaultValue = null)]
        public string NetPipeUrl
        {
            get { return (string)this["NetPipeUrl"]; }
            set { this["NetPipeUrl"] = value; }
        }

        [ConfigurationProperty("WebApplicationsPath", DefaultValue = "~/WebApplications", IsRequired = false)]
        public string WebApplicationsPath
        {
            // A null stored value falls back to the same path as the declared default.
            get { return (string)this["WebApplicationsPath"] ?? "~/WebApplications"; }
            set { this["WebApplicationsPath"] = value; }
        }

        [ConfigurationProperty("DataProvider", DefaultValue = null, IsRequired = false)]
        public string DataProvider
        {
            get { return (string)this["DataProvider"]; }
            set { this["DataProvider"] = value; }
        }

        [ConfigurationProperty("ConnectionString", IsRequired = false, DefaultValue = "")]
        public string ConnectionString
        {
            get { return this["ConnectionString"] as string ?? ""; }
            set { this["ConnectionString"] = value; }
        }

        [ConfigurationProperty("AltConnectionString", DefaultValue = "ConnectionString", IsRequired = false)]
        public string AltConnectionString
        {
            get { return (string)this["AltConnectionString"] ?? "ConnectionString"; }
            set { this["AltConnectionString"] = value; }
        }

        [ConfigurationProperty("DisabledBindings", DefaultValue = Bindings.None, IsRequired = false)]
        public Bindings DisabledBindings
        {
            // DisabledBindings and AvailableBindings both default to Bindings.None, and a null
            // stored value also reads as None.
            get { return (Bindings?)this["DisabledBindings"] ?? Bindings.None; }
            set { this["DisabledBindings"] = value; }
        }

        [ConfigurationProperty("AvailableBindings", DefaultValue = Bindings.None, IsRequired = false)]
        public Bindings AvailableBindings
        {
            get { return (Bindings?)this["AvailableBindings"] ?? Bindings.None; }
            set { this["AvailableBindings"] = value; }
        }

        [ConfigurationProperty("BindingPriority", DefaultValue = null, IsRequired = false)]
        public string BindingPriority
        {
            // Returned as stored with no parsing, and null when the attribute is absent.
            get { return (string)this["BindingPriority"]; }
            set { this["BindingPriority"] = value; }
        }

        [ConfigurationProperty("PublicBindingPriority", DefaultValue = null, IsRequired = false)]
        public string PublicBindingPriority
        {
            get { return (string)this["PublicBindingPriority"]; }
            set { this["PublicBindingPriority"] = value; }
        }

        [ConfigurationProperty("KeepServerAlive", DefaultValue = null, IsRequired = false)]
        public TimeSpan KeepServerAlive
        {
            // A null stored value reads as TimeSpan.MaxValue. Adding that to any DateTime throws
            // ArgumentOutOfRangeException, so callers must compare against it rather than add it.
            get { return (TimeSpan?)this["KeepServerAlive"] ?? TimeSpan.MaxValue; }
            set { this["KeepServerAlive"] = value; }
        }

        public bool HasAnyUrl => !string.IsNullOrEmpty(HttpUrl) || !string.IsNullOrEmpty(HttpsUrl) || !string.IsNullOrEmpty(NetTcpUrl) || !string.IsNullOrEmpty(NetPipeUrl);
        public bool HasHttpUrl => !string.IsNullOrEmpty(HttpUrl);
        public bool HasHttpsUrl => !string.IsNullOrEmpty(HttpsUrl);
        public bool HasNetTcpUrl => !string.IsNullOrEmpty(NetTcpUrl);
        public bool HasNetPipeUrl => !string.IsNullOrEmpty(NetPipeUrl);
    }

    /// <summary>
    /// Provider types are stored as type names and converted to and from Type by
    /// System.Configuration's TypeNameConverter.
    /// </summary>
    public class PortalElement : ConfigurationElement
    {
        [System.ComponentModel.TypeConverter(typeof(TypeNameConverter))]
        [ConfigurationProperty("ThemeProvider", DefaultValue = null, IsRequired = false)]
        public Type ThemeProvider
        {
            // With nothing configured, a portal server resolves a default provider by its
            // assembly-qualified name, and any other server gets null. Type.GetType returns null
            // rather than throwing when that type is not found.
            get { return this["ThemeProvider"] as Type ?? (!TalleRex.CoreBase.OS.Server.IsPortal ? null : Type.GetType("TalleRex.Portal.WebPortalThemeProvider, TalleRex.Portal.Modules")); }
            set { this["ThemeProvider"] = value; }
        }

        [System.ComponentModel.TypeConverter(typeof(TypeNameConverter))]
        [ConfigurationProperty("PageTitleProvider", DefaultValue = null, IsRequired = false)]
        public Type PageTitleProvider
        {
            // Same resolution as ThemeProvider, applied to the page-title provider type.
            get { return this["PageTitleProvider"] as Type ?? (!TalleRex.CoreBase.OS.Server.IsPortal ? null : Type.GetType("TalleRex.Portal.WebPortalPageTitleProvider, TalleRex.Portal.Modules")); }
            set { this["PageTitleProvider"] = value; }
        }
    }

    public class DebugElement : ConfigurationElement
    {
        [ConfigurationProperty("SoapLogging", IsRequired = false, DefaultValue = null)]
        public string SoapLogging
        {
            get { return (string)this["SoapLogging"]; }
            set { this["SoapLogging"] = value; }
        }

        [ConfigurationProperty("WebMethodLogging", IsRequired = false, DefaultValue = false)]
        public bool WebMethodLogging
        {
            get { return (bool?)this["WebMethodLogging"] ?? false; }
            set { this["WebMethodLogging"] = value; }
        }
    }

    public class EnterpriseServerElement : ConfigurationElement
    {
        [ConfigurationProperty("ServerRequestTimeout", DefaultValue = 300, IsRequired = false)]
        public int ServerRequestTimeout
        {
            // 300 is both the declared default and the fallback for a null value.
            get { return (int?)this["ServerRequestTimeout"] ?? 300; }
            set { this["ServerRequestTimeout"] = value; }
        }

        [ConfigurationProperty("AgentChocoPackage", IsRequired = false)]
        public string AgentChocoPackage
        {
            // A null value reads as an empty string, so callers see either the configured package
            // name or "".
            get { return (string)(this["AgentChocoPackage"]) ?? ""; }
            set { this["AgentChocoPackage"] = value; }
        }
    }

    #endregion

    #region TalleRexSection

    /// <summary>
    /// Generic over each element type so a derived configuration can plug in a subclass of any
    /// element. Each type parameter is constrained to the base element it replaces, which lets the
    /// explicit ITalleRexSection members below return the same objects as base types without casts.
    /// </summary>
    public class TalleRexSection<ProbingT, SecurityT, ServerT, EnterpriseServerT, DebugT, DocT, PortalT> : ConfigurationSection, ITalleRexSection
        where ProbingT : ProbingElement
        where SecurityT : SecurityElement
        where ServerT : ServerElement
        where EnterpriseServerT : EnterpriseServerElement
        where DebugT : DebugElement
        where DocT : XmlCommentsConfig
        where PortalT : PortalElement
    {
        [ConfigurationProperty("Probing")]
        public virtual ProbingT Probing
        {
            get { return (ProbingT)this["Probing"]; }
            set { this["Probing"] = value; }
        }

        [ConfigurationProperty("Security")]
        public virtual SecurityT Security
        {
            get { return (SecurityT)this["Security"]; }
            set { this["Security"] = value; }
        }

        [ConfigurationProperty("Debug")]
        public virtual DebugT Debug
        {
            get { return (DebugT)this["Debug"]; }
            set { this["Debug"] = value; }
        }

        [ConfigurationProperty("Server")]
        public virtual ServerT Server
        {
            get { return (ServerT)this["Server"]; }
            set { this["Server"] = value; }
        }

        [ConfigurationProperty("EnterpriseServer")]
        public virtual EnterpriseServerT EnterpriseServer
        {
            get { return (EnterpriseServerT)this["EnterpriseServer"]; }
            set { this["EnterpriseServer"] = value; }
        }

        [ConfigurationProperty("Portal")]
        public virtual PortalT Portal
        {
            get { return (PortalT)this["Portal"]; }
            set { this["Portal"] = value; }
        }

        [ConfigurationProperty("Documentation")]
        public virtual DocT Documentation
        {
            get { return (DocT)this["Documentation"]; }
            set { this["Documentation"] = value; }
        }

        /// <summary>
        /// These hand out the same element instances typed as their bases, so code that knows only
        /// ITalleRexSection still reaches any substituted subclass.
        /// </summary>
        ProbingElement ITalleRexSection.Probing => Probing;
        SecurityElement ITalleRexSection.Security => Security;
        DebugElement ITalleRexSection.Debug => Debug;
        ServerElement ITalleRexSection.Server => Server;
        EnterpriseServerElement ITalleRexSection.EnterpriseServer => EnterpriseServer;
        PortalElement ITalleRexSection.Portal => Portal;
        XmlCommentsConfig ITalleRexSection.Documentation => Documentation;

        public override void Check() {
            // The crypto key is required only on an enterprise server. CryptoKey's fallback covers
            // only null, so an explicitly empty attribute arrives here as empty and throws.
            if (TalleRex.CoreBase.OS.Server.IsEnterpriseServer && String.IsNullOrEmpty(Security.CryptoKey))
                throw new NotSupportedException("You must set a crypto key in the TalleRex.Security section in the Web.config file.");

            if (Server.HasHttpUrl && !Server.HttpUrl.StartsWith("http://"))
                throw new NotSupportedException("You must specify a http url in the Server.HttpUrl setting in the Web.config file.");

            if (Server.HasHttpsUrl && !Server.HttpsUrl.StartsWith("https://"))
                throw new NotSupportedException("You must specify a https url in the Server.HttpsUrl setting in the Web.config file.");

            if (Server.HasNetTcpUrl && !Server.NetTcpUrl.StartsWith("net.tcp://"))
                throw new NotSupportedException("You must specify a net.tcp url in the Server.NetTcpUrl setting in the Web.config file.");

            if (Server.HasNetPipeUrl && !Server.NetPipeUrl.StartsWith("net.pipe://"))
                throw new NotSupportedException("You must specify a net.pipe url in the Server.NetPipeUrl setting in the Web.config file.");
        }
    }

    /// <summary>
    /// Fixes Probing and Documentation to their base element types and leaves the other five type
    /// parameters open.
    /// </summary>
    public class TalleRexSection<SecurityT, ServerT, EnterpriseServerT, DebugT, PortalT> : TalleRexSection<ProbingElement, SecurityT, ServerT, EnterpriseServerT, DebugT, XmlCommentsConfig, PortalT>
        where SecurityT : SecurityElement
        where ServerT : ServerElement
        where EnterpriseServerT : EnterpriseServerElement
        where DebugT : DebugElement
        where PortalT : PortalElement
    {
    }

    /// <summary>
    /// Closes every type parameter over the base elements; this is the section type that Settings
    /// holds.
    /// </summary>
    public class TalleRexSection : TalleRexSection<SecurityElement, ServerElement, EnterpriseServerElement, DebugElement, PortalElement>
    {
    }

    #endregion

    #region Settings

    /// <summary>
    ///     This class provides a static wrapper around the item contained in the Web.Config
    ///     TalleRexSection.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// A public mutable static field. Every accessor below reads through it on each call, so
        /// assigning a different section redirects all of them at once.
        /// </summary>
        public static TalleRexSection Current = new TalleRexSection();

        public static ServerElement Server => Current.Server;
        public static EnterpriseServerElement EnterpriseServer => Current.EnterpriseServer;
        public static DebugElement Debug => Current.Debug;
        public static SecurityElement Security => Current.Security;
        public static XmlCommentsConfig Documentation => Current.Documentation;
        public static ProbingElement Probing => Current.Probing;
        public static PortalElement Portal => Current.Portal;

        /// <summary>
        /// Saves whichever section instance Current holds at the time of the call.
        /// </summary>
        public static void Save() {
            Current.Save();
        }
    }

    #endregion
}
