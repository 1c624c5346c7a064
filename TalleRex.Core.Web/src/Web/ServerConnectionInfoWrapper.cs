/*
 * Gives a second url to an existing connection record. Every setting, key and flag is read from
 * and written to the Original instance, and only Url belongs to the wrapper. Saving writes just a
 * char 1 marker and the two urls. Reading looks the original up again through
 * ServerConnectionInfos.Of, so a reloaded wrapper points at whatever record the cache holds for
 * the original's url rather than at a saved copy.
 */
using System;
using TalleRex.Providers;
using System.IO;
using TalleRex.Extensions;
using Microsoft.Web.Services3;

namespace TalleRex.Core.Web
{
    public class ServerConnectionInfoWrapper : ServerConnectionInfoInstance
    {
        /// <summary>
        /// Original must be set before any forwarded member is used. Read builds and returns a new
        /// wrapper instead of filling this one.
        /// </summary>
        public ServerConnectionInfoWrapper() { }
        /// <summary>
        /// Url is the only value kept on the wrapper itself; all the others come from info.
        /// </summary>
        public ServerConnectionInfoWrapper(ServerConnectionInfoInstance info, string url) : this()
        {
            Original = info;
            Url = url;
        }

        /// <summary>
        /// Each override below forwards both get and set to Original, so assigning through the
        /// wrapper changes the shared record.
        /// </summary>
        public override string HttpUrl
        {
            get { return Original.HttpUrl; }
            set { Original.HttpUrl = value; }
        }

        public override string HttpsUrl
        {
            get { return Original.HttpsUrl; }
            set { Original.HttpsUrl = value; }
        }

        public override string NetTcpUrl
        {
            get { return Original.NetTcpUrl; }
            set { Original.NetTcpUrl = value; }
        }

        public override string NetPipeUrl
        {
            get { return Original.NetPipeUrl; }
            set { Original.NetPipeUrl = value; }
        }

        public override SerializableVersion Version
        {
            get { return Original.Version; }
            set { Original.Version = value; }
        }

        public override Bindings AvailableBindings
        {
            get { return Original.AvailableBindings; }
            set { Original.AvailableBindings = value; }
        }

        public override string TraceRoute
        {
            get { return Original.TraceRoute; }
            set { Original.TraceRoute = value; }
        }

        public override SerializableVersion HttpVersion
        {
            get { return Original.HttpVersion; }
            set { Original.HttpVersion = value; }
        }

        public override SerializableVersion CLRVersion
        {
            get { return Original.CLRVersion; }
            set { Original.CLRVersion = value; }
        }

        public override Runtimes CLR
        {
            get { return Original.CLR; }
            set { Original.CLR = value; }
        }

        public override string CLRName
        {
            get { return Original.CLRName; }
            set { Original.CLRName = value; }
        }

        /// <summary>
        /// Dirty is shared as well, so Update or GetTraceRoute called through the wrapper marks the
        /// original as changed.
        /// </summary>
        public override bool Dirty
        {
            get { return Original.Dirty; }
            set { Original.Dirty = value; }
        }

        public override string OSName
        {
            get { return Original.OSName; }
            set { Original.OSName = value; }
        }

        public override Platforms Platform
        {
            get { return Original.Platform; }
            set { Original.Platform = value; }
        }

        public override bool RequireEncryption
        {
            get { return Original.RequireEncryption; }
            set { Original.RequireEncryption = value; }
        }

        public override string ServerName
        {
            get { return Original.ServerName; }
            set { Original.ServerName = value; }
        }

        public override string PublicKey
        {
            get { return Original.PublicKey; }
            set { Original.PublicKey = value; }
        }

        public override ServerTypes ServerType
        {
            get { return Original.ServerType; }
            set { Original.ServerType = value; }
        }

        public override byte[] SymmetricIV
        {
            get { return Original.SymmetricIV; }
            set { Original.SymmetricIV = value; }
        }

        public override byte[] SymmetricKey
        {
            get { return Original.SymmetricKey; }
            set { Original.SymmetricKey = value; }
        }

        public override DateTime? SymmetricKeyExpires
        {
            get { return Original.SymmetricKeyExpires; }
            set { Original.SymmetricKeyExpires = value; }
        }

        public override string SymmetricKeyHash
        {
            get { return Original.SymmetricKeyHash; }
            set { Original.SymmetricKeyHash = value; }
        }

        /// <summary>
        /// Runs on the original, so the trace route is taken for the original's Url, not the
        /// wrapper's.
        /// </summary>
        public override void UpdateNetInfo()
        {
            Original.UpdateNetInfo();
        }

        public override bool ValidCertificate
        {
            get { return Original.ValidCertificate; }
            set { Original.ValidCertificate = value; }
        }

        public override DateTime LastHashCheck
        {
            get { return Original.LastHashCheck; }
            set { Original.LastHashCheck = value; }
        }

        /// <summary>
        /// The hash comes from the original; its computation blanks the url, so the wrapper's own
        /// url would not change it.
        /// </summary>
        public override string Hash
        {
            get { return Original.Hash; }
            set { Original.Hash = value; }
        }
        
        /// <summary>
        /// Writes marker 1, then the original's url, then the wrapper's url; Read expects them in
        /// this order.
        /// </summary>
        public override void Save(BinaryWriter w)
        {
            w.Write((char)1);
            w.Write(Original.Url);
            w.Write(Url);
        }

        /// <summary>
        /// Returns null if the next char is not 1. Arguments are evaluated left to right, so the
        /// first string read is the original's url passed to Of, and the second becomes the new
        /// wrapper's Url. This object is left unchanged.
        /// </summary>
        public override ServerConnectionInfoInstance Read(BinaryReader r)
        {
            if (r.PeekChar() != 1)
                return null;

            r.ReadChar();
            return new ServerConnectionInfoWrapper(ServerConnectionInfos.Of(r.ReadString()), r.ReadString());
        }
    }
}
