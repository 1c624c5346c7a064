// What a server says of itself (ServerConnectionInfo, the base of TalleRex.Core.Web's ServerConnectionInfoInstance), the cache that
// ServerConnectionInfos fronts, the probes that RemoteServer implements (IRemoteServerUtils) and the health answer
// (ServerHealth), as TalleRex.Core.Web's instance, wrapper, RemoteServer, ServerHealthInstance and ServiceProxy read them.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TalleRex.Providers;

namespace TalleRex.Core
{
    /// <summary>A version that travels as text ("2.3.0.0") and converts to and from System.Version.</summary>
    [Serializable]
    [Newtonsoft.Json.JsonConverter(typeof(SerializableVersionConverter))]
    public class SerializableVersion
    {
        public SerializableVersion() : this(new Version(0, 0)) { }

        public SerializableVersion(Version version)
        {
            Value = version?.ToString() ?? "0.0";
        }

        /// <summary>The version as text, the form it is stored and sent in.</summary>
        public string Value { get; set; }

        Version Parsed => Version.TryParse(Value, out var v) ? v : new Version(0, 0);

        [Newtonsoft.Json.JsonIgnore] public int Major => Parsed.Major;
        [Newtonsoft.Json.JsonIgnore] public int Minor => Parsed.Minor;

        public static implicit operator SerializableVersion(Version version) => version == null ? null : new SerializableVersion(version);
        public static implicit operator Version(SerializableVersion version) => version?.Parsed;

        public override string ToString() => Parsed.ToString();
    }

    /// <summary>Writes a SerializableVersion as its text, the form the enterprise server's client reads.</summary>
    public class SerializableVersionConverter : Newtonsoft.Json.JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(SerializableVersion);

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            return reader.Value == null ? null : new SerializableVersion { Value = reader.Value.ToString() };
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            writer.WriteValue(((SerializableVersion)value).Value);
        }
    }

    /// <summary>
    /// The health of a server as one check found it; ServerHealthInstance (TalleRex.Core.Web) does the checking.
    /// </summary>
    public class ServerHealth
    {
        public string Url { get; set; }
        public ServerTypes Type { get; set; }
        public bool IsResponding { get; set; }
        public System.Net.HttpStatusCode HttpErrorStatusCode { get; set; }
        public bool IsOnline { get; set; }
        public TalleRex.Core.Web.ServerConnectionInfoInstance Info { get; set; }
        public Bindings BindingsNotWorking { get; set; }
        public Bindings WebBindingsNotWorking { get; set; }
        public bool AspNet { get; set; }
        public bool WCF { get; set; }
        public bool WebApi { get; set; }
        public bool WSE3 { get; set; }
        public bool CustomEncryption { get; set; }
        public bool ClientApi { get; set; }
        public bool Swashbuckle { get; set; }
        public bool InfoPage { get; set; }
        public bool RootRedirection { get; set; }
        public bool SecureCertificates { get; set; }

        /// <summary>Checks the server at <see cref="Url"/>; the base class knows no way to, so it answers as it is.</summary>
        public virtual ServerHealth Check()
        {
            return this;
        }

        /// <summary>Checks the server at a url.</summary>
        public static ServerHealth Check(string url)
        {
            return new TalleRex.Core.Web.ServerHealthInstance(url).Check();
        }
    }
}

namespace TalleRex.Core.Web
{
    [AutoDataContract]
    public class ServerConnectionInfo
    {
        public virtual string Url { get; set; }
        public virtual string HttpUrl { get; set; }
        public virtual string HttpsUrl { get; set; }
        public virtual string NetTcpUrl { get; set; }
        public virtual string NetPipeUrl { get; set; }
        public virtual SerializableVersion HttpVersion { get; set; }
        public virtual SerializableVersion Version { get; set; }
        public virtual Platforms Platform { get; set; }
        public virtual Runtimes CLR { get; set; }
        public virtual string CLRName { get; set; }
        public virtual SerializableVersion CLRVersion { get; set; }
        public virtual string OSName { get; set; }
        public virtual string ServerName { get; set; }
        public virtual ServerTypes ServerType { get; set; }
        public virtual string PublicKey { get; set; }
        public virtual Bindings AvailableBindings { get; set; }
        public virtual bool ValidCertificate { get; set; }
        public virtual string TraceRoute { get; set; }
        public virtual bool RequireEncryption { get; set; }
        public virtual string Hash { get; set; }

        public bool HasHttp => !string.IsNullOrEmpty(HttpUrl);
        public bool HasHttps => !string.IsNullOrEmpty(HttpsUrl);
        public bool HasNetTcp => !string.IsNullOrEmpty(NetTcpUrl);
        public bool HasNetPipe => !string.IsNullOrEmpty(NetPipeUrl);
    }

    public partial class ServerConnectionInfoInstance
    {
        public ServerConnectionInfoInstance()
        {
            // The stream that Clone and Hash write the record to.
            M = new MemoryStream();
        }
    }

    /// <summary>The probes of a remote server by url (RemoteServer).</summary>
    public interface IRemoteServerUtils
    {
        ServerConnectionInfo GetInfo(string url);
        bool IsOnline(string url);
        bool IsWorking(string url);
        TraceRouteResult TraceRoute(string url);
        string Echo(string url, string message);
        string SecureEcho(string url, string message);
        bool IsEchoWorking(string url);
        bool IsSecureEchoWorking(string url);
        void Start(string url);
        ServerHealth GetHealth(string url);
    }

    /// <summary>
    /// The servers this one knows, by url: each full record under its own url and, through wrappers, under its other
    /// urls; keyed records ("cache://hash") hold a symmetric key only.
    /// </summary>
    public class ServerConnectionInfoCache : System.Collections.ObjectModel.KeyedCollection<string, ServerConnectionInfoInstance>
    {
        const string KeyCacheID = ServerConnectionInfoInstance.KeyCacheID;

        /// <summary>The cache lives in memory only; a file left by an earlier run is deleted on load.</summary>
        public bool USE_FILE_CACHE = false;

        bool loaded;

        protected override string GetKeyForItem(ServerConnectionInfoInstance item) => item.Url;

        public string CacheFile => Paths.Map("~/App_Data/" + GetType().Name + ".data");

        /// <summary>A url not yet known is asked for its info (a cache url only gets a local record).</summary>
        public new ServerConnectionInfoInstance this[string url]
        {
            get
            {
                if (string.IsNullOrEmpty(url))
                    throw new ArgumentNullException(nameof(url));
                url = url.StartsWith(KeyCacheID) ? url : Paths.BaseUrl(url);
                if (!Contains(url))
                {
                    var info = new ServerConnectionInfoInstance(url);
                    Add(info);
                    if (!url.StartsWith(KeyCacheID))
                    {
                        ServerConnectionInfoInstance remote;
                        try
                        {
                            remote = RemoteServer.GetInfo(url);
                        }
                        finally
                        {
                            // A server that could not be asked leaves no record behind.
                            Remove(info);
                        }
                        if (remote == null)
                            throw new System.Net.WebException("Unable to get connection info for server " + url + ".");
                        remote.Url = url;
                        Add(remote);
                        Do.Later(() => remote.UpdateNetInfo());
                    }
                    Save();
                }
                return Contains(url) ? base[url] : null;
            }
        }

        public void AddAlternativeUrl(ServerConnectionInfoInstance info, string alternativeUrl)
        {
            if (string.IsNullOrEmpty(alternativeUrl))
                return;
            if (info is ServerConnectionInfoWrapper)
                info = info.Original;
            Add(new ServerConnectionInfoWrapper(info, alternativeUrl));
        }

        /// <summary>Adds a record and, for a full one, wrappers under its other urls.</summary>
        public new void Add(ServerConnectionInfoInstance info)
        {
            if (info == null || Contains(info.Url))
                return;
            base.Add(info);
            if (info is ServerConnectionInfoWrapper || info.IsCachedKey)
                return;
            foreach (var url in new[] { info.HttpUrl, info.HttpsUrl, info.NetTcpUrl, info.NetPipeUrl })
                if (!string.IsNullOrEmpty(url) && url != info.Url)
                    AddAlternativeUrl(info, url);
        }

        public void Remove(string url)
        {
            if (!string.IsNullOrEmpty(url) && Contains(url))
                Remove(base[url]);
        }

        /// <summary>A record leaves with its wrappers; a wrapper takes its record along.</summary>
        public new void Remove(ServerConnectionInfoInstance info)
        {
            if (!Contains(info.Url))
                return;
            base.Remove(info.Url);
            if (info is ServerConnectionInfoWrapper)
                Remove(info.Original);
            else if (!info.IsCachedKey)
                foreach (var url in new[] { info.HttpUrl, info.HttpsUrl, info.NetTcpUrl, info.NetPipeUrl })
                    if (url != info.Url)
                        Remove(url);
        }

        public void Update(ServerConnectionInfoInstance info)
        {
            if (info is ServerConnectionInfoWrapper)
                info = info.Original;
            Remove(info);
            Add(info);
            Save();
        }

        /// <summary>
        /// Takes a server's fresh info only when it offers SSL with a valid certificate, or SSL on the LAN where the
        /// settings do not require it there.
        /// </summary>
        public bool Refresh(string url)
        {
            var info = RemoteServer.GetInfo(url);
            if (info == null)
                return false;
            url = Paths.BaseUrl(url);
            var hasSSL = (info.AvailableBindings & Bindings.AllSsl) != 0;
            var isLAN = Services.IsHostOnLAN(new Uri(url).Host);
            if (!hasSSL || !info.ValidCertificate && (Services.RequireSSLOnLAN || !isLAN))
                return false;
            info.Url = url;
            Update(info);
            return true;
        }

        /// <summary>Force empties the cache; otherwise each known server is asked again over its best transport.</summary>
        public void Reset(bool force = false)
        {
            if (force)
            {
                Clear();
                Save();
                return;
            }
            foreach (var info in this.Where(i => !i.IsCachedKey && !(i is ServerConnectionInfoWrapper)).ToArray())
                if (info.HasHttps) Refresh(info.HttpsUrl);
                else if (info.HasNetTcp) Refresh(info.NetTcpUrl);
                else if (info.HasNetPipe) Refresh(info.NetPipeUrl);
                else if (info.HasHttp) Refresh(info.HttpUrl);
        }

        public void Flush()
        {
            if (this.Any(server => server.Dirty))
                Save();
        }

        public void Forget(ServerConnectionInfoInstance info)
        {
            Remove(info);
            Save();
        }

        public void Forget(string url)
        {
            if (Contains(url))
            {
                Remove(base[url]);
                Save();
            }
        }

        public ServerConnectionInfoInstance OfKey(string symmetricKeyHash) => this[KeyCacheID + symmetricKeyHash];

        public void Load()
        {
            try
            {
                Clear();
                if (!File.Exists(CacheFile))
                    return;
                if (!USE_FILE_CACHE)
                {
                    File.Delete(CacheFile);
                    return;
                }
                using (var r = new BinaryReader(File.OpenRead(CacheFile)))
                {
                    if (r.ReadString() != Server.ShortVersion)
                        throw new InvalidDataException();
                    while (r.BaseStream.Position < r.BaseStream.Length)
                        Add(ServerConnectionInfoInstance.Load(r));
                }
                loaded = true;
            }
            catch
            {
                Clear();
                Save();
            }
        }

        public void Save()
        {
            if (!USE_FILE_CACHE)
                return;
            var items = this.ToArray();
            Do.Later(() =>
            {
                try
                {
                    if (!File.Exists(CacheFile) && loaded)
                        Clear();
                    Directory.CreateDirectory(Path.GetDirectoryName(CacheFile));
                    using (var w = new BinaryWriter(File.Create(CacheFile)))
                    {
                        w.Write(Server.ShortVersion);
                        foreach (var info in items)
                            info.Save(w);
                    }
                }
                catch (Exception e)
                {
                    Log.WriteError("Can't save cache file to " + CacheFile + " path.", e);
                }
            });
        }

        /// <summary>This server as it answers GetServerInfo, at the url the current request came in by.</summary>
        public virtual ServerConnectionInfoInstance LocalServer => LocalServerCore(Services.BaseUrl);

        public virtual ServerConnectionInfoInstance LocalServerCore(string baseUrl)
        {
            var url = Paths.BaseUrl(baseUrl);
            var host = new Uri(url).Host;
            Func<string, string> onHost = u => u?.Replace("0.0.0.0", host).Replace("*", host);
            var framework = RuntimeInformation.FrameworkDescription;
            return new ServerConnectionInfoInstance
            {
                Url = url,
                HttpUrl = onHost(Services.HttpUrl) ?? (url.StartsWith("http:") ? url : null),
                HttpsUrl = onHost(Services.HttpsUrl) ?? (url.StartsWith("https:") ? url : null),
                NetTcpUrl = onHost(Services.NetTcpUrl),
                NetPipeUrl = onHost(Services.NetPipeUrl),
                HttpVersion = new Version(1, 1),
                Version = typeof(ServerConnectionInfoCache).Assembly.GetName().Version,
                Platform = Runtime.IsWindows ? Platforms.Windows
                    : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? Platforms.Mac : Platforms.Unix,
                CLR = Runtime.IsMono ? Runtimes.Mono : Runtime.IsNetFX ? Runtimes.NetFX : Runtimes.CoreCLR,
                CLRName = framework,
                CLRVersion = Environment.Version,
                OSName = RuntimeInformation.OSDescription,
                ServerName = Environment.MachineName,
                ServerType = Server.Type,
                RequireEncryption = Services.RequireEncryption,
                AvailableBindings = Services.AvailableBindings
            };
        }
    }
}
