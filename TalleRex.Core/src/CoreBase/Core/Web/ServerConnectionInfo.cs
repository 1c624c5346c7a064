/*
 * Keeps a record of how to reach each server and caches those records by URL. A record built from
 * a URL limits its bindings to that URL's protocol. Records serialize to a binary layout that
 * starts with a marker char: 0 for a full record, 1 for a wrapper that names another record by
 * URL. The keyed cache fetches remote info on the first lookup of an unknown URL. It also
 * registers a wrapper under each protocol URL of a full record, so any of those URLs resolves to
 * the same data. ServerConnectionInfos is a static front that loads one shared cache in its static
 * constructor and forwards every call to it.
 */
namespace TalleRex.CoreBase.Core.Web
{
    using System;
    using System.Linq;
    using TalleRex.Core.Common;
    using TalleRex.Core.Common.Extensions;
    using TalleRex.CoreBase.Files;
    using TalleRex.CoreBase.OS;
    using TalleRex.CoreBase.WebServices;
    using TalleRex.Extensions;

    public partial class ServerConnectionInfoInstance : ServerConnectionInfo
    {
        /// <summary>
        /// Prefix for key-cache entries, whose URL holds a symmetric key hash rather than a network
        /// address. Such entries get no alternative-URL wrappers, and Save skips them once their
        /// key has expired.
        /// </summary>
        public const string KeyCacheID = "cache://";

        public ServerConnectionInfoInstance(string url) : this()
        {
            Url = Paths.BaseUrl(url);
            AvailableBindings = Bindings.AllMono;

            // A key-cache entry keeps AllMono and only stores the hash; it sets none of the
            // protocol URLs.
            if (url.StartsWith(KeyCacheID))
                SymmetricKeyHash = url.Substring(KeyCacheID.Length);
            else if (Url.StartsWith("http:"))
            {
                AvailableBindings &= Bindings.AllHttp;

                HttpUrl = Url;
            }
            else if (Url.StartsWith("https:"))
            {
                AvailableBindings &= Bindings.AllHttps;

                HttpsUrl = Url;
            }
            else if (Url.StartsWith("net.tcp:"))
            {
                AvailableBindings &= Bindings.AllTcp;

                NetTcpUrl = Url;
            }
            else if (Url.StartsWith("net.pipe:"))
            {
                AvailableBindings &= Bindings.AllPipe;

                NetPipeUrl = Url;
            }
            else
                throw new NotSupportedException("Unsupported protocol in " + url + ".");
        }

        /// <summary>
        /// For a wrapper, this is the full record that every forwarded property reads and writes.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ServerConnectionInfoInstance Original { get; set; }
        /// <summary>
        /// Set by Update and GetTraceRoute, cleared by Save and Read; Flush only writes when some
        /// record has it set.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public virtual bool Dirty { get; set; }

        public bool HasSymmetricKey { get { return SymmetricKey != null; } }
        public bool IsCachedKey { get { return Url.StartsWith(KeyCacheID); } }

        /// <summary>
        /// Only this record's flag is tested, but the cache's Flush then saves the whole cache.
        /// </summary>
        public void Flush() { if (Dirty) ServerConnectionInfos.Flush(); }

        /// <summary>
        /// Re-registering through the cache removes and re-adds this record and its wrappers, then
        /// saves.
        /// </summary>
        public void Update() { Dirty = true; ServerConnectionInfos.Update(this); }
        public void Start() => RemoteServer.Start(Url);

        /// <summary>
        /// GetTraceRoute sets Dirty first, so the Flush that follows does write the new route.
        /// </summary>
        public virtual void UpdateNetInfo() { GetTraceRoute(); Flush(); }

        /// <summary>
        /// Deep copy by a round trip through the shared stream M: truncate, Save, rewind, Read into
        /// a new instance. Read's result is ignored, so if Save wrote nothing (an expired key-cache
        /// entry), the copy is a blank instance.
        /// </summary>
        public ServerConnectionInfoInstance Clone()
        {
            // W and R both wrap M and are shared by Clone and Hash, so calls to these two must not
            // overlap.
            M.SetLength(0);
            Save(W);
            M.Position = 0;
            var Info = new ServerConnectionInfoInstance();
            Info.Read(R);

            return Info;
        }

        public override string Hash
        {
            get
            {
                // A value computed or set less than ten seconds ago is returned as it is.
                if (lastHashTime > DateTime.Now - 10.Seconds())
                    return lastHash;

                // The copy blanks the URL, certificate flag, key material, dirty flag and trace
                // route, so only the fields that describe the server go into the serialized form.
                var Cache = Clone();
                Cache.Url = "";
                Cache.ValidCertificate = false;
                Cache.SymmetricKey = null;
                Cache.SymmetricIV = null;
                Cache.SymmetricKeyExpires = null;
                Cache.SymmetricKeyHash = null;
                Cache.Dirty = false;
                Cache.TraceRoute = null;

                M.SetLength(0);
                Cache.Save(W);
                M.Position = 0;

                // Stamping the time here restarts the ten-second window.
                lastHashTime = DateTime.Now;
                return lastHash;
            }
            // A value set here is returned by the getter for the next ten seconds.
            set
            {
                lastHash = value;
                lastHashTime = DateTime.Now;
            }
        }


        string lastHash;
        DateTime lastHashTime;

        /// <summary>
        /// M is the scratch buffer behind W and R, which are each created on first use.
        /// </summary>
        System.IO.MemoryStream M;
        System.IO.BinaryWriter W { get { return w ?? (w = new System.IO.BinaryWriter(M)); } } System.IO.BinaryWriter w;
        System.IO.BinaryReader R { get { return r ?? (r = new System.IO.BinaryReader(M)); } } System.IO.BinaryReader r;


        /// <summary>
        /// JsonIgnore keeps the key fields out of JSON, but the binary Save still writes them.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public virtual byte[] SymmetricKey { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public virtual byte[] SymmetricIV { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public virtual string SymmetricKeyHash { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public virtual DateTime? SymmetricKeyExpires { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public virtual DateTime LastHashCheck { get; set; }

        /// <summary>
        /// If the key has expired (for example, SymmetricKeyExpires is yesterday), the key, IV and
        /// hash are cleared on this instance itself. A key-cache entry then writes nothing at all,
        /// so it drops out of the cache file. The field order below must match Read exactly.
        /// </summary>
        public virtual void Save(System.IO.BinaryWriter w)
        {
            if (SymmetricKeyExpires != null && SymmetricKeyExpires < DateTime.Now)
            {
                SymmetricKey = SymmetricIV = null;
                SymmetricKeyHash = null;

                if (IsCachedKey)
                    return;
            }

            // Marker 0 tells Load and Read that a full record follows.
            w.Write((char)0);
            w.Write(Url ?? "");
            w.Write(HttpUrl ?? "");
            w.Write(HttpsUrl ?? "");
            w.Write(NetTcpUrl ?? "");
            w.Write(NetPipeUrl ?? "");
            // Falling back to "1.1" or "0.0" keeps Read's new Version(...) from receiving an empty
            // string.
            w.Write(HttpVersion?.ToString() ?? "1.1");
            w.Write(Version?.ToString() ?? "0.0");
            w.Write((ushort)Platform);
            w.Write((short)CLR);
            w.Write(CLRName ?? "");
            w.Write(CLRVersion?.ToString() ?? "0.0");
            w.Write(OSName ?? "");
            w.Write(ServerName ?? "");
            w.Write((ushort)ServerType);
            w.Write(PublicKey ?? "");
            w.Write((ushort)AvailableBindings);
            w.Write(ValidCertificate);
            w.Write(TraceRoute ?? "");
            w.Write(RequireEncryption);
            // An Int32 length prefix tells Read how many bytes to take; a length of 0 is read back
            // as null.
            w.Write(SymmetricKey == null ? 0 : SymmetricKey.Length);
            w.Write(SymmetricKey ?? new byte[0]);
            w.Write(SymmetricIV == null ? 0 : SymmetricIV.Length);
            w.Write(SymmetricIV ?? new byte[0]);
            w.Write(SymmetricKeyHash ?? "");
            // A null expiry is stored as DateTime.MaxValue, so after a Read it is MaxValue rather
            // than null and never passes the expiry test.
            w.Write((SymmetricKeyExpires ?? DateTime.MaxValue).ToBinary());

            Dirty = false;
        }

        /// <summary>
        /// Returns null without consuming anything if the next char is not marker 0. Otherwise it
        /// reads the fields in Save's order and returns this. Empty strings turn back into null for
        /// the URLs, PublicKey and SymmetricKeyHash, but CLRName, OSName, ServerName and TraceRoute
        /// stay "".
        /// </summary>
        public virtual ServerConnectionInfoInstance Read(System.IO.BinaryReader r)
        {
            if (r.PeekChar() != 0)
                return null;

            r.ReadChar();
            Url = r.ReadString(); if (Url.Length == 0) Url = null;
            HttpUrl = r.ReadString(); if (HttpUrl.Length == 0) HttpUrl = null;
            HttpsUrl = r.ReadString(); if (HttpsUrl.Length == 0) HttpsUrl = null;
            NetTcpUrl = r.ReadString(); if (NetTcpUrl.Length == 0) NetTcpUrl = null;
            NetPipeUrl = r.ReadString(); if (NetPipeUrl.Length == 0) NetPipeUrl = null;
            HttpVersion = new Version(r.ReadString());
            Version = new Version(r.ReadString());
            Platform = (TalleRex.Core.Common.OS.Platforms)r.ReadUInt16();
            CLR = (Runtimes)r.ReadUInt16();
            CLRName = r.ReadString();
            CLRVersion = new Version(r.ReadString());
            OSName = r.ReadString();
            ServerName = r.ReadString();
            ServerType = (TalleRex.Core.Common.Providers.Base.OS.ServerTypes)r.ReadUInt16();
            PublicKey = r.ReadString(); if (PublicKey == "") PublicKey = null;
            AvailableBindings = (Bindings)r.ReadUInt16();
            ValidCertificate = r.ReadBoolean();
            TraceRoute = r.ReadString();
            RequireEncryption = r.ReadBoolean();
            // The ReadInt32 argument runs first and gives the byte count that ReadBytes takes.
            SymmetricKey = r.ReadBytes(r.ReadInt32()); if (SymmetricKey.Length == 0) SymmetricKey = null;
            SymmetricIV = r.ReadBytes(r.ReadInt32()); if (SymmetricIV.Length == 0) SymmetricIV = null;
            SymmetricKeyHash = r.ReadString(); if (SymmetricKeyHash == "") SymmetricKeyHash = null;
            SymmetricKeyExpires = DateTime.FromBinary(r.ReadInt64());
            Dirty = false;

            return this;
        }

        /// <summary>
        /// PeekChar chooses the type without consuming the marker; the chosen Read then consumes
        /// it. Any other value, including -1 at the end of the stream, yields null.
        /// </summary>
        public static ServerConnectionInfoInstance Load(System.IO.BinaryReader r)
        {
            switch (r.PeekChar())
            {
                default: return null;
                
                case 0: return new ServerConnectionInfoInstance().Read(r);
                // A wrapper's Read resolves its original through ServerConnectionInfos.Of, which
                // adds and fetches that URL if it is not yet cached.
                case 1: return new ServerConnectionInfoWrapper().Read(r);
            }
        }

        public bool IsOnline() => RemoteServer.IsOnline(Url);
        public void Forget() => ServerConnectionInfos.Forget(this);
        /// <summary>
        /// The route text is stored and the record marked dirty, but nothing is saved here.
        /// </summary>
        public string GetTraceRoute() { Dirty = true; return TraceRoute = RemoteServer.TraceRoute(Url).Text; }
    }

    /// <summary>
    /// The cache is created and loaded once, on first use of this class; errors during loading are
    /// handled inside Load.
    /// </summary>
    public static class ServerConnectionInfos
    {
        public const bool OnlyAllowAuthorizedServers = false;

        static readonly ServerConnectionInfoCache Cache;
        static ServerConnectionInfos() { Cache = new ServerConnectionInfoCache(); Cache.Load(); }

        public static void Save() => Cache.Save();
        public static void Clear() => Cache.Clear();

        public static void Reset(bool force = false) => Cache.Reset(force);
        public static void Forget(string url) => Cache.Forget(url);
        public static void Forget(ServerConnectionInfoInstance info) => Cache.Forget(info);
        public static bool Refresh(string url) => Cache.Refresh(url);

        public static bool IsKnown(string url) => Cache.Contains(url);

        public static ServerConnectionInfoInstance OfKey(string symmetricKeyHash) => Cache.OfKey(symmetricKeyHash);
        /// <summary>
        /// Goes through the cache indexer, which can add entries, contact the remote server and
        /// throw.
        /// </summary>
        public static ServerConnectionInfoInstance Of(string url) => Cache[url];

        public static void Flush() => Cache.Flush();
        public static void Update(ServerConnectionInfoInstance info) => Cache.Update(info);

        public static ServerConnectionInfoInstance LocalServer => Cache.LocalServer;
        public static ServerConnectionInfoInstance LocalServerCore(string baseUrl) => Cache.LocalServerCore(baseUrl);
    }

    public class UnauthorizedServer : Exception { public UnauthorizedServer() { } public UnauthorizedServer(string message) : base(message) { } }

    /// <summary>
    /// Keyed by Url. Add and Remove hide the base methods to maintain the wrapper entries, so calls
    /// made through a KeyedCollection reference skip that work.
    /// </summary>
    public class ServerConnectionInfoCache : System.Collections.ObjectModel.KeyedCollection<string, ServerConnectionInfoInstance>
    {
        public const bool OnlyAllowAuthorizedServers = false;

        const string KeyCacheID = ServerConnectionInfoInstance.KeyCacheID;

        /// <summary>
        /// While this is false, Load deletes any existing file and Save returns without writing.
        /// </summary>
        public bool USE_FILE_CACHE = false;


        protected override string GetKeyForItem(ServerConnectionInfoInstance item) => item.Url;

        /// <summary>
        /// The file name comes from the runtime type name, so each subclass gets its own file.
        /// </summary>
        public string CacheFileName => "~/App_Data/" + GetType().Name + ".data";
        public string CacheFile => Paths.Map(CacheFileName);

        /// <summary>
        /// Null or empty input throws ArgumentNullException. An unknown URL first gets a
        /// placeholder built from it, which also rejects unsupported schemes. For a network URL the
        /// placeholder is swapped for the remote info, stored under that info's own Url plus its
        /// wrappers; a failed fetch throws WebException. The result is null if none of those keys
        /// equals the requested URL.
        /// </summary>
        public new ServerConnectionInfoInstance this[string url]
        {
            get
            {
                if (string.IsNullOrEmpty(url))
                    throw new System.ArgumentNullException();
                
                url = Paths.BaseUrl(url);
                ServerConnectionInfoInstance Info;

                if (!Contains(url))
                {
                    Add(Info = new ServerConnectionInfoInstance(url));

                    // A key-cache placeholder stays as it is, with no remote call.
                    if (!url.StartsWith(KeyCacheID))
                    {
                        var RemoteInfo = RemoteServer.GetInfo(url);
                        Remove(Info);
                        
                        if (RemoteInfo != null)
                        {
                            Add(RemoteInfo);

                            // The trace route update is deferred so that the lookup returns
                            // without waiting for it.
                            TalleRex.Core.Net4.Do.Later(() =>
                            {
                                RemoteInfo.UpdateNetInfo();
                                RemoteInfo.Flush();
                            });
                        }
                        else
                            throw new System.Net.WebException("Unable to get connection info for server " + url + ".");
                    }
                        
                    Save();
                }

                return Info = Contains(url) ? base[url] : null;
            }
        }

        /// <summary>
        /// A wrapper is always built on a full record, since a wrapper passed in is replaced by its
        /// Original; this keeps wrappers from chaining.
        /// </summary>
        public void AddAlternativeUrl(ServerConnectionInfoInstance info, string alternativeUrl)
        {
            if (!string.IsNullOrEmpty(alternativeUrl))
            {
                if (info is ServerConnectionInfoWrapper)
                    info = info.Original;

                // If the URL is already a key, for example the record's own Url, Add stores
                // nothing.
                Add(new ServerConnectionInfoWrapper(info, alternativeUrl));
            }
        }

        /// <summary>
        /// Checking Contains avoids the duplicate-key exception of the base Add. A full,
        /// non-key-cache record then gets a wrapper for each non-empty protocol URL; a URL equal to
        /// the record's own Url is skipped because that key already exists.
        /// </summary>
        public new void Add(ServerConnectionInfoInstance info)
        {
            if (!Contains(info.Url)) base.Add(info);

            if (!(info is ServerConnectionInfoWrapper) && !info.IsCachedKey)
            {
                AddAlternativeUrl(info, info.HttpUrl);
                AddAlternativeUrl(info, info.HttpsUrl);
                AddAlternativeUrl(info, info.NetTcpUrl);
                AddAlternativeUrl(info, info.NetPipeUrl);
            }
        }

        /// <summary>
        /// Null, empty or unknown URLs are ignored.
        /// </summary>
        public new void Remove(string url)
        {
            if (!string.IsNullOrEmpty(url))
                if (Contains(url))
                    Remove(base[url]);
        }

        /// <summary>
        /// The stored entry is looked up by Url, so a different object with the same Url removes
        /// the stored one. Removing a wrapper also removes its original, which then removes the
        /// original's other wrappers. The recursion ends because entries already removed fail the
        /// Contains check.
        /// </summary>
        public new void Remove(ServerConnectionInfoInstance info)
        {
            if (Contains(info.Url))
            {
                info = base[info.Url];
                base.Remove(info);

                if (info is ServerConnectionInfoWrapper)
                    Remove(info.Original);

                else if (!info.IsCachedKey)
                {
                    if (info.Url != info.HttpUrl) Remove(info.HttpUrl);
                    if (info.Url != info.HttpsUrl) Remove(info.HttpsUrl);
                    if (info.Url != info.NetTcpUrl) Remove(info.NetTcpUrl);
                    if (info.Url != info.NetPipeUrl) Remove(info.NetPipeUrl);
                }
            }
        }

        /// <summary>
        /// Removing and then re-adding rebuilds the key and the wrappers from the record's current
        /// URLs before saving.
        /// </summary>
        public void Update(ServerConnectionInfoInstance info)
        {
            if (info is ServerConnectionInfoWrapper)
                info = info.Original;

            Remove(info);
            Add(info);

            Save();
        }

        /// <summary>
        /// Fetches remote info and returns false if there is none. The this[url] lookup can itself
        /// add an entry or contact the server.
        /// </summary>
        public bool Refresh(string url)
        {
            var Info = RemoteServer.GetInfo(url);
            if (Info == null) return false;

            url = Paths.BaseUrl(url);
            var Original = this[url];

            var HasSSL = Info.AvailableBindings.Has(Bindings.AllSsl);
            var IsLAN = Services.IsHostOnLAN(new Uri(url).Host);

            // && binds tighter than ||. A server without an SSL binding is always rejected. One
            // with an invalid certificate is accepted only if the host is on the LAN and
            // RequireSSLOnLAN is false; for example, a LAN host with a bad certificate and the
            // flag off is accepted.
            if (!HasSSL || !Info.ValidCertificate && (Services.RequireSSLOnLAN || !IsLAN))
                return false;

            Update(Info);
            return true;
        }

        /// <summary>
        /// Force clears and saves. Otherwise each non-key-cache entry is refreshed through its
        /// first available URL, in the order https, tcp, pipe, http. ToList takes a snapshot
        /// because Refresh changes the collection, and wrappers are included, so one server may be
        /// refreshed several times.
        /// </summary>
        public void Reset(bool force = false)
        {
            if (force)
            {
                Clear();
                Save();
            }
            else
                foreach (var Info in this.ToList())
                    if (!Info.IsCachedKey)
                        if (Info.HasHttps)
                            Refresh(Info.HttpsUrl);
                        else if (Info.HasNetTcp)
                            Refresh(Info.NetTcpUrl);
                        else if (Info.HasNetPipe)
                            Refresh(Info.NetPipeUrl);
                        else if (Info.HasHttp)
                            Refresh(Info.HttpUrl);
        }

        /// <summary>
        /// Saves the whole cache if any entry, wrappers included, is dirty.
        /// </summary>
        public void Flush()
        {
            if (this.Any(server => server.Dirty))
                Save();
        }

        public void Forget(ServerConnectionInfoInstance info) { Remove(info); Save(); }

        /// <summary>
        /// Since the URL is known here, the indexer returns the stored entry without a remote call.
        /// </summary>
        public void Forget(string url)
        {
            if (Contains(url))
            {
                Remove(this[url]);
                Save();
            }
        }

        /// <summary>
        /// The file must start with the current server version string; a mismatch throws. Records
        /// are then read until the end of the stream. Any exception clears the cache and saves it.
        /// loaded is only set when the file existed.
        /// </summary>
        public void Load()
        {
            try
            {
                Clear();

                if (System.IO.File.Exists(CacheFile))
                {
                    if (!USE_FILE_CACHE)
                        System.IO.File.Delete(CacheFile);
                    else
                    {
                        using (var R = new System.IO.BinaryReader(new System.IO.FileStream(CacheFile, System.IO.FileMode.Open, System.IO.FileAccess.Read)))
                        {
                            if (OS.Server.Version.ToString() != R.ReadString())
                                throw new Exception();

                            while (R.BaseStream.Position < R.BaseStream.Length)
                                Add(ServerConnectionInfoInstance.Load(R));
                        }
                    }

                    loaded = true;
                }
            }
            catch
            {
                Clear();
                Save();
            }
        }

        /// <summary>
        /// Runs later through Do.Later and walks the collection as it is at that time, writing the
        /// version header followed by each entry. A wrapper writes only its marker and two URLs.
        /// Write errors are logged and not thrown.
        /// </summary>
        public void Save()
        {
            TalleRex.Core.Net4.Do.Later(() =>
            {
                if (!USE_FILE_CACHE)
                    return;
                
                if (!System.IO.File.Exists(CacheFile))
                {
                    // If the file has disappeared since a load, the in-memory entries are cleared
                    // before the file is recreated.
                    if (loaded)
                        Clear();

                    string Dir = System.IO.Path.GetDirectoryName(CacheFile);
                    if (!System.IO.Directory.Exists(Dir))
                        System.IO.Directory.CreateDirectory(Dir);
                }

                try
                {

                    using (var W = new System.IO.BinaryWriter(new System.IO.FileStream(CacheFile, System.IO.FileMode.Create, System.IO.FileAccess.Write)))
                    {
                        W.Write(OS.Server.Version.ToString());

                        foreach (var Info in this)
                            Info.Save(W);
                    }
                }
                catch (Exception e)
                {
                    TalleRex.Core.Log.WriteError("Can't save cache file to " + CacheFile + " path.", e);
                }
            });
        }

        bool loaded;

        /// <summary>
        /// The prefixed key makes the indexer store a placeholder without contacting any server.
        /// </summary>
        public ServerConnectionInfoInstance OfKey(string symmetricKeyHash) => this[KeyCacheID + symmetricKeyHash];

        /// <summary>
        /// Builds a new record for the default local URL on every call; the record is not added to
        /// the cache.
        /// </summary>
        public virtual ServerConnectionInfoInstance LocalServer
        {
            get
            {
                string url = null;
                string httpUrl = null;
                string httpsUrl = null;

                url = url ?? "http://localhost/ServerInfo.asmx";
                return GetConnectionInfo(url, httpUrl, httpsUrl);
            }
        }

        public virtual ServerConnectionInfoInstance LocalServerCore(string baseUrl)
        {
            var url = Paths.BaseUrl(baseUrl);
            string httpUrl = null;
            string httpsUrl = null;

            return GetConnectionInfo(url, httpUrl, httpsUrl);
        }
        
        ServerConnectionInfoInstance GetConnectionInfo(string url, string httpUrl, string httpsUrl)
        {
            var Host = new Uri(url).Host;

            return new ServerConnectionInfoInstance
            {
                Url = url,
                HttpUrl = httpUrl?.Replace("0.0.0.0", Host).Replace("*", Host),
                HttpsUrl = httpsUrl?.Replace("0.0.0.0", Host).Replace("*", Host),
                NetTcpUrl = Services.NetTcpUrl?.Replace("0.0.0.0", Host).Replace("*", Host),
                NetPipeUrl = Services.NetPipeUrl?.Replace("0.0.0.0", Host).Replace("*", Host),

                HttpVersion = Server.HttpVersion,
                Version = Server.Version,
                Platform = Runtime.Platform,
                CLR = Runtime.CLR,
                CLRName = Runtime.CLRName,
                CLRVersion = Runtime.CLRVersion,
                OSName = Runtime.OS.DisplayName,
                ServerName = System.Environment.MachineName,
                ServerType = Server.Type,

                RequireEncryption = Services.RequireEncryption,
                AvailableBindings = Services.AvailableBindings
            };
        }
    }

    /// <summary>
    /// A cache entry stored under an alternative URL. Only Url belongs to the wrapper itself; every
    /// other property reads and writes Original, so a change made through any wrapper is seen under
    /// every URL of that server.
    /// </summary>
    public class ServerConnectionInfoWrapper : ServerConnectionInfoInstance
    {
        public ServerConnectionInfoWrapper() { }

        public ServerConnectionInfoWrapper(ServerConnectionInfoInstance info, string url) : this() { Original = info; Url = url; }

        public override string HttpUrl { get { return Original.HttpUrl; } set { Original.HttpUrl = value; } }
        public override string HttpsUrl { get { return Original.HttpsUrl; } set { Original.HttpsUrl = value; } }
        public override string NetTcpUrl { get { return Original.NetTcpUrl; } set { Original.NetTcpUrl = value; } }
        public override string NetPipeUrl { get { return Original.NetPipeUrl; } set { Original.NetPipeUrl = value; } }
        public override SerializableVersion Version { get { return Original.Version; } set { Original.Version = value; } }
        public override Bindings AvailableBindings { get { return Original.AvailableBindings; } set { Original.AvailableBindings = value; } }
        public override string TraceRoute { get { return Original.TraceRoute; } set { Original.TraceRoute = value; } }
        public override SerializableVersion HttpVersion { get { return Original.HttpVersion; } set { Original.HttpVersion = value; } }
        public override SerializableVersion CLRVersion { get { return Original.CLRVersion; } set { Original.CLRVersion = value; } }
        public override Runtimes CLR { get { return Original.CLR; } set { Original.CLR = value; } }
        public override string CLRName { get { return Original.CLRName; } set { Original.CLRName = value; } }
        /// <summary>
        /// Marking a wrapper dirty marks its original, which is what Flush checks.
        /// </summary>
        public override bool Dirty { get { return Original.Dirty; } set { Original.Dirty = value; } }
        public override string OSName { get { return Original.OSName; } set { Original.OSName = value; } }
        public override TalleRex.Core.Common.OS.Platforms Platform { get { return Original.Platform; } set { Original.Platform = value; } }
        public override bool RequireEncryption { get { return Original.RequireEncryption; } set { Original.RequireEncryption = value; } }
        public override string ServerName { get { return Original.ServerName; } set { Original.ServerName = value; } }
        public override string PublicKey { get { return Original.PublicKey; } set { Original.PublicKey = value; } }
        public override TalleRex.Core.Common.Providers.Base.OS.ServerTypes ServerType { get { return Original.ServerType; } set { Original.ServerType = value; } }
        public override byte[] SymmetricIV { get { return Original.SymmetricIV; } set { Original.SymmetricIV = value; } }
        public override byte[] SymmetricKey { get { return Original.SymmetricKey; } set { Original.SymmetricKey = value; } }
        public override DateTime? SymmetricKeyExpires { get { return Original.SymmetricKeyExpires; } set { Original.SymmetricKeyExpires = value; } }
        public override string SymmetricKeyHash { get { return Original.SymmetricKeyHash; } set { Original.SymmetricKeyHash = value; } }
        
        /// <summary>
        /// Runs on the original, so the trace route and dirty flag end up on the full record.
        /// </summary>
        public override void UpdateNetInfo() { Original.UpdateNetInfo(); }

        public override bool ValidCertificate { get { return Original.ValidCertificate; } set { Original.ValidCertificate = value; } }
        public override DateTime LastHashCheck { get { return Original.LastHashCheck; } set { Original.LastHashCheck = value; } }

        public override string Hash { get { return Original.Hash; } set { Original.Hash = value; } }

        /// <summary>
        /// Writes marker 1, then the original's Url, then the wrapper's own Url; Read expects that
        /// order.
        /// </summary>
        public override void Save(System.IO.BinaryWriter w)
        {
            w.Write((char)1);
            w.Write(Original.Url);
            w.Write(Url);
        }

        public override ServerConnectionInfoInstance Read(System.IO.BinaryReader r)
        {
            if (r.PeekChar() != 1)
                return null;

            r.ReadChar();
            // Arguments are evaluated left to right, so the first string read is the original's
            // URL.
            return new ServerConnectionInfoWrapper(ServerConnectionInfos.Of(r.ReadString()), r.ReadString());
        }
    }
}
