using System;
using System.Runtime.Serialization;
using TalleRex.Providers;
using System.IO;
using TalleRex.Extensions;
using Microsoft.Web.Services3;

namespace TalleRex.Core.Web
{
    [AutoDataContract]
    public partial class ServerConnectionInfoInstance : ServerConnectionInfo
    {
        /// <summary>
        /// Prefix marking a url as a cached-key reference; the text after it is taken as the key
        /// hash.
        /// </summary>
        public const string KeyCacheID = "cache://";

        public ServerConnectionInfoInstance(string url) : this()
        {
            Url = Paths.BaseUrl(url);
            AvailableBindings = Bindings.Default;

            if (url.StartsWith(KeyCacheID))
            {
                SymmetricKeyHash = url.Substring(KeyCacheID.Length);
                return;
            }

            if (Url.StartsWith("http:"))
            {
                AvailableBindings &= Bindings.Http;
                HttpUrl = Url;
            }
            else if (Url.StartsWith("https:"))
            {
                AvailableBindings &= Bindings.WSSoapEncrypted | Bindings.SslHttp;
                HttpsUrl = Url;
            }
            else if (Url.StartsWith("net.tcp:"))
            {
                AvailableBindings &= Bindings.Tcp;
                NetTcpUrl = Url;
            }
            else if (Url.StartsWith("net.pipe:"))
            {
                AvailableBindings &= Bindings.NamedPipes;
                NetPipeUrl = Url;
            }
            else
                throw new NotSupportedException("Unsupported protocol in " + url + ".");
        }

        /// <summary>
        /// Members marked IgnoreMember are still written by Save and restored by Read.
        /// </summary>
        [IgnoreMember]
        public virtual byte[] SymmetricKey { get; set; }

        [IgnoreMember]
        public virtual byte[] SymmetricIV { get; set; }

        [IgnoreMember]
        public virtual string SymmetricKeyHash { get; set; }

        [IgnoreMember]
        public virtual DateTime? SymmetricKeyExpires { get; set; }

        /// <summary>
        /// Set on wrappers to the instance they forward to.
        /// </summary>
        [IgnoreMember]
        public ServerConnectionInfoInstance Original { get; set; }

        /// <summary>
        /// Set by Update and GetTraceRoute, cleared by Save and Read; Flush only reaches the cache
        /// while this is set.
        /// </summary>
        [IgnoreMember]
        public virtual bool Dirty { get; set; }

        /// <summary>
        /// Read turns a zero-length stored key back into null, so an instance saved without a key
        /// reports false after it is loaded.
        /// </summary>
        public bool HasSymmetricKey
        {
            get { return SymmetricKey != null; }
        }

        public bool IsCachedKey
        {
            get { return Url.StartsWith(KeyCacheID); }
        }

        /// <summary>
        /// Skips the cache flush when nothing has changed since the last Save or Read.
        /// </summary>
        public void Flush()
        {
            if (Dirty)
                ServerConnectionInfos.Flush();
        }

        /// <summary>
        /// Marks the instance changed before handing it to the cache, so a Flush that follows is
        /// not skipped.
        /// </summary>
        public void Update()
        {
            Dirty = true;
            ServerConnectionInfos.Update(this);
        }

        public void Start()
        {
            RemoteServer.Start(Url);
        }

        /// <summary>
        /// GetTraceRoute sets Dirty, so the Flush that follows always reaches the cache.
        /// </summary>
        public virtual void UpdateNetInfo()
        {
            GetTraceRoute();
            Flush();
        }

        /// <summary>
        /// The reader and writer are created on first use over the shared stream M. Clone and Hash
        /// each empty M before writing, so neither depends on what the other left in it.
        /// </summary>
        BinaryWriter w;
        BinaryReader r;
        MemoryStream M;
        BinaryWriter W { get { return w ?? (w = new BinaryWriter(M)); } }
        BinaryReader R { get { return r ?? (r = new BinaryReader(M)); } }
        public ServerConnectionInfoInstance Clone()
        {
            M.SetLength(0);
            var dirty = Dirty;
            Save(W);
            Dirty = dirty;
            M.Position = 0;

            return Load(R) ?? new ServerConnectionInfoInstance();
        }

        [IgnoreMember, IgnoreDataMember]
        public virtual DateTime LastHashCheck { get; set; }

        /// <summary>
        /// Cached hash and the time it was computed or assigned; the hash is reused for 10 seconds
        /// after that.
        /// </summary>
        string lastHash;
        DateTime lastHashTime;
        [DataMember]
        public override string Hash
        {
            get
            {
                if (lastHashTime > DateTime.Now - 10.Seconds())
                    return lastHash;

                // Hashes a clone with the url, certificate verdict, key material, dirty flag and
                // trace route blanked. Two records that differ only in those fields therefore give
                // the same hash.
                var q = Clone();
                q.Url = "";
                q.ValidCertificate = false;
                q.SymmetricKey = null;
                q.SymmetricIV = null;
                q.SymmetricKeyExpires = null;
                q.SymmetricKeyHash = null;
                q.Dirty = false;
                q.TraceRoute = null;

                M.SetLength(0);
                q.Save(W);
                M.Position = 0;
                lastHashTime = DateTime.Now;
                return lastHash = Web.Hash.ComputeString(M);
            }
            set
            {
                lastHash = value;
                lastHashTime = DateTime.Now;
            }
        }

        public virtual void Save(BinaryWriter w)
        {
            if (SymmetricKeyExpires != null && SymmetricKeyExpires < DateTime.Now)
            {
                SymmetricIV = SymmetricKey = null;
                SymmetricKeyHash = null;
                if (IsCachedKey)
                    return;
            }

            w.Write((char)0); // instance

            w.Write(Url ?? "");
            w.Write(HttpUrl ?? "");
            w.Write(HttpsUrl ?? "");
            w.Write(NetTcpUrl ?? "");
            w.Write(NetPipeUrl ?? "");
            w.Write(HttpVersion?.ToString() ?? "1.1");
            w.Write(Version?.ToString() ?? "0.0");
            w.Write((ushort)Platform);
            w.Write((ushort)CLR);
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
            // Arrays are prefixed with their length as an int so Read can size them; a missing key
            // or IV writes a length of 0.
            w.Write(SymmetricKey?.Length ?? 0);
            w.Write(SymmetricKey ?? new byte[0]);
            w.Write(SymmetricIV?.Length ?? 0);
            w.Write(SymmetricIV ?? new byte[0]);
            w.Write(SymmetricKeyHash ?? "");
            // A missing expiry is stored as MaxValue, which Read brings back as a non-null
            // MaxValue rather than null.
            w.Write((SymmetricKeyExpires ?? DateTime.MaxValue).ToBinary());
            Dirty = false;
        }

        
        /// <summary>
        /// Fills this instance from a record written by Save, returning null without consuming
        /// anything when the next char is not the 0 marker. Empty values are turned back into null
        /// for the url fields, PublicKey, SymmetricKeyHash and the key arrays. Other strings, such
        /// as TraceRoute, stay empty.
        /// </summary>
        public virtual ServerConnectionInfoInstance Read(BinaryReader r)
        {
            if (r.PeekChar() != 0)
                return null;

            r.ReadChar();

            Url = r.ReadString();
            if (Url.Length == 0) Url = null;
            HttpUrl = r.ReadString();
            if (HttpUrl.Length == 0) HttpUrl = null;
            HttpsUrl = r.ReadString();
            if (HttpsUrl.Length == 0) HttpsUrl = null;
            NetTcpUrl = r.ReadString();
            if (NetTcpUrl.Length == 0) NetTcpUrl = null;
            NetPipeUrl = r.ReadString();
            if (NetPipeUrl.Length == 0) NetPipeUrl = null;
            
            HttpVersion = new Version(r.ReadString());
            Version = new Version(r.ReadString());

            Platform = (Platforms)r.ReadUInt16();
            CLR = (Runtimes)r.ReadUInt16();
            CLRName = r.ReadString();
            CLRVersion = new Version(r.ReadString());
            
            OSName = r.ReadString();
            ServerName = r.ReadString();
            ServerType = (ServerTypes)r.ReadUInt16();
            PublicKey = r.ReadString();
            if (PublicKey == "") PublicKey = null;

            AvailableBindings = (Bindings)r.ReadUInt16();
            ValidCertificate = r.ReadBoolean();
            TraceRoute = r.ReadString();
            RequireEncryption = r.ReadBoolean();
            SymmetricKey = r.ReadBytes(r.ReadInt32());
            if (SymmetricKey.Length == 0) SymmetricKey = null;
            SymmetricIV = r.ReadBytes(r.ReadInt32());
            if (SymmetricIV.Length == 0) SymmetricIV = null;
            SymmetricKeyHash = r.ReadString();
            if (SymmetricKeyHash == "") SymmetricKeyHash = null;
            SymmetricKeyExpires = DateTime.FromBinary(r.ReadInt64());

            Dirty = false;

            return this;
        }

        /// <summary>
        /// Peeks at the marker without consuming it, so the chosen Read can check it again. A 0
        /// gives an instance, a 1 gives a wrapper, and anything else, including -1 at the end of
        /// the stream, gives null.
        /// </summary>
        public static ServerConnectionInfoInstance Load(BinaryReader r)
        {
            switch (r.PeekChar())
            {
                case 0:
                    return new ServerConnectionInfoInstance().Read(r);
                case 1:
                    return new ServerConnectionInfoWrapper().Read(r);
                default:
                    return null;
            }
        }

        public bool IsOnline()
        {
            return RemoteServer.IsOnline(Url);
        }

        public void Forget()
        {
            ServerConnectionInfos.Forget(this);
        }

        /// <summary>
        /// Marks the instance changed and stores the text of a fresh trace route to its Url.
        /// </summary>
        public string GetTraceRoute()
        {
            Dirty = true;
            return TraceRoute = RemoteServer.TraceRoute(Url).Text;
        }
    }
}
